/*
 * Chooses whether several boolean inputs combine with logical And or Or.
 */
namespace GalroVik.RUI.Vue.Converters
{
  public enum EnumBooleanComparer
  {
    And,
    Or
  }
}
