/*
 * The web service call methods GET, POST and HEAD, in that order.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumMethodeWebService
    {
        GET,
        POST,
        HEAD
    }
}
