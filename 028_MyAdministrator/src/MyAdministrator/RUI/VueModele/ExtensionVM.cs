/*
 * Wraps a MyIdentity Extension for display in a selectable list; most properties read straight
 * through to the bound object. Description and Version also have internal setters that write
 * through and raise their own change notifications. RaisePropertiesChanged re-announces the
 * read-through values, using property-name keys computed once in the static constructor. The view
 * model also supplies a delivery name, a case-insensitive search match, and a command that lists
 * the extension's options in an information prompt.
 */
using System.Windows.Input;

using MyAdministrator.RUI.Commun;

using GalroVik.FW.Classe;

using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

using MyIdentity.BI.MyEnum;

namespace MyAdministrator.RUI.VueModele
{
    public sealed class ExtensionVM : MyKernel.RUI.VueModele.SelectedBaseVM<MyIdentity.BI.Classe.Extension>, MyKernel.RUI.Commun.IDelivery, GalroVik.RUI.VueModele.Interface.IRecherchable
    {
        #region fields
        /// <summary>
        /// Property-name keys passed to OnPropertyChanged, filled once by the static constructor
        /// before any instance is created.
        /// </summary>
        private static readonly string nomPropertyName;
        private static readonly string descriptionPropertyName;
        private static readonly string versionPropertyName;
        private static readonly string cleProduitPropertyName;
        private static readonly string cleLicencePropertyName;
        private static readonly string dateFinLocationPropertyName;
        private static readonly string isActifPropertyName;
        private static readonly string isOptionsVisiblePropertyName;
        #endregion

        #region properties
        public string Nom => this.ObjetBinded.Nom;
        public string Description
        {
            get => this.ObjetBinded.Commentaire;
            internal set
            {
                this.ObjetBinded.Commentaire = value;
                this.OnPropertyChanged(ExtensionVM.descriptionPropertyName);
            }
        }

        public string Version
        {
            get => this.ObjetBinded.Version;
            internal set
            {
                this.ObjetBinded.Version = value;
                this.OnPropertyChanged(ExtensionVM.versionPropertyName);
            }
        }

        public string CleProduit => this.ObjetBinded.CleProduit;

        public string CleLicence => this.ObjetBinded.CleLicence;

        public DateTime? DateFinLocation => this.ObjetBinded.DateFinLocation;

        public bool IsActif => this.ObjetBinded.IsActif;
        /// <summary>
        /// True when the extension has at least one option; the options command shows nothing
        /// otherwise.
        /// </summary>
        public bool IsOptionsVisible => this.ObjetBinded.Options.Count > 0;
        #endregion

        #region constructors
        internal ExtensionVM(MyIdentity.BI.Classe.Extension extension, ISelecteur selecteur)
            : base(extension, selecteur)
        {
        }

        #endregion

        #region accessors
        #endregion

        #region public methods
        /// <summary>
        /// Raises a change for the read-through properties and Description, so bindings reread
        /// values that this view model does not set itself.
        /// </summary>
        internal void RaisePropertiesChanged()
        {
            this.OnPropertyChanged(ExtensionVM.isActifPropertyName);
            this.OnPropertyChanged(ExtensionVM.nomPropertyName);
            this.OnPropertyChanged(ExtensionVM.cleLicencePropertyName);
            this.OnPropertyChanged(ExtensionVM.cleProduitPropertyName);
            this.OnPropertyChanged(ExtensionVM.descriptionPropertyName);
            this.OnPropertyChanged(ExtensionVM.dateFinLocationPropertyName);
            this.OnPropertyChanged(ExtensionVM.isOptionsVisiblePropertyName);
        }

        /// <summary>
        /// The product key and licence key are joined by a colon: CleProduit "P1" and CleLicence
        /// "L9" give "P1:L9", and a null key concatenates as empty, giving "P1:".
        /// </summary>
        public string NomDelivery => this.CleProduit + ":" + this.CleLicence;

        /// <summary>
        /// Returns true on the first case-insensitive substring hit, checking Nom, Description,
        /// CleLicence and CleProduit in that order. recherche must not be null, since
        /// string.Contains throws ArgumentNullException. An empty recherche matches any extension
        /// with at least one non-null field.
        /// </summary>
        public bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false)
        {
            // Null fields are skipped rather than treated as non-matching errors. Example:
            // recherche "abc" matches Nom "MyABCext".
            if (this.Nom != null && this.Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (this.Description != null && this.Description.Contains(recherche, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (this.CleLicence != null && this.CleLicence.Contains(recherche, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (this.CleProduit != null && this.CleProduit.Contains(recherche, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region private methods
        #endregion

        #region variables

        /// <summary>
        /// Backing field for AfficherOptionsCommand, created on first access.
        /// </summary>
        private System.Windows.Input.ICommand afficherOptionsCommand;

        /// <summary>
        /// Runs once per type, before first use, and resolves each notification key from a
        /// member-selector lambda on ExtensionVM.
        /// </summary>
        static ExtensionVM()
        {
            nomPropertyName = global::MyCore.FW.Helper.ReflexionHelper<ExtensionVM>.GetNomMembreAvecAjout<string>(vm => vm.Nom);
            descriptionPropertyName = global::MyCore.FW.Helper.ReflexionHelper<ExtensionVM>.GetNomMembreAvecAjout<string>(vm => vm.Description);
            versionPropertyName = global::MyCore.FW.Helper.ReflexionHelper<ExtensionVM>.GetNomMembreAvecAjout<string>(vm => vm.Version);
            cleProduitPropertyName = global::MyCore.FW.Helper.ReflexionHelper<ExtensionVM>.GetNomMembreAvecAjout<string>(vm => vm.CleProduit);
            cleLicencePropertyName = global::MyCore.FW.Helper.ReflexionHelper<ExtensionVM>.GetNomMembreAvecAjout<string>(vm => vm.CleLicence);
            dateFinLocationPropertyName = global::MyCore.FW.Helper.ReflexionHelper<ExtensionVM>.GetNomMembreAvecAjout<DateTime?>(vm => vm.DateFinLocation);
            isActifPropertyName = global::MyCore.FW.Helper.ReflexionHelper<ExtensionVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsActif);
            isOptionsVisiblePropertyName = global::MyCore.FW.Helper.ReflexionHelper<ExtensionVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsOptionsVisible);
        }
        #endregion

        #region internal types
        #endregion

        #region commands
        /// <summary>
        /// The ??= operator creates the DelegateCommand once and returns the same instance on later
        /// reads.
        /// </summary>
        public ICommand AfficherOptionsCommand => this.afficherOptionsCommand ??= new DelegateCommand(() =>
        {
            // With no options, no prompt is shown at all.
            if (this.ObjetBinded.Options.Count > 0)
            {
                var message = global::MyTranslation.FW.Traduction.rs_ListeOptions + ":" + Environment.NewLine;
                message += Environment.NewLine;
                // Each option appends its label, one per line, to the heading built above.
                this.ObjetBinded.Options?.ForEach(option => { message += option.GetLibelle() + Environment.NewLine; });
                Prompt.ShowInformation(message);
            }
        });
        #endregion

        #region command methods
        #endregion
    }
}
