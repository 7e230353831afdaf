using MyData.RUI.VueModele;
using MyData.RUI.Vue.Composants;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Vue.Converter;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace App.Views
{
    /// <summary>
    /// Canvas de drag & drop spécialisé pour les tables d'une DataBase
    /// </summary>
    [TemplatePart(Name = "PART_DragCanvas", Type = typeof(DragCanvas))]
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(DraggableResizableItem))]
    internal sealed partial class DraggableListBox : ListBoxDragCanvasBase
    {
        #region Champs
        private static readonly string CanvasPartName = "PART_DragCanvas";
        /// <summary>
        /// The registered name is "PreviewTable", not the CLR name DroppablePreview, so bindings by
        /// path string must use "PreviewTable".
        /// </summary>
        public static readonly DependencyProperty DroppablePreviewProperty = DependencyProperty.Register("PreviewTable", typeof(IDroppablePreview), typeof(DraggableListBox), new PropertyMetadata(null));
        #endregion

        #region Constructeurs
        /// <summary>
        /// Constructeur de la classe DraggableListBox
        /// </summary>
        public DraggableListBox()
        {
        }
        #endregion



        /// <summary>
        /// permet de créer l'apparence par défaut du templateControl
        /// </summary>
        public override void OnApplyTemplate()
        {
            //récupére le template du composant
            base.OnApplyTemplate();
            // If the template has no PART_DragCanvas, the "as" cast passes null to SetDragSource.
            SetDragSource((((ControlTemplate)this.Template).FindName(CanvasPartName, this)) as DragCanvas);
        }

        /// <summary>
        ///  récupération du conteneur associé au modèle de vue
        /// </summary>
        /// <param name="itemModel"></param>
        /// <returns></returns>
        internal DraggableResizableItem ContainerFromItem(object itemModel)
        {
            // Returns null when no container has been generated for the item yet. The cast throws
            // if the container is some other type.
            return (DraggableResizableItem)ItemContainerGenerator.ContainerFromItem(itemModel);
        }



        /// <summary>
        ///  permet la création de l'apparence du control
        /// </summary>
        /// <returns></returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            DraggableResizableItem tableBox = new DraggableResizableItem(this);
            tableBox.SetBinding(DraggableResizableItem.TitreProperty, new Binding { Path = new PropertyPath(TableVM.TitreName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.ChampsProperty, new Binding { Path = new PropertyPath(TableVM.ChampsName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.ObjetTableProperty, new Binding { Path = new PropertyPath(TableVM.ObjetTableName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(Canvas.LeftProperty, new Binding { Path = new PropertyPath(TableVM.LeftName), Mode = BindingMode.TwoWay });
            tableBox.SetBinding(Canvas.TopProperty, new Binding { Path = new PropertyPath(TableVM.TopName), Mode = BindingMode.TwoWay });
            tableBox.SetBinding(DraggableResizableItem.HauteurProperty, new Binding { Path = new PropertyPath(TableVM.HauteurName), Mode = BindingMode.TwoWay });
            tableBox.SetBinding(DraggableResizableItem.LargeurProperty, new Binding { Path = new PropertyPath(TableVM.LargeurName), Mode = BindingMode.TwoWay });
            // IsSelected is two-way, so selecting a box updates the view model. The Selected
            // handler added below relies on this selection to bring the box to the front.
            tableBox.SetBinding(ListBoxItem.IsSelectedProperty, new Binding { Path = new PropertyPath(SelectedBaseVM<Table>.IsSelectedName), Mode = BindingMode.TwoWay });
            tableBox.SetBinding(DraggableResizableItem.IsVerrouilledProperty, new Binding { Path = new PropertyPath(TableVM.IsVerrouilledName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.IsDeplacableProperty, new Binding { Path = new PropertyPath(TableVM.IsDeplacableName), Mode = BindingMode.TwoWay });
            tableBox.SetBinding(DraggableResizableItem.IsAutoSizeProperty, new Binding { Path = new PropertyPath(TableVM.IsAutoSizeName), Mode = BindingMode.TwoWay });
            tableBox.SetBinding(DraggableResizableItem.IsOuvertProperty, new Binding { Path = new PropertyPath(TableVM.IsOuvertName), Mode = BindingMode.TwoWay });
            tableBox.SetBinding(DraggableResizableItem.IsTableHeritedProperty, new Binding { Path = new PropertyPath(TableVM.IsTableHeritedName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.LibelleTailleProperty, new Binding { Path = new PropertyPath(TableVM.LibelleTailleName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.AncrerLibererTableCommandProperty, new Binding { Path = new PropertyPath(TableVM.AncrerLibererTableCommandName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.AncrerLibererTableLibelleProperty, new Binding { Path = new PropertyPath(TableVM.AncrerLibererTableLibelleName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.AliasserCommandProperty, new Binding { Path = new PropertyPath(TableVM.AliasserCommandName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.NomTableCommandProperty, new Binding { Path = new PropertyPath(TableVM.NomTableCommandName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.ActualiserChampTableCommandProperty, new Binding { Path = new PropertyPath(TableVM.ActualiserChampTableCommandName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.VoirValeurChampCommandProperty, new Binding { Path = new PropertyPath(TableVM.VoirValeurChampCommandName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.TrierLesChampsCommandProperty, new Binding { Path = new PropertyPath(TableVM.TrierLesChampsCommandName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.ChangerSourceCommandProperty, new Binding { Path = new PropertyPath(TableVM.ChangerSourceCommandName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.OuvrirModeleSourceCommandProperty, new Binding { Path = new PropertyPath(TableVM.OuvrirModeleSourceCommandName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.VoirDonneeTableCommandProperty, new Binding { Path = new PropertyPath(TableVM.VoirDonneeTableCommandName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.IsFocusProperty, new Binding { Path = new PropertyPath(TableVM.IsFocusName), Mode = BindingMode.OneWay });
            // Every box shares the single preview held by this list box, not a per-table value.
            tableBox.SetBinding(DraggableResizableItem.DropJointureManagerProperty, new Binding { Path = new PropertyPath(DraggableListBox.DroppablePreviewProperty), Mode = BindingMode.OneWay, Source = this });
            // Unlike the other bindings, this one reads from this control rather than from the
            // item's view model. The path is a decoded prefix followed by the group property name.
            Binding i = new Binding {Source = this,Path = new PropertyPath(StringDecoder.GetText(-1034664320) + ConstructionModeleVM.PropertyNameGroupe),Mode = BindingMode.OneWay};
            tableBox.SetBinding(DraggableResizableItem.SupprimerCommandProperty, i);
            tableBox.SetBinding(DraggableResizableItem.SelectionnerToutCommandProperty, new Binding { Path = new PropertyPath(TableVM.SelectionnerToutCommandName), Mode = BindingMode.OneWay });
            tableBox.SetBinding(DraggableResizableItem.DeselectionnerToutCommandProperty, new Binding { Path = new PropertyPath(TableVM.DeselectionnerToutCommandName), Mode = BindingMode.OneWay });
            // Dragging follows the box's own IsDeplacable, which is bound two-way to the view
            // model above, so the view model decides whether a box can be dragged.
            tableBox.SetBinding(DragCanvas.CanBeDraggedProperty, new Binding(DraggableResizableItem.IsDeplacableName) { Source = tableBox, Mode = BindingMode.OneWay });
            tableBox.Selected += BringContainerToFront;
            tableBox.PreviewMouseWheel += HandleMouseWheel;
            return tableBox;
        }


        #region Elements de drag&drop

        /// <summary>
        /// Gère le zoomer ou diminuer en fonction de la molette de la souris avec la touche CTRl enfoncé
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Without Ctrl the event stays unhandled, so normal scrolling still applies.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                GetDropTarget().OnGridMouseWheel(sender, e);
                // Marking the event handled stops the wheel from also scrolling the view while it
                // zooms.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Lorsqu'un élément est sélectionné, on le positionne au premier plan
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BringContainerToFront(object sender, RoutedEventArgs e)
        {
            DraggableResizableItem? current = sender as DraggableResizableItem;
            // Contains(null) is false, so a sender that is not a DraggableResizableItem never
            // reaches the forced dereference below.
            if (GetDragSource().Children.Contains(current) == true)
            {
                CanvasHelper.BringToFront(GetDragSource(), current!);
            }
        }

        /// <summary>
        /// element en cours d'édition
        /// </summary>
        public IDroppablePreview DroppablePreview
        {
            get { return (IDroppablePreview)GetValue(DroppablePreviewProperty); }
            set { SetValue(DroppablePreviewProperty, value); }
        }
        #endregion


        /// <summary>
        /// Permet de récuperrer la position dans le canvas 
        /// par rapport à la position de la souris, à la taille de l'élément drag
        /// </summary>
        /// <param name="itemHeight">hauteur de l'élément drag</param>
        /// <param name="dragMousePosition">position de la souris</param>
        /// <returns></returns>
        internal Point FindFreeSlot(int itemHeight, int dragMousePosition, bool refreshLayout)
        {
            //largeur du canvas
            double widthCanvas = this.ActualWidth;

            // Shifts the drop point up 20 px and clamps small positive values to 0. Line 191 adds
            // the 20 back as the starting row.
            if (dragMousePosition >= 20) dragMousePosition -= 20;
            else if (0 < dragMousePosition && dragMousePosition < 20) dragMousePosition = 0;

            /* création d'une rectangle fictive en fonction de l'élément mis en drag&drop
             * taille de l'élément drag plus une marge de 10px de haut et largeur fixe à 242
             */
            Rect dragItem = new Rect(new Size(242, itemHeight + 10));

            //liste de tous les  rect bordure des modéles de vue dans le canvas
            List<Rect> rcItemsInCanvas = new List<Rect>();
            // Throws if ItemsSource is null. Items whose container has not been generated are
            // skipped and do not block a slot.
            foreach (var itemModel in ItemsSource)
            {
                var itemModelImage = ContainerFromItem(itemModel);
                if (itemModelImage != null)
                {
                    //problème du redimensionnement d'un élément en visuel on le gère
                    if (Math.Abs(itemModelImage.ActualWidth) < 0.1) itemModelImage.UpdateLayout();

                    //récupération de sa position dans le canvas + redéfinition du rect en fonction des marges rajoutées au draggable
                    rcItemsInCanvas.Add(new Rect(new Point(Canvas.GetLeft(itemModelImage) - 21, Canvas.GetTop(itemModelImage) - 5),
                                                                    new Size(itemModelImage.ActualWidth + 42, itemModelImage.ActualHeight + 10)));
                }
            }

            /*on récupére toutes les pistes de x avec un interval de 200
             */
            List<int> lstSomme = refreshLayout ? DraggableListBox.GenerateRowSlots(20, widthCanvas, 200).ToList() : DraggableListBox.GenerateColumnSlots(20, widthCanvas, 200).ToList();

            // Undoes the 20 px subtraction above. For example, a mouse at 150 becomes 130 and then
            // center 150, so the first row tested has Y = 145. A mouse at 10 gives center 20. A
            // negative value passes through unchanged.
            int center = dragMousePosition + 20; //center = position de la souris + marge
            // Exits only by returning a free slot. Each pass moves 20 px further down, so it
            // eventually gets past every box, but only if lstSomme holds at least one x. That
            // needs a canvas width of 20 or more.
            while (true)
            {
                foreach (int x in lstSomme)
                {
                    // The -21 / -5 offsets match the margins added to the existing boxes, so both
                    // sides of the intersection test carry the same padding.
                    dragItem.X = x - 21;
                    dragItem.Y = center - 5;
                    if (!rcItemsInCanvas.Any(dragItem.IntersectsWith))
                    {
                        Point pointDragger = new Point(x, center); //position libre trouvée pour l'élément draggé
                        return pointDragger;
                    }
                }
                center += 20;
            }
        }


        /*Pistes de positions utilisées afin de trouver la position la plus proche dans la grille du drag et drop*/
        static IEnumerable<int> GenerateRowSlots(int start, double end, int step)
        {
            // The end bound is inclusive. For a width of 620 this yields 20, 220, 420 and 620,
            // while GenerateColumnSlots stops at 420.
            for (int i = start; i <= end; i += step)
                yield return i;
        }

        /// <summary>
        /// The end bound is exclusive, so every x it yields is strictly inside the canvas width.
        /// </summary>
        static IEnumerable<int> GenerateColumnSlots(int start, double end, int step)
        {
            for (int i = start; i < end; i += step)
                yield return i;
        }
        internal void RefreshTables()
        {
            // OfType skips any item that is not a TableVM, so only table view models are
            // refreshed.
            foreach (var table in this.Items.OfType<TableVM>())
            {
                table.UpdateData();
            }
        }
    }
}
