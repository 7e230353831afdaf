/*
 * Gives the translated label for the two monthly recurrence modes, JoursDuMois and
 * JoursDeLaSemaine; any other value throws ArgumentOutOfRangeException.
 */
using System;
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static class RecurrenceMensuelleHelper
{
    public static string GetLibelle(this EnumRecurrenceMensuelle reccurence)
    {
        return reccurence switch
        {
            EnumRecurrenceMensuelle.JoursDuMois => Traduction.rs_JourDuMois,
            EnumRecurrenceMensuelle.JoursDeLaSemaine => Traduction.rs_JourDeLaSemaine,
            _ => throw new ArgumentOutOfRangeException("Cas non prevu"),
        };
    }
}
