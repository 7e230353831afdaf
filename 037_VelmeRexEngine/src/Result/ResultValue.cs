/*
 * Holds a raw value with its field type and a mask string. No formatting is applied here; all
 * three are returned unchanged.
 */
using MyKernel.BI.BI.MyEnum;

namespace VelmeRex.Engine.Result;

public sealed class ResultValue
{
    readonly object _valeur;
    readonly EnumChamp _type;
    readonly string _masque;

    public ResultValue(object valeur, EnumChamp type, string masque)
    {
        _valeur = valeur;
        _type = type;
        _masque = masque;
    }

    public object Valeur => _valeur;
    public EnumChamp Type => _type;
    public string Masque => _masque;
}
