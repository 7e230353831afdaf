using System;
using System.Collections.Generic;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;

internal sealed partial class DateFormula2
{
    private DateTime? GetDateValue() => dateValue;

    /// <summary>
    /// Feuille : se rend elle-même sauf si son type est exclu.
    /// </summary>
    private IEnumerable<FormuleBase> GetFluxFormule(EnumFormule? formuleExclue)
    {
        if (Formule != formuleExclue)
        {
            yield return this;
        }
    }
}
