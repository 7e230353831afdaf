/*
 * Vertical placement choice: the standard position or moved to the top.
 */
namespace GalroVik.RUI.Vue.ProprietesAttacheds
{
  public enum EnumVerticalPlacement
  {
    Standard,
    ToTop
  }
}
