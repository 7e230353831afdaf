/*
 * Labels web-service methods and lists them, either all of them or only the subset yielded by
 * GetMethodeGet.
 */
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static partial class EnumMethodeWebServiceHelper
{
    public static string GetLibelle(this EnumMethodeWebService typeAuthentification)
    {
        // GET, POST and HEAD are labelled with the query, body and header resources rather than
        // with the method names.
        return typeAuthentification switch
        {
            EnumMethodeWebService.GET => Traduction.rs_Query,
            EnumMethodeWebService.POST => Traduction.rs_Body,
            EnumMethodeWebService.HEAD => Traduction.rs_Header,
            _ => throw new ArgumentOutOfRangeException("EnumMethodeWS")
        };
    }


    public static IEnumerable<EnumMethodeWebService> GetMethodes()
    {
        foreach (EnumMethodeWebService item in Enum.GetValues(typeof(EnumMethodeWebService)))
        {
            yield return item;
        }
    }

    /// <summary>
    /// Yields GET then HEAD, leaving out POST.
    /// </summary>
    public static IEnumerable<EnumMethodeWebService> GetMethodeGet()
    {
        yield return EnumMethodeWebService.GET;
        yield return EnumMethodeWebService.HEAD;
    }
}
