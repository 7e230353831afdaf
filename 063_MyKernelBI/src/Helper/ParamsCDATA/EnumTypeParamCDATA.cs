/*
 * The groups a CData parameter belongs to: OAuth, connection string or pagination.
 */
namespace MyKernel.BI.Helper.ParamsCDATA
{
    public enum EnumTypeParamCDATA
    {
        OAuth,
        ConnectionString,
        Pagination
    }
}
