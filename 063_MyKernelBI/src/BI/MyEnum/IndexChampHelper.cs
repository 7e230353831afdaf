/*
 * Gives the translated label for each EnumIndexChamp value (Aucun, Index, ClePrimaire); any other
 * value throws ArgumentOutOfRangeException.
 */
using System;
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static class IndexChampHelper
{
    public static string GetLibelle(this EnumIndexChamp enumIndex)
    {
        return enumIndex switch
        {
            EnumIndexChamp.Aucun => Traduction.rs_Aucun,
            EnumIndexChamp.Index => Traduction.rs_Index,
            EnumIndexChamp.ClePrimaire => Traduction.rs_ClePrimaire,
            _ => throw new ArgumentOutOfRangeException("Cas non prevu"),
        };
    }
}
