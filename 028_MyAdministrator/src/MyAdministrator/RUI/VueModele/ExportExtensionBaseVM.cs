/*
 * Backs a selection screen for exporting items: derived classes supply the item tree through Liste
 * at initialisation, and ListeItemVM is the flat collection that the search text filters. A
 * three-state "select all" value is computed from the enabled descendants of Liste. Setting it
 * checks or unchecks all of them on a background task while a spinner tied to ExportExtensionDC is
 * shown. After item changes, NotifySelectionChanged refreshes that value and the attached summary
 * expander, if one was given through SetExpanderResume.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyAdministrator.RUI.VueModele {
    public abstract class ExportExtensionBaseVM<U, T> : ProprieteVueModeleIsValideBase where U : IExportableBaseVM<T>, IExtensionItemBaseVM, IICheckableArborescent, IVueModeleBase<T> where T : class, MyKernel.BI.BI.Interface.INom {
        protected readonly List<T> _ListeBindedItems;
        protected readonly GestionUtilisateurs _GestionUtilisateurs;
        internal readonly SourceProjetClient SourceProjet;
        private readonly ExportExtensionDC _ExportExtensionDC;
        private ExtensionResumeExpanderExportVM<U, T> _ExpanderResume;
        private readonly MyObservableVueModeleCollectionSimpleBase<U, T> _Liste;
        private readonly MyObservableCollectionSimple<IExportableBaseVM<T>> _ListeItemVM;

        protected ExportExtensionBaseVM(List<T> items, ExportExtensionDC exportExtensionDC, GestionUtilisateurs gestionUtilisateurs, SourceProjetClient sourceProjet) {
            _IsSelectionnerToutName = ReflexionHelper<ExportExtensionBaseVM<U, T>>.GetNomMembreSansAjout(i => i.IsSelectionnerTout);
            _IsSelectionnerToutEnabledName = ReflexionHelper<ExportExtensionBaseVM<U, T>>.GetNomMembreSansAjout(i => i.IsSelectionnerToutEnabled);
            _ExportExtensionDC = exportExtensionDC;
            _GestionUtilisateurs = gestionUtilisateurs;
            SourceProjet = sourceProjet;
            _ListeBindedItems = items;
            // Liste is not set here, so a derived class must assign it through the init accessor.
            // IsSelectionnerTout and IsSelectionnerToutEnabled both enumerate it.
            _ListeItemVM = new MyObservableCollectionSimple<IExportableBaseVM<T>>();
        }

        public ExportExtensionDC ExportExtensionDC { get => _ExportExtensionDC; }

        private ExtensionResumeExpanderExportVM<U, T> GetExpanderResume() {
            return _ExpanderResume;
        }

        private void SetExpanderResumeInterne(ExtensionResumeExpanderExportVM<U, T> e) {
            _ExpanderResume = e;
        }

        public void SetExpanderResume(ExtensionResumeExpanderExportVM<U, T> extensionResumeExpanderExportVM) {
            SetExpanderResumeInterne(extensionResumeExpanderExportVM);
        }

        public MyObservableVueModeleCollectionSimpleBase<U, T> Liste { get => _Liste; protected init => _Liste = value; }
        public MyObservableCollectionSimple<IExportableBaseVM<T>> ListeItemVM { get => _ListeItemVM; }
        public virtual string Titre1 => string.Empty;
        public virtual string Titre2 => string.Empty;
        public abstract int NombreSelected { get; }
        private string _TexteRechercheItemProjet;
        public string TexteRechercheItemProjet {
            get => _TexteRechercheItemProjet;
            set {
                _TexteRechercheItemProjet = value;
                // Each assignment runs the search over ListeItemVM before raising the change.
                TreeViewHelper.Rechercher(ListeItemVM, _TexteRechercheItemProjet, false);
                OnPropertyChanged(_TexteRechercheItemProjetName);
            }
        }

        private readonly string _IsSelectionnerToutName;
        protected readonly string _IsSelectionnerToutEnabledName;
        public bool? IsSelectionnerTout {
            get {
                return CalculerIsSelectionnerTout();
            }
            set {
                // When the state is mixed and false comes in, it becomes true, so the whole set
                // gets checked. For example, with 2 of 3 enabled items checked, the state is null,
                // and a toggle that sends false checks all 3.
                if (IsSelectionnerTout == null) {
                    if(!value.GetValueOrDefault() && value != null) {
                        value = true;
                    }
                }
                // A null value starts no work and only raises the change, so bindings read the
                // computed state again.
                if (value != null) {
                    SpinnerHelper.WaitAvecChargement(ExportExtensionDC, SelectionnerToutAsync(value.Value));
                }
                OnPropertyChanged(_IsSelectionnerToutName);
            }
        }

        /// <summary>
        /// Only enabled descendants count, so disabled items neither decide the state nor change
        /// it.
        /// </summary>
        private bool? CalculerIsSelectionnerTout() {
            // An empty Liste gives false rather than the mixed state.
            if(!Liste.Any()) {
                return false;
            }
            var items = Liste.SelectMany(i => i.Enumerer()).Where(i => i.IsEnabled).ToList();
            // If there are no enabled items, All is true here and the result is false. For
            // example, enabled states true and false fail both tests and give null.
            if (items.All(i => !i.IsItemChecked() == true)) {
                return false;
            }
            if (!items.All(i => i.IsItemChecked() == true)) {
                return null;
            }
            return true;
        }

        private async Task SelectionnerToutAsync(bool x) {
            // The check changes run off the calling thread while the spinner waits for the task.
            await Task.Run(() => {
                if (x) {
                    Liste.SelectMany(i => i.Enumerer()).Where(i=> i.IsEnabled).ForEach(i => i.IsItemChecked(true));
                } else {
                    Liste.SelectMany(i => i.Enumerer()).Where(i => i.IsEnabled).ForEach(i => i.IsItemChecked(false));
                }
            });
        }

        /// <summary>
        /// Depends only on whether Liste has entries, not on whether any of them is enabled.
        /// </summary>
        public bool IsSelectionnerToutEnabled => Liste.Any();

        private static readonly string _TexteRechercheItemProjetName = ReflexionHelper<ExportExtensionBaseVM<U, T>>.GetNomMembreSansAjout(i => i.TexteRechercheItemProjet);

        /// <summary>
        /// Meant for derived code to call after checks change. The summary expander is skipped when
        /// none was set.
        /// </summary>
        internal void NotifySelectionChanged() {
            OnPropertyChanged(_IsSelectionnerToutName);
            GetExpanderResume()?.NotifySelectionChanged();
        }
    }
}
