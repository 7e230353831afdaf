using MyKernel.RUI.Vue.Converters;

namespace MyKernel.RUI.Vue.Resources;

/// <summary>
/// The shared converters that the built screens read (the gauge bands' colour pickers). The full
/// list, src/MyKernel/RUI/Vue/Resources/Converters.cs, is out of the build; it holds these members
/// too, so this file goes when it comes in.
/// </summary>
public static partial class Converters
{
    public static readonly ConverterMediaDrawingColor ConverterMediaDrawingColor = new();
}
