/*
 * Backs a dialog for choosing the values of one attribute: the user types a value, an add command
 * puts it into an observable selection, and a remove command takes items out. Two special entries,
 * the translated Tout and Vide words, are handled through the IsAjouterTout and IsAjouterVide
 * flags. These flags read the selection rather than storing state. Add availability and its
 * tooltip run the same checks in the same order, so setters that change the selection or the typed
 * text re-notify the flags and the tooltip.
 */
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyTranslation.FW;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Input;

namespace MyKernel.RUI.VueModele
{
    public sealed class ValeursAttributDC : ProprieteVueModeleDCBaseBase
    {
        #region Constructeurs

        /// <summary>
        /// Copies the caller's list into a new observable collection, so adding or removing here
        /// leaves the passed list as it was.
        /// </summary>
        public ValeursAttributDC(List<ValeurAttribut> valeursSelected, Attribut attribut)
        {
            _Attribut = attribut;
            _ValeursSelected = new ObservableCollection<ValeurAttribut>(valeursSelected);
        }

        #endregion


        #region Proprietes

        private readonly ObservableCollection<ValeurAttribut> _ValeursSelected;
        public ObservableCollection<ValeurAttribut> ValeursSelected => _ValeursSelected;

        private readonly Attribut _Attribut;
        /// <summary>
        /// The attribute is formatted through string.Format, so its text comes from the attribute's
        /// ToString.
        /// </summary>
        public string TitreFenetre => string.Format(Traduction.rs_ValeursDeAttributX, _Attribut);

        private static readonly string ValeurSaisieName = MyCore.FW.Helper.ReflexionHelper<ValeursAttributDC>.GetNomMembreAvecAjout(_owner => _owner.ValeurSaisie);
        private string _ValeurSaisie;
        public string ValeurSaisie
        {
            get { return _ValeurSaisie; }
            set
            {
                _ValeurSaisie = value;
                //Attention de faire cela seulement apres l'assignement de la valeur sinon: savLastInvalidValue != valueFromUI -> exception de type InvalidOperationException: The method 'set_Text' cannot be used while the current source value is invalid.
                OnPropertyChanged(ValeurSaisieName);
                // The tooltip depends on the typed text, so it is refreshed on every change,
                // including the reset to null after an add.
                OnPropertyChanged(AjouterValeursTooltipName);
            }
        }

        private static readonly string IsAjouterToutName = MyCore.FW.Helper.ReflexionHelper<ValeursAttributDC>.GetNomMembreAvecAjout(_owner => _owner.IsAjouterTout);
        public bool IsAjouterTout
        {
            // Derived from the selection, not stored: true while HasByNom finds the translated
            // Tout word among the entries' Valeur.
            get => ValeursSelected.HasByNom(Traduction.rs_Tout, valeur => valeur.Valeur);
            set
            {
                if (value)
                {
                    // Choosing Tout replaces the whole selection with a single Tout entry, so a
                    // selection of A, B and Vide becomes just Tout. Because Vide may be cleared
                    // here, IsAjouterVide is notified as well.
                    ValeursSelected.Clear();
                    ValeursSelected.Add(new ValeurAttribut(Traduction.rs_Tout));
                }
                else
                {
                    ValeursSelected.Remove(valeur => Traduction.rs_Tout.Equals(valeur.Valeur));
                }

                OnPropertyChanged(IsAjouterToutName);
                OnPropertyChanged(IsAjouterVideName);
                OnPropertyChanged(AjouterValeursTooltipName);
            }
        }

        private static readonly string IsAjouterVideName = MyCore.FW.Helper.ReflexionHelper<ValeursAttributDC>.GetNomMembreAvecAjout(_owner => _owner.IsAjouterVide);
        public bool IsAjouterVide
        {
            get => ValeursSelected.HasByNom(Traduction.rs_Vide, valeur => valeur.Valeur);
            set
            {
                if (value)
                {
                    // Adds a new Vide entry on each true assignment. The add command's
                    // availability check refuses typed Vide text while one is already present.
                    ValeursSelected.Add(new ValeurAttribut(Traduction.rs_Vide));
                }
                else
                {
                    ValeursSelected.Remove(valeur => Traduction.rs_Vide.Equals(valeur.Valeur));
                }
                
                OnPropertyChanged(IsAjouterVideName);
                OnPropertyChanged(AjouterValeursTooltipName);
            }
        }
        
        private ICommand _AjouterValeursCommand;
        public ICommand AjouterValeursCommand => _AjouterValeursCommand ?? (_AjouterValeursCommand = new DelegateCommand(AjouterValeurs, AjouterPeutEtreExecute));
        private void AjouterValeurs()
        {
            // Typed text equal to the Tout or Vide word, ignoring case, is routed through the
            // flags so the special handling applies. Any other text is added as a new entry
            // exactly as typed.
            if (Traduction.rs_Tout.Equals(ValeurSaisie, System.StringComparison.OrdinalIgnoreCase))
            {
                IsAjouterTout = true;
            }
            else if (Traduction.rs_Vide.Equals(ValeurSaisie, System.StringComparison.OrdinalIgnoreCase))
            {
                IsAjouterVide = true;
            }
            else
            { 
                ValeursSelected.Add(new ValeurAttribut(ValeurSaisie));
            }
            
            // Clearing the typed text disables the command again, since AjouterPeutEtreExecute
            // returns false on empty input.
            ValeurSaisie = null;
        }
        
        private bool AjouterPeutEtreExecute()
        {
            // Checks run in this order: nothing may be added once Tout is selected, then empty
            // text is refused, then a Vide already present, then text already matched in the
            // selection.
            if (IsAjouterTout)
            {
                return false;
            }

            if (string.IsNullOrEmpty(ValeurSaisie)) //Vide
            {
                return false;
            }
            
            if ( Traduction.rs_Vide.Equals(ValeurSaisie, System.StringComparison.OrdinalIgnoreCase) && IsAjouterVide)
            {
                return false;
            }
            
            if (ValeursSelected.HasByNom(ValeurSaisie, valeur => valeur.Valeur))
            {
                return false;
            }
            
            return true;
        }
        
        private static readonly string AjouterValeursTooltipName = MyCore.FW.Helper.ReflexionHelper<ValeursAttributDC>.GetNomMembreAvecAjout(_owner => _owner.AjouterValeursTooltip);
        public string AjouterValeursTooltip
        {
            get
            {
                // Mirrors AjouterPeutEtreExecute step for step, so the tooltip names the check
                // that disables the add command, or shows the add label when every check passes.
                if(IsAjouterTout)
                {
                    return Traduction.rs_AucuneValeurPeutEtreAjoutedLorsqueToutesValeursDejaSelectionned;
                }

                if (string.IsNullOrEmpty(ValeurSaisie)) //Vide
                {
                    return Traduction.rs_ValeurDoitEtreRenseigned;
                }

                if ( Traduction.rs_Vide.Equals(ValeurSaisie, System.StringComparison.OrdinalIgnoreCase) && IsAjouterVide)
                {
                    return string.Format(Traduction.rs_ValeurXDejaPresenteDansListe, Traduction.rs_Vide);
                }

                if (ValeursSelected.HasByNom(ValeurSaisie, valeur => valeur.Valeur))
                {
                    return string.Format(Traduction.rs_ValeurXDejaPresenteDansListe, ValeurSaisie);
                }

                return Traduction.rs_AjouterValeur;
            }
        }
        
        
        
        private ICommand _SupprimerValeurCommand;
        public ICommand SupprimerValeurCommand => _SupprimerValeurCommand ?? (_SupprimerValeurCommand = new DelegateCommand<ValeurAttribut>(SupprimerValeur, SupprimerValeurPeutEtreExecute, false));
        private void SupprimerValeur(ValeurAttribut valeur)
        {
            // The removed item may be the Tout or Vide entry, so both flags and the tooltip are
            // re-notified.
            ValeursSelected.Remove(valeur);
            OnPropertyChanged(IsAjouterToutName);
            OnPropertyChanged(IsAjouterVideName);
            OnPropertyChanged(AjouterValeursTooltipName);
        }
        
        /// <summary>
        /// Entries whose inherited item is locked cannot be removed.
        /// </summary>
        private static bool SupprimerValeurPeutEtreExecute(ValeurAttribut e) => !e.Heritage.IsItemVerrouilled;

        #endregion


        #region Methodes

        protected override void Appliquer()
        {
        }

        #endregion
    }
}
