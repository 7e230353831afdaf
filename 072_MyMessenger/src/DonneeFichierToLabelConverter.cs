/*
 * One-way WPF converter that unboxes the bound value as EnumDonneeFichier and returns the label
 * from DonneeFichierHelper.GetLibelle. ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using MyMessenger.BI.BI.MyEnum;

internal sealed class DonneeFichierToLabelConverter : IValueConverter
{
    public DonneeFichierToLabelConverter()
    {
    }

    public object? Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        // Unboxing null throws NullReferenceException, and unboxing a value of another type throws
        // InvalidCastException.
        var donneeFichier = (EnumDonneeFichier)value!;
        return DonneeFichierHelper.GetLibelle(donneeFichier);
    }

    public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        throw new NotImplementedException();
    }
}
