/*
 * Selection modes: single, multiple, extended or none, numbered 0 to 3 by default.
 */
namespace GalroVik.RUI.Composant
{
  public enum EnumSelectionModalities
  {
    Single,
    Multiple,
    Extended,
    None
  }
}
