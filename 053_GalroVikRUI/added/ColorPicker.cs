using System.Windows.Controls;

namespace GalroVik.RUI.Composant.MyColorPicker
{
  /// <summary>
  /// Colour picker part (PART_ColorPicker) of ListBoxAvecColorPicker's template.
  /// </summary>
  public class ColorPicker : Control
  {
  }
}
