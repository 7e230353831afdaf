using MyKernel.RUI.Vue.Converters;

namespace MyKernel.RUI.Vue.Resources;

/// <summary>
/// The shared converter that the data model editor's records grid reads (a duration shown under a date or time
/// mask). The full list, src/MyKernel/RUI/Vue/Resources/Converters.cs, is out of the build; it holds this member
/// too, so this file goes when it comes in.
/// </summary>
public static partial class Converters
{
    public static readonly ConverterTimeSpanToDateTime ConverterTimeSpanToDateTime = new();
}
