/*
 * Logical operators with explicit values; And (1) and Et (2) are separate values.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumOperateurLogique
    {
        Or = 0,
        And = 1,
        Et = 2
    }
} 
