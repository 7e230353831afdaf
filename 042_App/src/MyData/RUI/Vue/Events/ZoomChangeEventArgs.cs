/*
 * Event data holding the previous and the new zoom value. Both read 0 until their setters run, so
 * an unset value looks like a zero zoom.
 */
using System;
using System.Windows;

namespace MyData.RUI.Vue.Events;

public sealed class ZoomChangeEventArgs : EventArgs
{
    #region Fields

    private double _previousZoom;
    private double _newZoom;

    #endregion

    #region Methods

    internal double GetPreviousZoom()
    {
        return this._previousZoom;
    }

    internal void SetPreviousZoom(double previousZoom)
    {
        this._previousZoom = previousZoom;
    }

    internal double GetNewZoom()
    {
        return this._newZoom;
    }

    internal void SetNewZoom(double newZoom)
    {
        this._newZoom = newZoom;
    }

    #endregion
}
