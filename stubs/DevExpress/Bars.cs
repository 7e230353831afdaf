// Stand-in for DevExpress.Xpf.Bars (bar manager, toolbars, bar items and their links in menus),
// which no registry serves: plain WPF controls that hold the items they are given.
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevExpress.Xpf.Bars
{
    /// <summary>Hosts its content and the bars placed in it.</summary>
    public class BarManager : ContentControl
    {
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
    public class BarItemLink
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
