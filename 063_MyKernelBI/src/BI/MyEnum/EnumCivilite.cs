/*
 * The two civilities, Monsieur and Madame, with implicit values 0 and 1.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumCivilite
    {
        Monsieur,
        Madame
    }
}
