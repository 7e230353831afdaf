/*
 * Abstract multi-selection list box that adds a Zoom dependency property and stores one drag
 * source canvas and one drop target table selector. Other internal code reads and writes these
 * through paired get and set methods. Nothing here links the two stored references or reacts when
 * Zoom changes.
 */
using System.Windows;
using System.Windows.Controls;
using App.Views;
using MyCore.FW.Helper;
using MyCore.FW.Helper.TViFrameworkElement;
using GalroVik.RUI.Composant;

namespace MyData.RUI.Vue.Composants;

public abstract class ListBoxDragCanvasBase : MultipleSelectionListBox
{
    #region Fields

    /// <summary>
    /// Both references start null and the getters return null until the matching setter is called.
    /// </summary>
    private DragCanvas _dragSource;
    private TableSelectorControl _dropTarget;

    public static readonly DependencyProperty ZoomProperty;

    #endregion

    #region Ctor

    protected ListBoxDragCanvasBase()
        : base()
    {
    }

    static ListBoxDragCanvasBase()
    {
        string zoomName = ReflexionHelper<ListBoxDragCanvasBase>.GetNomMembreAvecAjout(_ => _.Zoom);
        // Zoom reads 1.0 until a value is set or bound. The registered name is taken from a lambda
        // that selects the Zoom property.
        ZoomProperty = DependencyProperty.Register(zoomName, typeof(double), typeof(ListBoxDragCanvasBase), new UIPropertyMetadata(1.0));
    }

    #endregion

    #region Properties

    public double Zoom
    {
        get { return (double)GetValue(ZoomProperty); }
        set { SetValue(ZoomProperty, value); }
    }

    #endregion

    #region Methods

    internal DragCanvas GetDragSource()
    {
        return this._dragSource;
    }

    internal void SetDragSource(DragCanvas dragSource)
    {
        this._dragSource = dragSource;
    }

    internal TableSelectorControl GetDropTarget()
    {
        return this._dropTarget;
    }

    internal void SetDropTarget(TableSelectorControl dropTarget)
    {
        this._dropTarget = dropTarget;
    }

    #endregion

}
