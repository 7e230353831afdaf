/*
 * Edits one series override of a chart: its colour, name, point name, chart type, axis and the
 * open state of two pickers, each setter raising PropertyChanged with a name computed once by the
 * static constructor. The owning ProprieteGraphiqueDC is shared with the rest of the chart
 * settings. Picking a chart type makes it re-check its rules, and the delete command takes this
 * item out of its SurchargeSeries. The axis choice is a single nullable flag exposed as three
 * mutually exclusive booleans, and IsSurchargeSerie is derived from NomPoint rather than stored.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MyBuilder.BI;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using GalroVik.FW.BI.General;
using GalroVik.FW.FW.MyEnum;
using GalroVik.FW.Helper;
using GalroVik.RUI.Net.MyEnum;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Soustache;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class SurchargeSerieVM : ProprieteSelectedBase
    {
        #region Variables

        /// <summary>
        /// Owner of this item; its rules are checked when the chart type changes and its
        /// SurchargeSeries list holds this instance.
        /// </summary>
        private readonly ProprieteGraphiqueDC _propertieGraphic;

        private static readonly string IsCouleurAutomatiquePropertyName;
        private bool _isCouleurAutomatique;


        private readonly ListCollectionView _couleurControl;

        /// <summary>
        /// Only a NommableCouleurVM element copies its colour into Couleur; a null element or one
        /// of another type leaves the colour unchanged.
        /// </summary>
        private void ValidateCouleurControlHandler(object sender, SelectionEventArgs e)
        {
            NommableCouleurVM item = e.Element as NommableCouleurVM;
            if (item != null)
            {
                Couleur = item.Valeur;
            }
        }

        private static readonly string CouleurPropertyName;
        private Color? _couleur;

        private static readonly string NomPropertyName;
        private string _nom;

        private static readonly string NomPointPropertyName;
        private string _nomPoint;
        private static readonly string IsSurchargeSeriePropertyName;

        private readonly ListCollectionView _categoriesTypeGraphiquesControl;

        private static readonly string TypeGraphiqueLabelTypeGraphiquePropertyName;

        private ItemListeVM<EnumTypeGraphique> _typeGraphiqueSelected;

        /// <summary>
        /// Axis choice as one value: null for automatic, true for secondary, false for primary;
        /// IsAxeAutomatique, IsAxeSecondaire and IsAxePrimaire all read this field.
        /// </summary>
        private bool? _isAxeSecondaire;

        private static readonly string IsAxeAutomatiquePropertyName;
        private static readonly string IsAxeSecondairePropertyName;
        private static readonly string IsAxePrimairePropertyName;

        private static readonly string IsComboBoxTypeGraphiqueOpenedName;
        private bool _isComboBoxTypeGraphiqueOpened;


        private static readonly string IsSelectionCouleurSerieOpenedName;
        private bool _isSelectionCouleurSerieOpened;

        private ICommand _supprimerSurchargeSerieCommand;


        #endregion
        #region Constructeur


        /// <summary>
        /// Names are resolved once from member expressions;
        /// TypeGraphiqueLabelTypeGraphiquePropertyName holds the name of SelectedTypeGraphique.
        /// </summary>
        static SurchargeSerieVM()
        {
            IsCouleurAutomatiquePropertyName = MyCore.FW.Helper.ReflexionHelper<SurchargeSerieVM>.GetNomMembreAvecAjout((s) => s.IsCouleurAutomatique);
            CouleurPropertyName = MyCore.FW.Helper.ReflexionHelper<SurchargeSerieVM>.GetNomMembreAvecAjout((s) => s.Couleur);
            NomPropertyName = MyCore.FW.Helper.ReflexionHelper<SurchargeSerieVM>.GetNomMembreAvecAjout((s) => s.Nom);
            NomPointPropertyName = MyCore.FW.Helper.ReflexionHelper<SurchargeSerieVM>.GetNomMembreAvecAjout((s) => s.NomPoint);
            IsSurchargeSeriePropertyName = MyCore.FW.Helper.ReflexionHelper<SurchargeSerieVM>.GetNomMembreAvecAjout((s) => s.IsSurchargeSerie);
            TypeGraphiqueLabelTypeGraphiquePropertyName = MyCore.FW.Helper.ReflexionHelper<SurchargeSerieVM>.GetNomMembreAvecAjout((s) => s.SelectedTypeGraphique);
            IsAxeAutomatiquePropertyName = MyCore.FW.Helper.ReflexionHelper<SurchargeSerieVM>.GetNomMembreAvecAjout((s) => s.IsAxeAutomatique);
            IsAxeSecondairePropertyName = MyCore.FW.Helper.ReflexionHelper<SurchargeSerieVM>.GetNomMembreAvecAjout((s) => s.IsAxeSecondaire);
            IsAxePrimairePropertyName = MyCore.FW.Helper.ReflexionHelper<SurchargeSerieVM>.GetNomMembreAvecAjout((s) => s.IsAxePrimaire);
            IsComboBoxTypeGraphiqueOpenedName = MyCore.FW.Helper.ReflexionHelper<SurchargeSerieVM>.GetNomMembreAvecAjout((s) => s.IsComboBoxTypeGraphiqueOpened);
            IsSelectionCouleurSerieOpenedName = MyCore.FW.Helper.ReflexionHelper<SurchargeSerieVM>.GetNomMembreAvecAjout((s) => s.IsSelectionCouleurSerieOpened);
        }

        

        #endregion
        #region Interfaces


        public bool IsCouleurAutomatique
        {
            get { return _isCouleurAutomatique; }
            set
            {
                // Raised on every assignment with no equality check; this flag is independent of
                // Couleur, which is not cleared or changed here.
                _isCouleurAutomatique = value;
                OnPropertyChanged(IsCouleurAutomatiquePropertyName);
            }
        }


        public ListCollectionView CouleurControl
        {
            get { return _couleurControl; }
        }

        public Color? Couleur
        {
            get { return _couleur; }
            set
            {
                _couleur = value;
                OnPropertyChanged(CouleurPropertyName);
            }
        }

        public string Nom
        {
            get { return _nom; }
            set
            {
                _nom = value;
                OnPropertyChanged(NomPropertyName);
            }
        }

        public string NomPoint
        {
            get { return _nomPoint; }
            set
            {
                _nomPoint = value;
                OnPropertyChanged(NomPointPropertyName);
                // IsSurchargeSerie is computed from NomPoint, so it is notified along with it.
                OnPropertyChanged(IsSurchargeSeriePropertyName);
            }
        }

        public bool IsSurchargeSerie
        {
            // True for a null or empty point name and false for any other text; e.g. NomPoint null
            // gives true, NomPoint P1 gives false.
            get { return string.IsNullOrEmpty(NomPoint); }
        }

        public ListCollectionView CategoriesTypeGraphes
        {
            get { return _categoriesTypeGraphiquesControl; }
        }

        public ItemListeVM<EnumTypeGraphique> SelectedTypeGraphique
        {
            get { return _typeGraphiqueSelected; }
            set
            {
                _typeGraphiqueSelected = value;
                // Verifier runs after the field is assigned and before the notification, so the
                // owner's rules see the new type; it runs on every assignment, even with the same
                // value.
                _propertieGraphic.RegleProprietesGraphique.Verifier();
                OnPropertyChanged(TypeGraphiqueLabelTypeGraphiquePropertyName);

            }
        }

        /// <summary>
        /// Gives the raw three-state value for code that needs automatic, primary and secondary as
        /// a single value.
        /// </summary>
        internal bool? GetAxeState()
        {
            return _isAxeSecondaire;
        }

        public bool IsAxeAutomatique
        {
            get { return !_isAxeSecondaire.HasValue; }
            set
            {
                // Only true is acted on; assigning false changes nothing, so exactly one of the
                // three axis properties reads true at any time.
                if (value)
                {
                    _isAxeSecondaire = null;
                    // All three are raised because they are views of the same field.
                    OnPropertyChanged(IsAxeAutomatiquePropertyName);
                    OnPropertyChanged(IsAxeSecondairePropertyName);
                    OnPropertyChanged(IsAxePrimairePropertyName);

                }
            }
        }

        public bool IsAxeSecondaire
        {
            get { return _isAxeSecondaire == true; }
            set
            {
                // Example: from automatic (null), setting IsAxeSecondaire true stores true, after
                // which IsAxeAutomatique and IsAxePrimaire both read false.
                if (value)
                {
                    _isAxeSecondaire = true;
                    OnPropertyChanged(IsAxeAutomatiquePropertyName);
                    OnPropertyChanged(IsAxeSecondairePropertyName);
                    OnPropertyChanged(IsAxePrimairePropertyName);
                }
            }
        }

        public bool IsAxePrimaire
        {
            get { return _isAxeSecondaire == false; }
            set
            {
                // Stores false, which IsAxeAutomatique reads as a chosen axis rather than
                // automatic, because the field now has a value.
                if (value)
                {
                    _isAxeSecondaire = false;
                    OnPropertyChanged(IsAxeAutomatiquePropertyName);
                    OnPropertyChanged(IsAxeSecondairePropertyName);
                    OnPropertyChanged(IsAxePrimairePropertyName);
                }
            }
        }

        /// <summary>
        /// The open flags for the chart-type list and the colour picker are plain state with
        /// notification, with no link to the current selections.
        /// </summary>
        public bool IsComboBoxTypeGraphiqueOpened
        {
            get { return _isComboBoxTypeGraphiqueOpened; }
            set
            {
                _isComboBoxTypeGraphiqueOpened = value;
                OnPropertyChanged(IsComboBoxTypeGraphiqueOpenedName);
            }
        }
        public bool IsSelectionCouleurSerieOpened
        {
            get { return _isSelectionCouleurSerieOpened; }
            set
            {
                _isSelectionCouleurSerieOpened = value;
                OnPropertyChanged(IsSelectionCouleurSerieOpenedName);
            }
        }

        #endregion
        #region Commandes

        

        public ICommand SupprimerSurchargeSerieCommand
        {
            // Created on first read and reused, so every binding gets the same command instance.
            get { return _supprimerSurchargeSerieCommand ?? (_supprimerSurchargeSerieCommand = new DelegateCommand(SupprimerSurchargeSerieCommandExecute)); }}

        private void SupprimerSurchargeSerieCommandExecute()
        {
            {
                // The item is deselected first and then removed from the owner's SurchargeSeries;
                // the removal depends on this exact instance being in that list.
                IsSelected = false;
                _propertieGraphic.SurchargeSeries.Remove(this);
            }
        }
        #endregion
    }
}
