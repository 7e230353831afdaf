/*
 * Orders LogHistoriqueLancement entries by Result alone, with OK before Problem before Error. For
 * example, sorting Error, OK, Problem gives OK, Problem, Error.
 */
using System.Collections.Generic;
using MyKernel.BI.BI.Classe;

/// <summary>
/// Classe permettant de comparer des logs pour d'établir leur type et l'ordre des logs.
/// </summary>
internal sealed class LogResultComparer : IComparer<LogHistoriqueLancement>
{
    public LogResultComparer()
    {
    }

    /// <summary>
    /// Equal results tie. Against a different result, an OK x always sorts first and an Error x
    /// always last. An x outside the three values, or a Problem x against such a value, returns 0.
    /// </summary>
    public int Compare(LogHistoriqueLancement x, LogHistoriqueLancement y)
    {
        EnumResultatLog result = x.Result;
        EnumResultatLog otherResult = y.Result;
        if (result == otherResult)
        {
            return 0;
        }

        if (result == EnumResultatLog.OK)
        {
            return -1;
        }

        if (result == EnumResultatLog.Problem)
        {
            if (otherResult == EnumResultatLog.OK)
            {
                return 1;
            }

            if (otherResult == EnumResultatLog.Error)
            {
                return -1;
            }
        }

        if (result == EnumResultatLog.Error)
        {
            return 1;
        }

        return 0;
    }
}
