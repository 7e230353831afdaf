/*
 * Declares two attached double properties, HeightPosition and WidthPosition, that can be set on
 * any WPF element. Each has a default of -1.0 and a change callback that runs whenever its value
 * changes.
 */
using System.Windows;

internal static partial class PositionAttached
{
    /// <summary>
    /// Registration names the owner PositionAttached, so XAML refers to it as
    /// PositionAttached.HeightPosition.
    /// </summary>
    public static readonly DependencyProperty HeightPositionProperty = DependencyProperty.RegisterAttached
    (
        "HeightPosition",
        typeof(double),
        typeof(PositionAttached),
        new FrameworkPropertyMetadata(-1.0, OnHeightPositionChanged)
    );

    public static readonly DependencyProperty WidthPositionProperty = DependencyProperty.RegisterAttached
    (
        "WidthPosition",
        typeof(double),
        typeof(PositionAttached),
        new FrameworkPropertyMetadata(-1.0, OnWidthPositionChanged)
    );

    /// <summary>
    /// WPF resolves the attached property through these static Get/Set pairs, so their names must
    /// match the registered names.
    /// </summary>
    public static void SetHeightPosition(DependencyObject element, double value)
    {
        element.SetValue(HeightPositionProperty, value);
    }

    public static double GetHeightPosition(DependencyObject element)
    {
        // Unboxing to double matches the type registered for the property.
        return (double)element.GetValue(HeightPositionProperty);
    }

    public static void SetWidthPosition(DependencyObject element, double value)
    {
        element.SetValue(WidthPositionProperty, value);
    }

    public static double GetWidthPosition(DependencyObject element)
    {
        return (double)element.GetValue(WidthPositionProperty);
    }
}
