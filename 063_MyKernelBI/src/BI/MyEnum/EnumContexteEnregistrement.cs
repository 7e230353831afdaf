/*
 * The context of a save: data, page, end of ETL, ETL, or preview edit.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumContexteEnregistrement
    {
        EnregistrementData,
        EnregistrementPage,
        EnregistrementFinETL,
        EnregistrerEtl,
        ModifierApercu
    }
}
