/*
 * Labels the HTTP methods GET and POST with translated text and lists every EnumMethodeHttp value
 * in Enum.GetValues order; other values make GetLibelle throw ArgumentOutOfRangeException.
 */
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static partial class EnumMethodeHttpHelper
{
    public static string GetLibelle(this EnumMethodeHttp typeAuthentification)
    {
        return typeAuthentification switch
        {
            EnumMethodeHttp.GET => Traduction.rs_MethodeWebServiceGet,
            EnumMethodeHttp.POST => Traduction.rs_MethodeWebServicePost,
            _ => throw new ArgumentOutOfRangeException("EnumMethodeWS")
        };
    }


    public static IEnumerable<EnumMethodeHttp> GetMethodes()
    {
        foreach (EnumMethodeHttp item in Enum.GetValues(typeof(EnumMethodeHttp)))
        {
            yield return item;
        }
    }
}
