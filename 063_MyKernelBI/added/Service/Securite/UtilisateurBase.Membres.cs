using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.Securite.Classe
{
    /// <summary>
    /// Champs et membres abstraits de UtilisateurBase que ses deux fichiers utilisent sans les déclarer.
    /// </summary>
    public abstract partial class UtilisateurBase
    {
        #region Champs
        protected UtilisateurGrayBase _UtilisateurGray;
        protected IFournisseurModele _GenerateurIdentifiantModele;
        private IGenerateurIdentifiant<UtilisateurBase> userIdGenerator;
        private string localIdentifiant;

        private string creationFlagValue;
        private string modificationFlagValue;
        private string deletionFlagValue;
        private string exportFlagValue;
        private string importFlagValue;
        private string printFlagValue;
        private string sharingFlagValue;
        private string archiveFlagValue;
        private string restoreFlagValue;
        private string approvalFlagValue;
        private string publishFlagValue;
        private string viewFlagValue;
        private string editFlagValue;
        private string runFlagValue;
        private string scheduleFlagValue;
        private string adminFlagValue;
        #endregion

        #region Options produit (null : non renseignée sur cet utilisateur)
        public bool? IsAccesAdministrator { get; set; }
        public bool? IsLancementETL { get; set; }
        public bool? IsBuilderCreation { get; set; }
        public bool? IsBuilderVisualisation { get; set; }
        public bool? IsViewerPlus { get; set; }
        public bool? IsAccesMessenger { get; set; }
        public bool? IsMessengerRun { get; set; }
        public bool? IsAccesDataAdmin { get; set; }
        public bool? IsCenterVisualisation { get; set; }
        public bool? IsCenterCreation { get; set; }
        public bool? IsCenter { get; set; }
        public bool? IsCenterEmbedded { get; set; }
        public bool? IsPaletteProjet { get; set; }
        public bool? IsExtensionManager { get; set; }
        #endregion

        #region Membres des classes filles
        public abstract string Cle { get; }

        public abstract ICopyable CreerInstance();

        protected abstract string GetNom();

        /// <summary>
        /// Un groupe n'a pas de login : son nom en tient lieu.
        /// </summary>
        internal virtual string GetLogin() => GetNom();

        internal virtual string GetIdentifiantInterne() => Identifiant;

        public abstract string GetPrefixeIdentifiant(FiltreBase type);

        protected abstract void MigrerAutorisationModele();

        protected abstract void MigrerAutorisationsChamps();

        protected abstract void MigrerAutorisationsFiltres();
        #endregion
    }
}
