/*
 * Extends the table selector with two canvas list boxes, one for joins and one for virtual links,
 * taken from the control template and fed through the Jointures and LiensVirtuels dependency
 * properties. OnApplyTemplate must run first: it stores both parts and gives them this control as
 * host. When the base raises SelectionChange with a drawn area, the handler reselects the links
 * that lie fully inside it, and joins win over virtual links, so only one kind ends up selected.
 */
using System.Collections;
using System.Windows;
using System.Windows.Input;

namespace App.Views {
    /// <summary>
    /// Modeles
    /// </summary>
    [TemplatePart(Name = "PART_Jointure", Type = typeof(CanvasListBox))]
    [TemplatePart(Name = "PART_LienVirtuel", Type = typeof(CanvasListBox))]
    internal sealed class SelectableDiagramControl : TableSelectorControl {
        #region VariablesMembres

        /// <summary>
        /// Variable membre pour la propriété PARTJointure
        /// </summary>
        private CanvasListBox? jointurePart;

        /// <summary>
        /// Variable membre pour la propriété PARTLienVirtual
        /// </summary>
        private CanvasListBox? virtualLinkPart;

        #endregion

        #region VariablesMembres

        /// <summary>
        /// Variable membre dependency Jointures
        /// </summary>
        private static readonly string jointuresPropertyName;

        /// <summary>
        /// Dependency property Jointures
        /// </summary>
        public static readonly DependencyProperty JointuresProperty;

        /// <summary>
        /// Variable membre dependency LiensVirtuels
        /// </summary>
        private static readonly string liensVirtuelsPropertyName;

        /// <summary>
        /// Dependency property LiensVirtuels
        /// </summary>
        public static readonly DependencyProperty VirtualLinksProperty;

        #endregion

        #region Constructeur

        /// <summary>
        /// Constructeur static
        /// </summary>
        static SelectableDiagramControl() {
            // Each member name is computed before its Register call because the registration uses
            // it as the property name; both properties default to null.
            jointuresPropertyName = MyCore.FW.Helper.ReflexionHelper<SelectableDiagramControl>.GetNomMembreAvecAjout<IEnumerable?>(e_0 => e_0.Jointures);
            JointuresProperty = DependencyProperty.Register(jointuresPropertyName, typeof(IEnumerable), typeof(SelectableDiagramControl), new UIPropertyMetadata(null));
            liensVirtuelsPropertyName = MyCore.FW.Helper.ReflexionHelper<SelectableDiagramControl>.GetNomMembreAvecAjout<IEnumerable?>(e_0 => e_0.LiensVirtuels);
            VirtualLinksProperty = DependencyProperty.Register(liensVirtuelsPropertyName, typeof(IEnumerable), typeof(SelectableDiagramControl), new UIPropertyMetadata(null));
            // Makes WPF look up the default style by this type rather than by the base type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectableDiagramControl), new FrameworkPropertyMetadata(typeof(SelectableDiagramControl)));
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        public SelectableDiagramControl() {
            // The handler reads both template parts without null checks, so SelectionChange must
            // not fire before OnApplyTemplate has found them.
            this.SelectionChange += OnSelectionChange;
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Récupérer PARTJointure
        /// </summary>
        internal CanvasListBox? GetJointurePart() {
            return jointurePart;
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Définir PARTJointure
        /// </summary>
        /// <param name="e">PARTJointure</param>
        private void SetJointurePart(CanvasListBox? e) {
            jointurePart = e;
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Récupérer PARTLienVirtual
        /// </summary>
        internal CanvasListBox? GetVirtualLinkPart() {
            return virtualLinkPart;
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Définir PARTLienVirtual
        /// </summary>
        /// <param name="e">PARTLienVirtual</param>
        private void SetVirtualLinkPart(CanvasListBox? e) {
            virtualLinkPart = e;
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Sélectionner les liens contenus dans la zone de sélection
        /// </summary>
        /// <param name="e"></param>
        /// <param name="n"></param>
        private void OnSelectionChange(object e, MyData.RUI.Vue.Composants.MouseMoveEventArgs n) {
            // The state before the drag decides which kind may be selected now: virtual links that
            // were already selected block join selection, and joins that were already selected
            // block link selection.
            bool jointures_selectionnees = GetJointurePart()!.SelectedItems.Count > 0;
            bool liens_selectionnes = GetVirtualLinkPart()!.SelectedItems.Count > 0;
            // Both selections are cleared first, so the result depends only on the new area.
            GetJointurePart()!.SelectedItems.Clear();
            GetVirtualLinkPart()!.SelectedItems.Clear();
            double zoom = this.Zoom;
            if (!liens_selectionnes) {
                // Every canvas child is cast to TreeLinkItem, so the canvas must hold only such
                // items.
                foreach (TreeLinkItem jointure in GetJointurePart()!.GetCanvas().Children) {
                    // Endpoints are multiplied by the zoom before the area test; for example, at
                    // zoom 2 a join from (10,5) to (40,20) covers (20,10) to (80,40), and it is
                    // selected only if the area contains that whole rectangle.
                    Rect zone_jointure = new Rect(new Point(jointure.X1 * zoom, jointure.Y1 * zoom), new Point(jointure.X2 * zoom, jointure.Y2 * zoom));
                    if (n.GetBounds().Contains(zone_jointure)) {
                        jointure.IsSelected = true;
                    }
                }
            }
            // Virtual links are tested only if no join was selected before the drag and the join
            // selection is still empty after the loop above.
            if (!jointures_selectionnees && GetJointurePart()!.SelectedItems.Count == 0) {
                foreach (TreeLinkItem lien in GetVirtualLinkPart()!.GetCanvas().Children) {
                    Rect zone_lien = new Rect(new Point(lien.X1 * zoom, lien.Y1 * zoom), new Point(lien.X2 * zoom, lien.Y2 * zoom));
                    if (n.GetBounds().Contains(zone_lien)) {
                        lien.IsSelected = true;
                    }
                }
            }
        }

        #endregion

        #region RecuperationElementsVisuels

        /// <summary>
        /// Réalisation du template
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            // A part is stored as null when the template has no element of that name or the
            // element is not a CanvasListBox; the null-conditional calls below then skip it.
            SetJointurePart(this.Template?.FindName("{05c18e62bd1747ddb1954e1382027356_a268709e296f436aaad6c3c3222b4818}", this) as CanvasListBox);
            SetVirtualLinkPart(this.Template?.FindName("{05c18e62bd1747ddb1954e1382027356_2debf215610140af97e08fb31f3e8ee7}", this) as CanvasListBox);
            GetJointurePart()?.SetHost(this);
            GetVirtualLinkPart()?.SetHost(this);
            // Gestion du select all
            this.InputBindings.Add(new KeyBinding(new GalroVik.RUI.VueModele.DelegateCommand(SelectAllItems), Key.A, ModifierKeys.Control));
            // Gestion du deselect all
            this.InputBindings.Add(new KeyBinding(new GalroVik.RUI.VueModele.DelegateCommand(UnselectAllItems), new KeyGesture(Key.Escape)));
        }

        /// <summary>
        /// Select All
        /// </summary>
        protected override void SelectAllItems() {
            // Selects every join in the join part, then lets the base select its own items; if the
            // part is missing, only the base step runs.
            GetJointurePart()?.SelectAll();
            base.SelectAllItems();
        }

        /// <summary>
        /// Deselect all
        /// </summary>
        protected override void UnselectAllItems() {
            // Mirrors SelectAllItems: the join part is cleared, then the base clears its own
            // items.
            GetJointurePart()?.UnselectAll();
            base.UnselectAllItems();
        }

        #endregion

        #region RecuperationElementsVisuels

        /// <summary>
        /// Récupérer ou définir Jointures
        /// </summary>
        public IEnumerable Jointures {
            // Returns the dependency property value cast to IEnumerable; it stays null until a
            // value is set or bound, because the metadata default is null.
            get { return (IEnumerable) this.GetValue(JointuresProperty); }
            set { this.SetValue(JointuresProperty, value); }
        }

        #endregion

        #region RecuperationElementsVisuels

        /// <summary>
        /// Récupérer ou définir LiensVirtuels
        /// </summary>
        public IEnumerable LiensVirtuels {
            get { return (IEnumerable) this.GetValue(VirtualLinksProperty); }
            set { this.SetValue(VirtualLinksProperty, value); }
        }

        #endregion
    }
}
