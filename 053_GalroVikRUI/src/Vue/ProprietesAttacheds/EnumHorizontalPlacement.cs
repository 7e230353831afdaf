/*
 * Horizontal placement choice for attached properties: left or right.
 */
namespace GalroVik.RUI.Vue.ProprietesAttacheds
{
  public enum EnumHorizontalPlacement
  {
    Left,
    Right
  }
}
