// Stand-in for the DevExpress WPF diagram (DiagramControl, its items, tools and actions) and the DevExpress MVVM
// behaviours, which no registry serves: items keep their place and size, the actions move, order and zoom them; the
// control draws nothing of its own.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Diagram.Core;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Diagram;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/diagram", "DevExpress.Xpf.Diagram")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.UI")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.UI.Interactivity")]

namespace DevExpress.Xpf.Bars
{
    /// <summary>An item that a bar or a context toolbar shows.</summary>
    public interface IBarManagerControllerAction
    {
    }
}

namespace DevExpress.Xpf.Diagram
{
    /// <summary>A shape or container of the diagram, at its position.</summary>
    public class DiagramItem : ContentControl
    {
        public Point Position { get; set; }
    }

    /// <summary>An item that holds other items.</summary>
    public class DiagramContainer : DiagramItem
    {
    }

    public class DiagramCustomLayoutItemsEventArgs : System.EventArgs
    {
        public DiagramCustomLayoutItemsEventArgs(IList<DiagramItem> items)
        {
            Items = items;
            Connectors = items.Where(item => item is not DiagramContainer).ToList();
        }

        public IList<DiagramItem> Items { get; }
        public IList<DiagramItem> Connectors { get; }
        public bool Handled { get; set; }
    }

    public class DiagramSelectionChangedEventArgs : System.EventArgs
    {
    }

    public class DiagramItemsGeneratedEventArgs : System.EventArgs
    {
        public DiagramItemsGeneratedEventArgs(IList<DiagramItem> generatedItems)
        {
            GeneratedItems = generatedItems;
        }

        public IList<DiagramItem> GeneratedItems { get; }
    }

    /// <summary>The diagram: its items, the selected ones, the active tool and the zoom.</summary>
    public class DiagramControl : Control
    {
        public ObservableCollection<DiagramItem> Items { get; } = new();
        public ObservableCollection<DiagramItem> SelectedItems { get; } = new();
        public DiagramTool ActiveTool { get; set; }
        public double ZoomFactor { get; set; } = 1;

        public event System.EventHandler<DiagramCustomLayoutItemsEventArgs> CustomLayoutItems;
        public event System.EventHandler<DiagramSelectionChangedEventArgs> SelectionChanged;

        public void SelectItems(IEnumerable<DiagramItem> items)
        {
            SelectedItems.Clear();
            foreach (var item in items)
                SelectedItems.Add(item);
            SelectionChanged?.Invoke(this, new DiagramSelectionChangedEventArgs());
        }

        /// <summary>Lays the items out: the handlers of CustomLayoutItems place them.</summary>
        internal void RelayoutItems()
        {
            CustomLayoutItems?.Invoke(this, new DiagramCustomLayoutItemsEventArgs(Items));
        }

        /// <summary>Brings the items into view: without a drawing surface, the zoom alone is reset.</summary>
        public void FitToItems(IList<DiagramItem> items)
        {
            ZoomFactor = 1;
        }

        protected virtual IEnumerable<IBarManagerControllerAction> CreateContextToolBar()
        {
            return new List<IBarManagerControllerAction>();
        }
    }

    /// <summary>Makes one container per item of ItemsSource, with the item as its data context.</summary>
    public class DiagramDataBindingBehavior : Behavior
    {
        private System.Collections.IEnumerable itemsSource;

        public System.Collections.IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                itemsSource = value;
                Generer();
            }
        }

        public event System.EventHandler<DiagramItemsGeneratedEventArgs> ItemsGenerated;

        protected override void OnAttached()
        {
            Generer();
        }

        private void Generer()
        {
            if (AssociatedObject is not DiagramControl diagram || itemsSource == null)
                return;
            var items = itemsSource.Cast<object>().Select(item => (DiagramItem)new DiagramContainer { DataContext = item, Content = item }).ToList();
            diagram.Items.Clear();
            foreach (var item in items)
                diagram.Items.Add(item);
            ItemsGenerated?.Invoke(diagram, new DiagramItemsGeneratedEventArgs(items));
            diagram.RelayoutItems();
        }
    }
}

namespace DevExpress.Diagram.Core
{
    public enum MouseButtonKind
    {
        Left,
        Middle,
        Right
    }

    /// <summary>What a mouse press on the diagram does.</summary>
    public class DiagramTool
    {
    }

    /// <summary>Moves the view with the given button.</summary>
    public class PanTool : DiagramTool
    {
        public MouseButtonKind PanButton { get; set; }
    }

    public static class SelectionActions
    {
        /// <summary>Moves each item to its new bounds.</summary>
        public static void ExecuteDoMoveItems(DiagramControl diagram, DevExpress.Diagram.Core.InteractiveLayout.ItemMoveInfo[] moves, bool allowSnap, object snapInfo, bool updateRoutes, object routingStrategy, object selectionBounds, bool isCopy, object parent)
        {
            foreach (var move in moves)
            {
                move.Item.Position = move.Bounds.Rect.Location;
                move.Item.Width = move.Bounds.Rect.Width;
                move.Item.Height = move.Bounds.Rect.Height;
            }
        }
    }

    public static class ArrangeActions
    {
        /// <summary>Draws the items above the others.</summary>
        public static void BringItemsForward(DiagramControl diagram, IEnumerable<DiagramItem> items)
        {
            int haut = diagram.Items.Select(Panel.GetZIndex).DefaultIfEmpty().Max();
            foreach (var item in items)
                Panel.SetZIndex(item, ++haut);
        }
    }

    public static class ZoomActions
    {
        public static void SetZoom(DiagramControl diagram, double zoom)
        {
            diagram.ZoomFactor = zoom;
        }
    }
}

namespace DevExpress.Diagram.Core.Native
{
    /// <summary>Bounds turned by an angle.</summary>
    public readonly struct Rect_Angle
    {
        public Rect_Angle(Rect rect, double angle)
        {
            Rect = rect;
            Angle = angle;
        }

        public Rect Rect { get; }
        public double Angle { get; }
    }

    public static class DiagramItemExtensions
    {
        /// <summary>The item's place and drawn size.</summary>
        public static Rect Bounds(this DiagramItem item) => new(item.Position, new Size(item.ActualWidth, item.ActualHeight));
    }
}

namespace DevExpress.Diagram.Core.InteractiveLayout
{
    /// <summary>An item to move into a container, to the given bounds.</summary>
    public sealed class ItemMoveInfo
    {
        private ItemMoveInfo(DiagramItem item, DiagramItem parent, DevExpress.Diagram.Core.Native.Rect_Angle bounds)
        {
            Item = item;
            Parent = parent;
            Bounds = bounds;
        }

        public DiagramItem Item { get; }
        public DiagramItem Parent { get; }
        public DevExpress.Diagram.Core.Native.Rect_Angle Bounds { get; }

        public static ItemMoveInfo Move(DiagramItem item, DiagramItem parent, DevExpress.Diagram.Core.Native.Rect_Angle bounds, object connectorPoints)
        {
            return new ItemMoveInfo(item, parent, bounds);
        }
    }
}

namespace DevExpress.Mvvm.UI.Interactivity
{
    /// <summary>A piece of behaviour attached to an element.</summary>
    public abstract class Behavior : DependencyObject
    {
        public DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject element)
        {
            AssociatedObject = element;
            OnAttached();
        }

        protected virtual void OnAttached()
        {
        }
    }

    /// <summary>The behaviours of an element, attached as they are added.</summary>
    public sealed class BehaviorCollection : ObservableCollection<Behavior>
    {
        internal BehaviorCollection(DependencyObject element)
        {
            CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    foreach (Behavior behavior in e.NewItems)
                        behavior.Attach(element);
            };
        }
    }
}

namespace DevExpress.Mvvm.UI
{
    using DevExpress.Mvvm.UI.Interactivity;

    /// <summary>Holds an element's behaviours (Interaction.Behaviors in XAML).</summary>
    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached("BehaviorsInternal", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            if (element.GetValue(BehaviorsProperty) is not BehaviorCollection behaviors)
            {
                behaviors = new BehaviorCollection(element);
                element.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
