/*
 * How a file is located: by a local tree, by an identifier, or by a drive tree.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumIdentificationFichier
    {
        ArborescenceLocale,
        Identifiant,
        ArborescenceDrive
    }
}
