/*
 * Builds the summary of an extension package in one of two modes: the export constructor reuses
 * the view models held by the export data context, and the import constructor wraps each list of
 * the package in an import expander owned by this instance. Both modes fill the same six expanders
 * and a configuration view model, which are exposed through base-typed accessors. After
 * construction, AjouterSupprimed merges items marked for deletion into those lists: tree-shaped
 * kinds are placed under their nearest shown ancestor and flat kinds are appended.
 * RefreshExpanders then asks every expander to re-announce its list.
 */
using MyAdministrator.BI.Classe;

namespace MyAdministrator.RUI.VueModele
{
    public sealed partial class ExtensionResumeVM : GalroVik.RUI.VueModele.VueModeleBase
    {
        #region fields
        /// <summary>
        /// Project the summary is attached to: BoundProjet in export mode and selectedProjet in
        /// import mode.
        /// </summary>
        public readonly ProjetAdministratorDC ProjetAdministratorDC;
        #endregion

        #region properties

        #endregion

        #region constructors
        /// <summary>
        /// Constructeur d'export
        /// </summary>
        internal ExtensionResumeVM(ExportExtensionDC exportDC)
        {
            // Export mode takes the configuration view model from the context as is, and builds
            // each expander from the context's view model for that kind.
            this.ProjetAdministratorDC = exportDC.BoundProjet;
            this.extensionConfigVM = exportDC.ConfigurationExtensionVM;
            this.dashboardExpander = new ExtensionResumeExpanderExportVM<ExportableDashboardVM, VelmeRex.BI.Classe.DashboardBase>(exportDC.DashboardsExtensionVM);
            this.modeleExpander = new ExtensionResumeExpanderExportVM<ExportableItemProjetVM, MyKernel.BI.BI.Classe.ItemProjetBase>(exportDC.ModelesExtensionVM);
            this.diffusionExpander = new ExtensionResumeExpanderExportVM<ExportableDiffusionVM, MyMessenger.BI.BI.Classe.DiffusionBase>(exportDC.DiffusionsExtensionVM);
            this.etlExpander = new ExtensionResumeExpanderExportVM<ExportableETLVM, MyKernel.BI.BI.Classe.ProgrammeEtl>(exportDC.ETLExtensionVM);
            this.utilisateurGroupeExpander = new ExtensionResumeExpanderExportVM<ExportableUtilisateurGroupeVM, MyKernel.BI.Securite.Classe.UtilisateurGroupe>(exportDC.UtilisateurGroupeExtensionVM);
            this.programmationExpander = new ExtensionResumeExpanderExportVM<ExportableProgrammationVM, MyKernel.BI.BI.Classe.Programmation>(exportDC.ProgrammationsExtensionVM);
        }

        /// <summary>
        /// Constructeur d'import
        /// </summary>
        internal ExtensionResumeVM(ImportExtensionDC importDC)
        {
            // Import mode has no prebuilt view models, so everything below is derived from the
            // ProjetExtension carried by the import context.
            this.ProjetAdministratorDC = importDC.selectedProjet;
            ProjetExtension import = importDC.projetExtension;

            // The configuration view model is built from the package itself, and each expander
            // receives this instance as owner plus the package's list of that kind.
            this.extensionConfigVM = new ExportExtensionConfigurationVM(import);
            this.dashboardExpander = new ExtensionResumeExpanderImportVM<VelmeRex.BI.Classe.DashboardBase>(this, import.ListeDashboards);
            this.modeleExpander = new ExtensionResumeExpanderImportVM<MyKernel.BI.BI.Classe.ItemProjetBase>(this, import.ListeModeles);
            this.diffusionExpander = new ExtensionResumeExpanderImportVM<MyMessenger.BI.BI.Classe.DiffusionBase>(this, import.ListeDiffusions);
            this.etlExpander = new ExtensionResumeExpanderImportVM<MyKernel.BI.BI.Classe.ProgrammeEtl>(this, import.ListeETL);
            this.utilisateurGroupeExpander = new ExtensionResumeExpanderImportVM<MyKernel.BI.Securite.Classe.UtilisateurGroupe>(this, import.UtilisateurGroupes);
            this.programmationExpander = new ExtensionResumeExpanderImportVM<MyKernel.BI.BI.Classe.Programmation>(this, import.ListeProgrammations);
        }
        #endregion

        #region accessors
        /// <summary>
        /// The accessors expose the expanders through their shared base type, so callers never
        /// depend on whether the summary was built for export or import.
        /// </summary>
        public ExportExtensionConfigurationVM ConfigurationExtensionVM => this.extensionConfigVM;
        public ExtensionResumeExpanderBaseVM<IExtensionItemBaseVM, VelmeRex.BI.Classe.DashboardBase> ExpanderDashboardVM => this.dashboardExpander;
        public ExtensionResumeExpanderBaseVM<IExtensionItemBaseVM, MyKernel.BI.BI.Classe.ItemProjetBase> ExpanderModeleVM => this.modeleExpander;
        public ExtensionResumeExpanderBaseVM<IExtensionItemBaseVM, MyMessenger.BI.BI.Classe.DiffusionBase> ExpanderDiffusionVM => this.diffusionExpander;
        public ExtensionResumeExpanderBaseVM<IExtensionItemBaseVM, MyKernel.BI.BI.Classe.ProgrammeEtl> ExpanderETLVM => this.etlExpander;
        public ExtensionResumeExpanderBaseVM<IExtensionItemBaseVM, MyKernel.BI.Securite.Classe.UtilisateurGroupe> ExpanderUtilisateurGroupeVM => this.utilisateurGroupeExpander;
        public ExtensionResumeExpanderBaseVM<IExtensionItemBaseVM, MyKernel.BI.BI.Classe.Programmation> ExpanderProgrammationVM => this.programmationExpander;

        /// <summary>
        /// The backing fields are readonly and set only by the two constructors, so a summary never
        /// switches mode after creation.
        /// </summary>
        private readonly ExportExtensionConfigurationVM extensionConfigVM;

        private readonly ExtensionResumeExpanderBaseVM<IExtensionItemBaseVM, VelmeRex.BI.Classe.DashboardBase> dashboardExpander;

        private readonly ExtensionResumeExpanderBaseVM<IExtensionItemBaseVM, MyKernel.BI.BI.Classe.ItemProjetBase> modeleExpander;

        private readonly ExtensionResumeExpanderBaseVM<IExtensionItemBaseVM, MyMessenger.BI.BI.Classe.DiffusionBase> diffusionExpander;

        private readonly ExtensionResumeExpanderBaseVM<IExtensionItemBaseVM, MyKernel.BI.BI.Classe.ProgrammeEtl> etlExpander;

        private readonly ExtensionResumeExpanderBaseVM<IExtensionItemBaseVM, MyKernel.BI.Securite.Classe.UtilisateurGroupe> utilisateurGroupeExpander;

        private readonly ExtensionResumeExpanderBaseVM<IExtensionItemBaseVM, MyKernel.BI.BI.Classe.Programmation> programmationExpander;
        #endregion

        #region public methods
        /// <summary>
        /// Asks each of the six expanders to re-announce its list, for example after
        /// AjouterSupprimed has added entries; the configuration view model is not notified.
        /// </summary>
        internal void RefreshExpanders()
        {
            this.ExpanderDashboardVM.NotifyListeChanged();
            this.ExpanderModeleVM.NotifyListeChanged();
            this.ExpanderDiffusionVM.NotifyListeChanged();
            this.ExpanderETLVM.NotifyListeChanged();
            this.ExpanderUtilisateurGroupeVM.NotifyListeChanged();
            this.ExpanderProgrammationVM.NotifyListeChanged();
        }

        /// <summary>
        /// Yields only the entries of the dashboard expander's top-level list that are
        /// ExtensionItemVM of DashboardBase; child items and the other five expanders are not
        /// enumerated.
        /// </summary>
        public IEnumerable<IExtensionItemBaseVM> EnumererArbreElementExtension()
        {
            foreach (var item in this.ExpanderDashboardVM.Liste.OfType<ExtensionItemVM<VelmeRex.BI.Classe.DashboardBase>>())
            {
                yield return item;
            }
        }

        /// <summary>
        /// Ajoute les items à supprimer à leur expander.
        /// </summary>
        public void AjouterSupprimed(ExtensionASupprimer extensionASupprimer)
        {
            // Dashboards, models and diffusions are trees, so each deleted item is matched to
            // shown nodes by Uid and attached under its nearest shown ancestor. ETL programs, user
            // groups and programmations are flat, so each one is wrapped in a new deletion-flagged
            // item and appended; those casts throw InvalidCastException unless the expander's list
            // is an ObservableCollectionAddRange.
            this.MarkDeletedItems<VelmeRex.BI.Classe.DashboardBase, VelmeRex.BI.Classe.Dashboard>(extensionASupprimer.ListeDashboardASupprimed, this.ExpanderDashboardVM.Liste, (premier, second) => premier.Uid == second.Uid);
            this.MarkDeletedItems<MyKernel.BI.BI.Classe.ItemProjetBase, MyKernel.BI.BI.Classe.Modele>(extensionASupprimer.ListeModelesASupprimed, this.ExpanderModeleVM.Liste, (premier, second) => premier.Uid == second.Uid);
            this.MarkDeletedItems<MyMessenger.BI.BI.Classe.DiffusionBase, MyMessenger.BI.BI.Classe.DiffusionCenterBE>(extensionASupprimer.ListeDiffusionASupprimed, this.ExpanderDiffusionVM.Liste, (premier, second) => premier.Uid == second.Uid);

            ((MyKernel.RUI.VueModele.ObservableCollectionAddRange<IExtensionItemBaseVM>)this.ExpanderETLVM.Liste).AddRange(extensionASupprimer.ListeEtlASupprimed.Select(this.CreateEtlDeletion));
            ((MyKernel.RUI.VueModele.ObservableCollectionAddRange<IExtensionItemBaseVM>)this.ExpanderUtilisateurGroupeVM.Liste).AddRange(extensionASupprimer.ListeGroupesASupprimed.Select(this.CreateGroupeDeletion));
            ((MyKernel.RUI.VueModele.ObservableCollectionAddRange<IExtensionItemBaseVM>)this.ExpanderProgrammationVM.Liste).AddRange(extensionASupprimer.ListeProgrammationsASupprimed.Select(this.CreateProgrammationDeletion));
        }

        /// <summary>
        /// Ajoute les éléments à supprimer sous leur parent
        /// Si aucun parent n'est dans la liste (ex. dashboard non utilisé),
        /// ajoute son ancêtre racine à la liste.
        /// </summary>
        private void MarkDeletedItems<S, T>(List<T> items, IEnumerable<IExtensionItemBaseVM> liste, Func<S, S, bool> comparer)
            where S : class, GalroVik.FW.Interface.IMyComposite, global::MyKernel.BI.BI.Interface.INom, GalroVik.FW.Interface.IIdentifiable
            where T : S
        {
            // Flattens the whole tree once so that parents can be looked up by comparer; roots
            // added later in the loop are appended with their descendants so that later items can
            // attach under them.
            var elements = ExtensionItemIterators.ats(liste).Cast<ExtensionItemVM<S>>().ToList();
            // Each deleted item is resolved on its own against the current tree, so the result
            // depends on which items were handled earlier in the list.
            foreach (var item in items)
            {
                // element is the node that will sit directly under the found parent: it starts as
                // the item and moves up one level each time the parent is not shown. Example: for
                // the chain D → C → B with only B shown, C is not found, element becomes C, B is
                // found, and C is placed under B with D marked among C's descendants.
                S element = item;
                var parent = (S)item.Parent;
                while (parent != null)
                {
                    // Parents are matched by the comparer (Uid equality, as passed by
                    // AjouterSupprimed), whereas the child lookup below compares references.
                    var parentVM = elements.FirstOrDefault(vm => comparer(vm.ObjetBinded, parent));
                    if (parentVM != null)
                    {
                        // An element already shown under that parent is reused, so two deleted
                        // items sharing an ancestor do not add that ancestor twice. Here == is
                        // reference equality, because S is constrained only to class.
                        var enfantVM = parentVM.Enfants.OfType<ExtensionItemVM<S>>().FirstOrDefault(vm => vm.ObjetBinded == element);
                        if (enfantVM != null)
                        {
                            // MarkItemDeleted searches only enfantVM's descendants, so when
                            // element is the item itself, this flag is what marks it.
                            enfantVM.IsASupprimer = true;
                            MarkItemDeleted<S, T>(enfantVM, item);
                            break;
                        }
                        // Otherwise a new flagged node for element is added as a child. It is not
                        // added to elements, but later items still find it through
                        // parentVM.Enfants, which the reuse check above inspects.
                        var nouveauVM = new ExtensionItemVM<S>(this, element) { IsASupprimer = true };
                        MarkItemDeleted<S, T>(nouveauVM, item);
                        parentVM.AddEnfant(nouveauVM);
                        break;
                    }
                    // The parent is not shown, so climb one level and retry with the grandparent.
                    element = parent;
                    parent = (S)parent.Parent;
                }
                // parent is null only when the loop reaches the top without finding a shown
                // ancestor, because a break leaves parent set; element is then the root ancestor.
                // A root that is a Projet is never added, so an item whose only ancestors are
                // unshown up to the project gets no entry.
                if (parent == null && element is not MyKernel.BI.BI.Classe.Projet)
                {
                    // Example: an item X whose ancestors up to A are all unshown, with A having no
                    // parent and not being a Projet. A becomes a new flagged root in the list, and
                    // X is flagged among A's descendants.
                    var racineVM = new ExtensionItemVM<S>(this, element) { IsASupprimer = true };
                    ((ICollection<IExtensionItemBaseVM>)liste).Add(racineVM);
                    // Descendants are collected right after the root is created, so the remaining
                    // items can find any of them as a parent.
                    var enfants = ExtensionItemIterators.ats(racineVM.Enfants).Cast<ExtensionItemVM<S>>().ToList();
                    MarkItemDeleted<S, T>(racineVM, item);
                    elements.Add(racineVM);
                    elements.AddRange(enfants);
                }
            }
        }
        /// <summary>
        /// Used as a Select selector, so each wrapper is created when AddRange enumerates the
        /// sequence; the new item binds the ETL program and is flagged for deletion at once.
        /// </summary>
        private ExtensionItemVM<MyKernel.BI.BI.Classe.ProgrammeEtl> CreateEtlDeletion(MyKernel.BI.BI.Classe.ProgrammeEtl programmeEtl)
        {
            return new ExtensionItemVM<MyKernel.BI.BI.Classe.ProgrammeEtl>(this, programmeEtl) { IsASupprimer = true };
        }

        /// <summary>
        /// Same pattern as CreateEtlDeletion, for user groups.
        /// </summary>
        private ExtensionItemVM<MyKernel.BI.Securite.Classe.UtilisateurGroupe> CreateGroupeDeletion(MyKernel.BI.Securite.Classe.UtilisateurGroupe groupe)
        {
            return new ExtensionItemVM<MyKernel.BI.Securite.Classe.UtilisateurGroupe>(this, groupe) { IsASupprimer = true };
        }

        /// <summary>
        /// Same pattern as CreateEtlDeletion, for programmations.
        /// </summary>
        private ExtensionItemVM<MyKernel.BI.BI.Classe.Programmation> CreateProgrammationDeletion(MyKernel.BI.BI.Classe.Programmation programmation)
        {
            return new ExtensionItemVM<MyKernel.BI.BI.Classe.Programmation>(this, programmation) { IsASupprimer = true };
        }

        /// <summary>
        /// Met à jour la valeur IsASupprimer de l'élément correspondant parmi les descendants.
        /// </summary>
        internal static void MarkItemDeleted<S, T>(IExtensionItemBaseVM parentVM, T item)
            where S : class, GalroVik.FW.Interface.IMyComposite, global::MyKernel.BI.BI.Interface.INom, GalroVik.FW.Interface.IIdentifiable
            where T : S
        {
            // The item is typed as S so that the reference comparison below runs against
            // ObjetBinded, which is of type S.
            S target = item;
            // Only the descendants of parentVM are searched, not parentVM itself; if no descendant
            // binds the same instance, nothing changes.
            var itemVM = ExtensionItemIterators.ats(parentVM.Enfants).Cast<ExtensionItemVM<S>>().ToList().FirstOrDefault(vm => vm.ObjetBinded == target);
            if (itemVM != null)
            {
                itemVM.IsASupprimer = true;
            }
        }
        #endregion

        #region private methods
        #endregion
    }
}
