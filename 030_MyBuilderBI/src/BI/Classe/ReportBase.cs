using MyBuilder.Engine.MyEnum;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Reportbase
    /// </summary>
    [ClasseAutomatized]
    public abstract partial class ReportBase : IIdentifiableModifiable
    {
        #region Attributs

        private string identifiant;

        #endregion Attributs

        #region Constructeurs
        /// <summary>
        /// Constructeur de <see cref="ReportBase"/>
        /// </summary>
        protected ReportBase()
        {
            // Calls a virtual method from the base constructor, so an override runs before the
            // fields of the derived class are initialised.
            Initialiser();
        }
        #endregion Constructeurs

        #region API publiques

        /// <summary>
        /// Récupère ou définit l'identifiant unique de la classe
        /// </summary>
        [ProprieteAutomatized(Cle = "Id", ValeurParDefaut = null, OrdrePersistance = 1)]
        public string Identifiant
        {
            get { return identifiant; }
            protected set { identifiant = value; }
        }

        /// <summary>
        /// Explicit interface implementation, the only way outside code can change an Identifiant
        /// whose setter is protected.
        /// </summary>
        void IIdentifiableModifiable.SetIdentifiant(string nouvelId)
        {
            Identifiant = nouvelId;
        }

        public abstract EnumTypeReport TypeReport { get; set; }

        public abstract ICopyable CreerInstance();

        /// <summary>
        /// Permet de charger l'élément à partir d'un groupe
        /// </summary>
        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();

            var retour = new RetourAvecListErreur();
            // The Id defaults to null when it is missing from the saved group.
            Identifiant = groupe.GetProprieteAndRemove(CLE_ID, null, (string)null);
            return retour;
        }

        /// <summary>
        /// Permet d'enregistrer l'élément dans un groupe
        /// </summary>
        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(Identifiant, CLE_ID, null);
        }

        /// <summary>
        /// Permet de copier l'élément <paramref name="elementACopier"/> dans cet élément.
        /// </summary>
        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var source = elementACopier as ReportBase;

            if (source == null)
                throw new InterneException("Impossible de copier un élément du type " + elementACopier.GetType() + " en tant qu'élément du type " + GetType());

            Identifiant = source.Identifiant;
        }

        /// <summary>
        /// Réinitialise les valeurs de la classe...
        /// </summary>
        protected virtual void Initialiser()
        {
            Identifiant = null;
        }
        #endregion API publiques

        public abstract string Cle { get; }
    }
}
