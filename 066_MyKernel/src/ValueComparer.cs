/*
 * Non-generic IComparer for boxed KeyValuePair<string,int> items. It orders them either by the
 * integer value or by the string key read according to the field type. The direction multiplier
 * sens flips every result for descending order.
 */
using System.Collections;
using System.ComponentModel;
using MyKernel.BI.BI.MyEnum;

internal sealed class ValueComparer : IComparer
{
    private readonly EnumChamp _champ;
    private readonly ListSortDirection _direction;
    private readonly bool _isTriParNombre;

    public ValueComparer(EnumChamp pChamp, ListSortDirection pDirection, bool pIsTriParNombre)
    {
        _champ = pChamp;
        _direction = pDirection;
        _isTriParNombre = pIsTriParNombre;
    }

    public int Compare(object? pX, object? pY)
    {
        int sens = 1;
        if (_direction == ListSortDirection.Descending)
        {
            sens = -1;
        }

        // Items must be boxed KeyValuePair<string,int>; any other object fails the cast.
        KeyValuePair<string, int> valeurX = (KeyValuePair<string, int>)pX!;
        KeyValuePair<string, int> valeurY = (KeyValuePair<string, int>)pY!;
        if (_isTriParNombre)
        {
            // Numeric sorting compares only the integer values and ignores the keys.
            return valeurX.Value.CompareTo(valeurY.Value) * sens;
        }

        // Equal keys return 0 before the empty-label checks, so two empty labels tie.
        if (valeurX.Key == valeurY.Key)
        {
            return 0;
        }

        // The translated empty label sorts first in ascending order and last in descending order.
        if (valeurX.Key == MyTranslation.FW.Traduction.rs_Vide)
        {
            return -1 * sens;
        }

        if (valeurY.Key == MyTranslation.FW.Traduction.rs_Vide)
        {
            return sens;
        }

        // Keys are converted with Convert using the current culture, and a key that does not
        // convert throws. Example: for Entier, "9" sorts before "10", whereas an ordinal
        // comparison would put "10" first.
        switch (_champ)
        {
            case EnumChamp.Booleen:
                return Convert.ToBoolean(valeurX.Key).CompareTo(Convert.ToBoolean(valeurY.Key)) * sens;
            case EnumChamp.Decimal:
                return Convert.ToDouble(valeurX.Key).CompareTo(Convert.ToDouble(valeurY.Key)) * sens;
            case EnumChamp.Entier:
                return Convert.ToInt32(valeurX.Key).CompareTo(Convert.ToInt32(valeurY.Key)) * sens;
            case EnumChamp.Date:
            case EnumChamp.DateHeure:
                return Convert.ToDateTime(valeurX.Key).CompareTo(Convert.ToDateTime(valeurY.Key)) * sens;
            default:
                return string.Compare(valeurX.Key, valeurY.Key, StringComparison.Ordinal) * sens;
        }
    }
}
