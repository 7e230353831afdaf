
/*
 * Add overloads key each CDATA parameter or value by its own Cle, so a duplicate Cle makes the
 * dictionary's Add fail.
 */
namespace MyKernel.BI.Helper.ParamsCDATA;

public static class ParamCDATAHelper
{
    public static void Add(this IDictionary<EnumClesParamsCDATA, ParamCDATA> dic, ParamCDATA ajout)
    {
        dic.Add(ajout.Cle, ajout);
    }

    public static void Add(this IDictionary<EnumValeursParamsCDATA, ValeurParamCDATA> dic, ValeurParamCDATA ajout)
    {
        dic.Add(ajout.Cle, ajout);
    }
}
