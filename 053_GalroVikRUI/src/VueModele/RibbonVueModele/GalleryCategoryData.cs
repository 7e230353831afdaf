/*
 * Ribbon gallery category whose item collection is created on first access, so the getter never
 * returns null, and whose contents the designer serializes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace GalroVik.RUI.VueModele.RibbonVueModele
{
  public sealed class GalleryCategoryData<T> : ControlData
  {
    #region Properties

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ObservableCollection<T> GalleryItemDataCollection =>
        _galleryItemDataCollection ?? (_galleryItemDataCollection = new ObservableCollection<T>());

    #endregion Properties
    private ObservableCollection<T> _galleryItemDataCollection;
  }
}
