/*
 * Event data that hands a scroll viewer and a grid to a handler together. Both are plain
 * references and stay null until set.
 */
using System;
using System.Windows.Controls;

namespace MyData.RUI.Vue.Events;

public sealed class ImpressionEventArgs : EventArgs
{
    #region Fields

    private ScrollViewer _scrollViewer;
    private Grid _grid;

    #endregion

    #region Methods

    internal ScrollViewer GetScrollViewer()
    {
        return this._scrollViewer;
    }

    internal void SetScrollViewer(ScrollViewer scrollViewer)
    {
        this._scrollViewer = scrollViewer;
    }

    internal Grid GetGrid()
    {
        return this._grid;
    }

    internal void SetGrid(Grid grid)
    {
        this._grid = grid;
    }

    #endregion
}
