/*
 * Keys of CData connection parameters, such as custom headers, data model, charset and logging.
 */
namespace MyKernel.BI.Helper.ParamsCDATA
{
    public enum EnumClesParamsCDATA
    {
        CustomHeaders,
        CustomUrlParams,
        DataModel,
        XPath,
        JSONFormat,
        ClientCulture,
        Charset,
        Timeout,
        LogFile,
        Verbosity
    }
}
