/*
 * Ribbon gallery holding categories of T items; the category collection is created on first read,
 * and the designer serializes its contents.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace GalroVik.RUI.VueModele.RibbonVueModele
{
  public sealed class GalleryData<T> : ControlData
  {
    #region Properties

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ObservableCollection<GalleryCategoryData<T>> CategoryDataCollection =>
        _categoryDataCollection ?? (_categoryDataCollection = new ObservableCollection<GalleryCategoryData<T>>());

    #endregion Properties
    private ObservableCollection<GalleryCategoryData<T>> _categoryDataCollection;
  }
}
