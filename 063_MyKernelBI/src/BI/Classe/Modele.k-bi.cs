using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.BI.Classe
{
    public partial class Modele
    {
        /// <summary>Modèle créé pour BuilderAndCo (donné au constructeur).</summary>
        public bool IsBuilderAndCo => _IsBuilderAndCo;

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
