using MyCore.FW.Helper;
using MyData.RUI.MyTableur.Data;
using MyData.RUI.VueModele.Interface;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using System;
using Traduction = MyTranslation.FW.Traduction;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// Représente un champ de donnée dans le contexte table (hérite de ChampBaseTableBaseVM). <br />
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("ChampTableVM ({Nom})")]
    public sealed class ChampTableVM : ChampBaseTableBaseVM, IChampVM, IChampModeleVM, IMyFeuille<ChampBaseTableBaseVM, ChampGroupeTableVM, ObservableCollectionAddRange<ChampBaseTableBaseVM>>, IRecherchable
    {
        #region Champs privés.

        /// <summary>
        /// Nom de la propriété Description.
        /// </summary>
        private static readonly string NomProprieteDescription = ReflexionHelper<ChampTableVM>.GetNomMembreAvecAjout(champ => champ.Description);

        /// <summary>
        /// Nom de la propriété Type.
        /// </summary>
        private static readonly string NomProprieteType = ReflexionHelper<ChampTableVM>.GetNomMembreAvecAjout(champ => champ.Type);

        /// <summary>
        /// Nom de la propriété TypeAvecAgregation.
        /// </summary>
        private static readonly string NomProprieteTypeAvecAgregation = ReflexionHelper<ChampTableVM>.GetNomMembreAvecAjout(champ => champ.TypeAvecAgregation);

        /// <summary>
        /// Nom de la propriété Geolocalisation.
        /// </summary>
        private static readonly string NomProprieteGeolocalisation = ReflexionHelper<ChampTableVM>.GetNomMembreAvecAjout(champ => champ.Geolocalisation);

        /// <summary>
        /// Nom de la propriété Qualification.
        /// </summary>
        private static readonly string NomProprieteQualification = ReflexionHelper<ChampTableVM>.GetNomMembreAvecAjout(champ => champ.Qualification);

        /// <summary>
        /// Nom de la propriété NomSQL.
        /// </summary>
        private static readonly string NomProprieteNomSQL = ReflexionHelper<ChampTableVM>.GetNomMembreAvecAjout(champ => champ.NomSQL);

        /// <summary>
        /// Nom de la propriété IsClePrimaire.
        /// </summary>
        private static readonly string NomProprieteIsClePrimaire = ReflexionHelper<ChampTableVM>.GetNomMembreAvecAjout(champ => champ.IsClePrimaire);

        /// <summary>
        /// Nom de la propriété IsIndex.
        /// </summary>
        private static readonly string NomProprieteIsIndex = ReflexionHelper<ChampTableVM>.GetNomMembreAvecAjout(champ => champ.IsIndex);

        /// <summary>
        /// Nom de la propriété NomIndex.
        /// </summary>
        private static readonly string NomProprieteNomIndex = ReflexionHelper<ChampTableVM>.GetNomMembreAvecAjout(champ => champ.NomIndex);

        /// <summary>
        /// Nom de la propriété IsConnexionAS400.
        /// </summary>
        private static readonly string NomProprieteIsConnexionAS400 = ReflexionHelper<ChampTableVM>.GetNomMembreAvecAjout(champ => champ.IsConnexionAS400);

        /// <summary>
        /// Commande permettant d'afficher les bases de données sans moi.
        /// </summary>
        private System.Windows.Input.ICommand? _BtnShowBasesDeDonneesSansMoiCommandCommand;

        #endregion Champs privés.

        #region Constructeur.

        /// <summary>
        /// Créer une nouvelle instance de COMMUN TABLE VM.
        /// </summary>
        internal ChampTableVM(Modele modele, Champ champ, ITableVM tableVM, ISelecteur selecteur, ChampGroupeTableVM champGroupeParent)
        : base(modele, champ, tableVM, selecteur, champGroupeParent)
        {
        }

        #endregion Constructeur.

        #region Properties.

        /// <summary>
        /// le binded
        /// </summary>
        public override Champ ObjetBinded
        {
            // The cast holds because the constructor only accepts a Champ as the bound object.
            get
            {
                return (Champ)base.ObjetBinded;
            }
        }

        /// <summary>
        /// La description.
        /// </summary>
        public string Description
        {
            get
            {
                return this.ObjetBinded.Description;
            }

            set
            {
                // The change is raised only on a real difference, which avoids needless refreshes
                // of bound controls when the same text is written back.
                if (this.ObjetBinded.Description != value)
                {
                    this.ObjetBinded.Description = value;
                    this.OnPropertyChanged(NomProprieteDescription);
                }
            }
        }

        /// <summary>
        /// Le type ViewModele.
        /// </summary>
        public EnumTypeComposeChampVM Type
        {
            get
            {
                // The shown type combines the field type and its localisation referential, so a
                // change to Geolocalisation can also change this value.
                return TypeComposeChampVMHelper.ConvertTypeToVM(this.ObjetBinded.Type, this.ObjetBinded.ReferentielLocalisation);
            }

            set
            {
                // The comparison is made on the combined view type, so picking the value already
                // shown is a no-op.
                if (value != TypeComposeChampVMHelper.ConvertTypeToVM(this.ObjetBinded.Type, this.ObjetBinded.ReferentielLocalisation))
                {
                    // Only the field type is written back; the localisation referential stays as
                    // it is.
                    this.ObjetBinded.Type = TypeComposeChampVMHelper.ConvertTypeToBI(value);
                    this.OnPropertyChanged(NomProprieteType);
                    // TypeAvecAgregation is computed from the bound type, so it is refreshed
                    // whenever Type changes.
                    this.OnPropertyChanged(NomProprieteTypeAvecAgregation);
                }
            }
        }

        /// <summary>
        /// Est ce que le champ est une reference de localisation
        /// </summary>
        public EnumGeolocalisation Geolocalisation
        {
            get
            {
                return this.ObjetBinded.ReferentielLocalisation;
            }

            // Type and TypeAvecAgregation depend on this value, so they are refreshed by this
            // setter too.
            set
            {
                this.ObjetBinded.ReferentielLocalisation = value;
                this.OnPropertyChanged(NomProprieteGeolocalisation);
                this.OnPropertyChanged(NomProprieteType);
                this.OnPropertyChanged(NomProprieteTypeAvecAgregation);
            }
        }

        /// <summary>
        /// Le pays reference de localisation.
        /// </summary>
        public EnumPays LocalisationPays
        {
            get
            {
                return this.ObjetBinded.PaysReferenceLocalisation;
            }

            // Writes without raising a change notification.
            set
            {
                this.ObjetBinded.PaysReferenceLocalisation = value;
            }
        }

        /// <summary>
        /// Le type ViewModele avec l'agregation
        /// </summary>
        public EnumTypeComposeChampVM TypeAvecAgregation
        {
            get
            {
                return TypeComposeChampVMHelper.ConvertTypeToVM(this.ObjetBinded.TypeAvecAgregation, this.ObjetBinded.ReferentielLocalisation);
            }
        }

        /// <summary>
        /// la qualification du champ.
        /// </summary>
        public EnumQualification Qualification
        {
            get
            {
                return this.ObjetBinded.Qualification;
            }

            set
            {
                if (value != this.ObjetBinded.Qualification)
                {
                    // Key and index flags are raised after a qualification change because the
                    // bound field may derive them from the qualification.
                    this.ObjetBinded.Qualification = value;
                    this.OnPropertyChanged(NomProprieteQualification);
                    this.OnPropertyChanged(NomProprieteIsClePrimaire);
                    this.OnPropertyChanged(NomProprieteIsIndex);
                }
            }
        }

        /// <summary>
        /// Méthode permettant d'obtenir la taille du champ sous un format spécifique.
        /// </summary>
        /// <returns>
        /// La taille du champ.
        /// </returns>
        public string TailleFormatted
        {
            get
            {
                // A size text is produced only for numeric fields; every other type yields null,
                // which bindings must accept.
                if (this.ObjetBinded.Type == EnumChamp.Decimal)
                {
                    return string.Format(Traduction.rs_TailleX, this.ObjetBinded.Taille.Valeur);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Le nom complet dans la BDD source.
        /// </summary>
        public string NomSQL
        {
            get
            {
                return this.ObjetBinded.NomSQL;
            }

            // Unlike Description, this setter writes and notifies even when the value is
            // unchanged.
            set
            {
                this.ObjetBinded.NomSQL = value;
                this.OnPropertyChanged(NomProprieteNomSQL);
            }
        }

        /// <summary>
        /// Est ce que le champ est une clé primaire
        /// </summary>
        public bool IsClePrimaire
        {
            get
            {
                return this.ObjetBinded.IsClePrimaire;
            }

            // Writes and notifies on every call, including when the value is unchanged.
            set
            {
                this.ObjetBinded.IsClePrimaire = value;
                this.OnPropertyChanged(NomProprieteIsClePrimaire);
            }
        }

        /// <summary>
        /// Est ce que le champ est un index
        /// </summary>
        public bool IsIndex
        {
            get
            {
                return this.ObjetBinded.IsIndex;
            }

            // Writes and notifies on every call, including when the value is unchanged.
            set
            {
                this.ObjetBinded.IsIndex = value;
                this.OnPropertyChanged(NomProprieteIsIndex);
            }
        }

        /// <summary>
        /// Le nom de l'index.
        /// </summary>
        public string NomIndex
        {
            get
            {
                return this.ObjetBinded.NomIndex;
            }

            // Writes and notifies on every call, including when the value is unchanged.
            set
            {
                this.ObjetBinded.NomIndex = value;
                this.OnPropertyChanged(NomProprieteNomIndex);
            }
        }

        /// <summary>
        /// Indique si on a un champ de ce type.
        /// </summary>
        public bool IsConnexionAS400
        {
            get
            {
                // Computed on each read from the parent connection of the model; no connection
                // means false, and RaiseIsConnexionAS400Changed must be called for bindings to see
                // a change.
                ConnexionBaseDeDonnee? connexion = this._Modele.GetConnexionBaseDeDonneeParent();
                if (connexion == null)
                {
                    return false;
                }
                else
                {
                    return connexion.IsConnexionAS400PasOleDB;
                }
            }
        }

        #region pour Les commandes.

        /// <summary>
        /// Retourne la commande pour afficher les bases de données sans moi.
        /// </summary>
        /// <value>
        /// Un ICommand.
        /// </value>
        public System.Windows.Input.ICommand ShowBasesDeDonneesSansMoiCommand
        {
            get
            {
                // The command is created once on first access and then reused, so bindings always
                // get the same instance.
                return this._BtnShowBasesDeDonneesSansMoiCommandCommand ?? (this._BtnShowBasesDeDonneesSansMoiCommandCommand = new DelegateCommand(this.ShowBasesDeDonneesSansMoiAction, this.ShowBasesDeDonneesSansMoiCanExecute));
            }
        }

        /// <summary>
        /// Méthode permettant d'afficher les bases de données sans moi.
        /// </summary>
        private void ShowBasesDeDonneesSansMoiAction()
        {
            // The message names this field and lists the databases that lack it, one per line, in
            // the dialog's detail text.
            Prompt.ShowMessage(string.Format(Traduction.rs_Champ0AppartientPasAuxBasesSuivantes, this.Nom),
                               GalroVik.FW.MyEnum.EnumCustomDialogIcons.Warning,
                               GalroVik.FW.MyEnum.EnumBoutonsDialog.Ok,
                               null,
                               string.Join(Environment.NewLine, this.ObjetBinded.BaseDeDonnesSansMoi));
        }

        /// <summary>
        /// Méthode permettant de tester si la commande est activable.
        /// </summary>
        /// <returns>
        /// True si la méthode est activable.
        /// </returns>
        private bool ShowBasesDeDonneesSansMoiCanExecute()
        {
            // The command is enabled only when at least one database lacks the field; an empty
            // list disables the button.
            return this.ObjetBinded.BaseDeDonnesSansMoi.Count > 0;
        }

        #endregion pour Les commandes.

        #endregion Properties.

        #region Méthode de refraichissement.

        /// <summary>
        /// Méthode appeler par l'observeur de modèle afin d'actualiser l'affichage de la description.
        /// </summary>
        internal void RaiseDescriptionChanged()
        {
            // For the model observer when the bound description changes outside this view model's
            // setter.
            this.OnPropertyChanged(NomProprieteDescription);
        }

        /// <summary>
        /// Méthode appeler par l'observeur de modèle afin d'actualiser l'affichage de IsConnexionAS400.
        /// </summary>
        internal void RaiseIsConnexionAS400Changed()
        {
            this.OnPropertyChanged(NomProprieteIsConnexionAS400);
        }

        #endregion Méthode de refraichissement.

        #region Recherche

        /// <summary>
        /// Cette méthode indique si l'élément satisfait à la recherche en cours.
        /// </summary>
        /// <param name="recherche">La recherche à matcher.</param>
        /// <param name="isRechercherGroupe">Indique si la recherche se fait dans des groupes.</param>
        /// <returns>True si le nom contient la recherche.</returns>
        public bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false)
        {
            // Case-insensitive substring match on the name only; the isRechercherGroupe flag has
            // no effect on a field.
            return this.Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
        }

        #endregion Recherche
    }
}
