// Stand-in for DevExpress.Xpf.Grid, which no registry serves: the fixed-column position that the
// Administrator's grid converters return, and a grid that shows a tree list view whose nodes open
// and close by row handle.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
    /// <summary>Where a grid column is pinned: not pinned, on the left or on the right.</summary>
    public enum FixedStyle
    {
        None,
        Left,
        Right
    }

    /// <summary>A grid: shows its view.</summary>
    public class GridControl : ContentControl
    {
        public DataViewBase View
        {
            get => Content as DataViewBase;
            set => Content = value;
        }
    }

    public abstract class DataViewBase : Control
    {
    }

    /// <summary>A band of columns, by its place among the visible bands.</summary>
    public class GridControlBand
    {
        public int VisibleIndex { get; set; }
    }

    /// <summary>Where a click landed: the row and the band.</summary>
    public class GridViewHitInfoBase
    {
        public GridViewHitInfoBase(int rowHandle, GridControlBand band)
        {
            RowHandle = rowHandle;
            Band = band;
        }

        public int RowHandle { get; }

        public GridControlBand Band { get; }
    }

    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);

    public class RowDoubleClickEventArgs : RoutedEventArgs
    {
        public RowDoubleClickEventArgs(GridViewHitInfoBase hitInfo)
        {
            HitInfo = hitInfo;
        }

        public GridViewHitInfoBase HitInfo { get; }
    }

    public class TreeListNode
    {
        public bool IsExpanded { get; set; }
    }

    /// <summary>A tree list: its nodes by row handle, the items of its cell menu, and the row double-click.</summary>
    public class TreeListView : DataViewBase
    {
        public List<TreeListNode> Nodes { get; } = new List<TreeListNode>();

        public ObservableCollection<object> RowCellMenuCustomizations { get; } = new ObservableCollection<object>();

        public event RowDoubleClickEventHandler RowDoubleClick;

        public TreeListNode GetNodeByRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < Nodes.Count ? Nodes[rowHandle] : null;

        public void ChangeNodeExpanded(int rowHandle, bool isExpanded)
        {
            var node = GetNodeByRowHandle(rowHandle);
            if (node != null)
                node.IsExpanded = isExpanded;
        }
    }
}
