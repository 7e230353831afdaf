using System.Linq;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.BI.Classe
{
    public partial class Modele
    {
        /// <summary>Modèle créé pour BuilderAndCo (donné au constructeur).</summary>
        public bool IsBuilderAndCo => _IsBuilderAndCo;

        /// <summary>Le modèle a ses tables d'origine (celles dont ses champs sont tirés).</summary>
        internal bool CanGetOriginalTable() => Tables.Any();

        /// <summary>Origine du modèle : apporté par une extension, sinon local.</summary>
        public EnumOrigineModele Origine
            => !string.IsNullOrEmpty(InfoExtension.CleProduit) || InfoExtension.IsInside ? EnumOrigineModele.Extension : EnumOrigineModele.Local;

        /// <summary>
        /// Champ d'un ancien lien vers un modèle intermédiaire : le champ du modèle dont la source est le champ
        /// idChampMatrice du modèle idModeleIntermediaire, sinon le champ du modèle d'identifiant idChampMatrice.
        /// </summary>
        public Champ GetChampMatriceByMatriceIdAndIntModelId(string idModeleIntermediaire, string idChampMatrice)
            => EnumererChampDest<Champ>().FirstOrDefault(champ => champ.ChampSource is Champ source
                   && source.Identifiant == idChampMatrice
                   && source.Owner is Modele modele && modele.Identifiant == idModeleIntermediaire)
               ?? GetChampDestByIdentifiant<Champ>(idChampMatrice);

        /// <summary>
        /// Donne au modèle (source d'une table datawarehouse) un identifiant tiré du générateur s'il n'en a pas.
        /// </summary>
        internal void AffecterModeleSource(IGenerateurIdentifiant<ItemProjetBase> generateur)
        {
            if (string.IsNullOrEmpty(Identifiant))
            {
                ((IIdentifiableModifiable)this).SetIdentifiant(generateur.GenererIdentifiant(false, null));
            }
        }
    }
}
