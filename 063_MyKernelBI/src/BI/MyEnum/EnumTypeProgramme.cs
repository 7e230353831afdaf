/*
 * The program kinds, with ETL first at 0, that IProgrammable exposes as TypeProgramme.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumTypeProgramme
    {
        ETL,
        Diffusion,
        LigneCommande,
        Maintenance
    }
}
