/*
 * What to do with an existing file: overwrite it (0) or move it (1).
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumFichierExistant
    {
        Ecraser = 0,
        Deplacer = 1
    }
}
