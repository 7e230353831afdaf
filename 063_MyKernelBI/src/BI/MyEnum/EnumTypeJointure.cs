/*
 * The join syntax that a connection reports through GetTypeJointure, four values starting at 0.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumTypeJointure
    {
        Informix,
        Classic,
        Oracle,
        SQLServer
    } 
}
