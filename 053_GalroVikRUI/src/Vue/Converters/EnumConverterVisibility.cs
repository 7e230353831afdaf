/*
 * Visibility conversion modes: collapse or hide, each also available with inverted logic.
 */
namespace GalroVik.RUI.Vue.Converters {
  public enum EnumConverterVisibility {
    Collapse,
    Hidden,
    CollapseInvert,
    HiddenInvert
  }
}
