/*
 * The data formats for REST data: JSON, XML or CSV.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumFormatDonneeREST
    {
        JSON,
        XML,
        CSV    
    }
}
