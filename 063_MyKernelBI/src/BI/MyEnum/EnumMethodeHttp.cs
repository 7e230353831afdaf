/*
 * The HTTP request methods on offer, only GET and POST.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumMethodeHttp
    {
        GET, // = 0
        POST // = 1
    }
}
