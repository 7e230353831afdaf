/*
 * Extends DropManager for ItemsControl targets whose item containers are of type T. During
 * DragOver it writes a marker offset onto the target's PositionAttached properties, snapped to the
 * near or far edge of the container under the pointer. On drop it turns the pointer position into
 * an item index, which DropManager increments by one before inserting. The IsTraitHorizontal flag
 * of the nearest DragDropContainer ancestor chooses between the Y and X axes. Both computations
 * fall back on -50 or on the last index when nothing usable is hit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Vue.Helpers;
using MyKernel.RUI.Vue.Composants;

namespace MyKernel.RUI.Vue.DragAndDropManager;

public class DropItemsControlManager<T> : DropManager where T : FrameworkElement
{
    private readonly ItemsControl itemsControl;

    public DropItemsControlManager(ItemsControl itemsControl, IConteneurDroppable droppable) : base(itemsControl, droppable)
    {
        this.itemsControl = itemsControl;
    }

    /// <summary>
    /// When IsTraitHorizontal is false, the computed offset goes into WidthPosition and height is
    /// zeroed. Otherwise, including when no DragDropContainer is found, it goes into
    /// HeightPosition.
    /// </summary>
    protected override void SetValueDependencyObject(DependencyObject dependencyObject, object sender, DragEventArgs e)
    {
        DragDropContainer dragDropContainer = ControlHelper.FindAncestor<DragDropContainer>(dependencyObject);

        if (dragDropContainer is { IsTraitHorizontal: false })
        {
            dependencyObject.SetValue(PositionAttached.HeightPositionProperty, 0.0);
            dependencyObject.SetValue(PositionAttached.WidthPositionProperty, GetPositionY(e.GetPosition(sender as IInputElement)));
        }
        else
        {
            dependencyObject.SetValue(PositionAttached.HeightPositionProperty, GetPositionY(e.GetPosition(sender as IInputElement)));
            dependencyObject.SetValue(PositionAttached.WidthPositionProperty, 0.0);
        }
    }

    /// <summary>
    /// Returns a Y coordinate when the DragDropContainer is horizontal and an X coordinate
    /// otherwise, snapped to the nearer edge of the chosen container. Example: for a container at
    /// Y=40 with height 20, a pointer at Y=45 lies above the midpoint 50 and gives 40, while Y=55
    /// gives 60.
    /// </summary>
    private double GetPositionY(Point position)
    {
        DependencyObject dependencyObjectHit = VisualTreeHelper.HitTest(itemsControl, position)?.VisualHit;

        T childAtMouse = null;

        // A hit on the ScrollViewer itself means no item lies under the pointer. Past 30 units
        // down, the last container is used, or the top of the ScrollViewer's content when that
        // container is not generated.
        if (dependencyObjectHit is ScrollViewer)
        {
            if (position.Y > 30)
            {
                var dernierObjet = ObtenirContainer(itemsControl.Items.Count - 1);
                if (dernierObjet == null)
                {
                    var pointPlaceElement = ((ContentControl)dependencyObjectHit).Content;
                    var pointArrivee = ((Visual)pointPlaceElement).TransformToAncestor(itemsControl).Transform(new Point(0, 0));
                    return pointArrivee.Y;
                }

                childAtMouse = dernierObjet;
            }
        }
        else
        {
            childAtMouse = ControlHelper.FindAncestor<T>(dependencyObjectHit);
        }

        // With no container found, the first container is used if the pointer is above it,
        // otherwise the last one. ObtenirContainer returns null until containers are generated, so
        // childAtMouse can still be null here.
        if (childAtMouse == null)
        {
            var premierChild = ObtenirContainer(0);

            if (premierChild == null)
            {
                childAtMouse = ObtenirContainer(0);
            }
            else
            {
                var pointArrivee = ((Visual)premierChild).TransformToAncestor(itemsControl).Transform(new Point(0, 0));
                if (pointArrivee.Y > position.Y)
                {
                    childAtMouse = premierChild;
                }
                else
                {
                    childAtMouse = ObtenirContainer(itemsControl.Items.Count - 1);
                }
            }
        }

        // Searched from the hit element, not from itemsControl; without a DragDropContainer above
        // the hit, no snapping happens in this block.
        var positionParent = ControlHelper.FindAncestor<DragDropContainer>(dependencyObjectHit);
        if (childAtMouse != null && positionParent != null)
        {
            var pointArrivee = ((Visual)childAtMouse).TransformToAncestor(itemsControl).Transform(new Point(0, 0));

            if (positionParent.IsTraitHorizontal)
            {
                if (position.Y < pointArrivee.Y + (childAtMouse.ActualHeight / 2))
                {
                    return pointArrivee.Y;
                }
                return pointArrivee.Y + childAtMouse.ActualHeight;
            }

            if (position.X < pointArrivee.X + (childAtMouse.ActualWidth / 2))
            {
                return pointArrivee.X;
            }
            return pointArrivee.X + childAtMouse.ActualWidth;
        }

        // Only a MultipleSelectionTreeViewItem that is a direct container of itemsControl counts.
        // A group receiver returns -50, the same value as when nothing matches. Otherwise the
        // half-size snapping runs with offsets relative to positionParent instead of itemsControl.
        var multipleTreeView = ControlHelper.FindAncestor<MultipleSelectionTreeViewItem>(dependencyObjectHit);
        if (multipleTreeView != null && positionParent != null &&
            itemsControl.ItemContainerGenerator.IndexFromContainer(multipleTreeView) != -1)
        {
            if (multipleTreeView.DataContext != null && _Droppable.IsReceveurGroupe(multipleTreeView.DataContext))
            {
                return -50;
            }

            var pointArrivee = ((Visual)multipleTreeView).TransformToAncestor(positionParent).Transform(new Point(0, 0));

            if (positionParent.IsTraitHorizontal)
            {
                if (position.Y < pointArrivee.Y + (multipleTreeView.ActualHeight / 2))
                {
                    return pointArrivee.Y;
                }
                return pointArrivee.Y + multipleTreeView.ActualHeight;
            }

            if (position.X < pointArrivee.X + (multipleTreeView.ActualWidth / 2))
            {
                return pointArrivee.X;
            }
            return pointArrivee.X + multipleTreeView.ActualWidth;
        }

        return -50;
    }

    /// <summary>
    /// The returned index is the one after which the drop goes, since DropManager adds one. A
    /// pointer in the near half of item i returns i-1, giving insertion at i, and the far half
    /// returns i, giving i+1. An item whose DataContext is not in Items makes IndexOf give -1, so
    /// the near half returns -2.
    /// </summary>
    protected override int GetIndex(System.Func<IInputElement, Point> getPosition)
    {
        var myPoint = getPosition(itemsControl);
        var hit = VisualTreeHelper.HitTest(itemsControl, myPoint);
        var dependencyObject2 = hit?.VisualHit;

        var item = ControlHelper.FindAncestor<ListBoxItem>(dependencyObject2);

        // A tab's position in Items is returned as is, with no half-size test, so dropping on a
        // tab inserts after it.
        if (itemsControl is TabControl)
        {
            var tabItem = ControlHelper.FindAncestor<TabItem>(dependencyObject2);

            if (tabItem != null)
            {
                var donnee2 = itemsControl.Items.IndexOf(tabItem.DataContext);
                return donnee2;
            }
        }

        if (item == null)
        {
            MultipleSelectionTreeViewItem multipleTreeView = ControlHelper.FindAncestor<MultipleSelectionTreeViewItem>(dependencyObject2);
            DragDropContainer positionParent = ControlHelper.FindAncestor<DragDropContainer>(dependencyObject2);

            if (multipleTreeView != null && positionParent != null)
            {
                // The half-size test runs only when positionParent contains the tree item;
                // otherwise the item's own index is returned.
                if (positionParent.IsAncestorOf(multipleTreeView))
                {
                    var pointArrivee = ((Visual)multipleTreeView).TransformToAncestor(positionParent).Transform(new Point(0, 0));

                    if (positionParent.IsTraitHorizontal)
                    {
                        if (myPoint.Y < pointArrivee.Y + (multipleTreeView.ActualHeight / 2))
                        {
                            return itemsControl.Items.IndexOf(multipleTreeView.DataContext) - 1;
                        }
                    }
                    else
                    {
                        if (myPoint.X < pointArrivee.X + (multipleTreeView.ActualWidth / 2))
                        {
                            return itemsControl.Items.IndexOf(multipleTreeView.DataContext) - 1;
                        }
                    }
                }

                var donnee = itemsControl.Items.IndexOf(multipleTreeView.DataContext);
                return donnee;
            }

            var item2 = ControlHelper.FindAncestor<ListBoxItem>(dependencyObject2);

            if (item2 != null)
            {
                if (itemsControl.IsAncestorOf(item2))
                {
                    var pointArrivee = ((Visual)item2).TransformToAncestor(itemsControl).Transform(new Point(0, 0));
                    if (myPoint.Y < pointArrivee.Y + (item2.ActualHeight / 2))
                    {
                        return itemsControl.Items.IndexOf(item2.DataContext) - 1;
                    }
                }

                var donneeItem2 = itemsControl.Items.IndexOf(item2.DataContext);
                return donneeItem2;
            }
        }
        else
        {
            // Under a DragDropContainer the near half yields index-1. Without one, the item's own
            // index is returned, so a drop anywhere on it inserts after it.
            if (itemsControl.IsAncestorOf(item))
            {
                var dragDropContainer = ControlHelper.FindAncestor<DragDropContainer>(dependencyObject2);

                if (dragDropContainer != null)
                {
                    var pointArrivee = ((Visual)item).TransformToAncestor(itemsControl).Transform(new Point(0, 0));

                    if (dragDropContainer.IsTraitHorizontal)
                    {
                        if (myPoint.Y < pointArrivee.Y + (item.ActualHeight / 2))
                        {
                            return itemsControl.Items.IndexOf(item.DataContext) - 1;
                        }
                    }
                    else
                    {
                        if (myPoint.X < pointArrivee.X + (item.ActualWidth / 2))
                        {
                            return itemsControl.Items.IndexOf(item.DataContext) - 1;
                        }
                    }
                }
            }

            return itemsControl.Items.IndexOf(item.DataContext);
        }

        // Reached when nothing recognisable is hit; after DropManager's +1 this becomes
        // Items.Count, which appends at the end.
        return itemsControl.Items.Count - 1;
    }

    /// <summary>
    /// Null until the ItemContainerGenerator has generated its containers, and also when the
    /// container at index is not a T.
    /// </summary>
    private T ObtenirContainer(int index)
    {
        if (itemsControl.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
        {
            return null;
        }

        return itemsControl.ItemContainerGenerator.ContainerFromIndex(index) as T;
    }
}
