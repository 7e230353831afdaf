// Stand-in for DevExpress.Xpf.Bars (bar manager, toolbars, bar items and their links in menus),
// which no registry serves: plain WPF controls that hold the items they are given.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace DevExpress.Xpf.Bars
{
    /// <summary>Hosts its content and the bars placed in it.</summary>
    public class BarManager : ContentControl
    {
        /// <summary>Whether the bars are docked around the content; they are kept as given.</summary>
        public bool CreateStandardLayout { get; set; }

        public ObservableCollection<Bar> Bars { get; } = new ObservableCollection<Bar>();
    }

    /// <summary>A bar: the items it holds, and where it docks.</summary>
    [ContentProperty(nameof(Items))]
    public class Bar
    {
        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();

        public BarDockInfo DockInfo { get; set; }
    }

    public enum BarContainerType
    {
        None,
        Top,
        Bottom,
        Left,
        Right
    }

    public class BarDockInfo
    {
        public BarContainerType ContainerType { get; set; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(BarItemLinkBase link)
        {
            Link = link;
        }

        /// <summary>The link (placement of the item in a bar or menu) that was clicked.</summary>
        public BarItemLinkBase Link { get; }
    }

    /// <summary>A button of a bar: raises ItemClick when clicked.</summary>
    public class BarButtonItem : Button, IBarManagerControllerAction
    {
        public event ItemClickEventHandler ItemClick;

        protected override void OnClick()
        {
            base.OnClick();
            var link = new BarButtonItemLink();
            link.LinkInfos.Add(new BarItemLinkInfo { ControlHasFocus = IsKeyboardFocusWithin });
            ItemClick?.Invoke(this, new ItemClickEventArgs(link));
        }
    }

    /// <summary>An editor (such as a font size box) of a bar.</summary>
    public class BarEditItem : ContentControl
    {
    }

    /// <summary>The control that shows a link in a bar.</summary>
    public class BarItemLinkInfo : Control
    {
        public bool ControlHasFocus { get; set; }
    }

    public class BarItemLinkBase
    {
        public List<BarItemLinkInfo> LinkInfos { get; } = new List<BarItemLinkInfo>();
    }

    /// <summary>A toolbar: shows its items side by side.</summary>
    public class ToolBarControl : ItemsControl
    {
    }

    /// <summary>A check button of a bar.</summary>
    public class BarCheckItem : ToggleButton
    {
    }

    /// <summary>An entry of a menu, with the content that it shows.</summary>
    public class BarItemLink : BarItemLinkBase
    {
        public object ActualContent { get; set; }
    }

    public class BarButtonItemLink : BarItemLink
    {
    }

    /// <summary>A context menu, as the list of its entries.</summary>
    public class PopupMenu
    {
        public ObservableCollection<BarItemLink> ItemLinks { get; } = new ObservableCollection<BarItemLink>();
    }
}
