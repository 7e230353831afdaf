/*
 * Five loader kinds, each in a regular and a Light variant, for ten values.
 */
namespace GalroVik.RUI.Vue.Resources
{
  public enum EnumTypeLoader
  {
    Data,
    DataLight,
    Page,
    PageLight,
    Builder,
    BuilderLight,
    Messenger,
    MessengerLight,
    Center,
    CenterLight,
  }
}
