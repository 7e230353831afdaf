/*
 * Seven two-letter country codes, with FR as the default value 0.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumPays
    {
        FR,
        BE,
        NL,
        ES,
        CH,
        IT,
        DE
    }
}
