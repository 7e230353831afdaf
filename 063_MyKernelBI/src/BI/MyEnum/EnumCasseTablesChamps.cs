/*
 * Letter case for table and field names: automatic, upper or lower.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumCasseTablesChamps
    {
        Auto,
        Majuscule,
        Minuscule
    }
}
