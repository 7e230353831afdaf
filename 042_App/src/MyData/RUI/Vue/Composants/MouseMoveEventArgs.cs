/*
 * Event data carrying one rectangle. It is a zero-sized rectangle at the origin until SetBounds
 * runs.
 */
using System;
using System.Windows;

namespace MyData.RUI.Vue.Composants;

public sealed class MouseMoveEventArgs : EventArgs
{
    #region Fields

    private Rect _bounds;

    #endregion

    #region Methods

    internal Rect GetBounds()
    {
        return this._bounds;
    }

    internal void SetBounds(Rect bounds)
    {
        this._bounds = bounds;
    }

    #endregion

}
