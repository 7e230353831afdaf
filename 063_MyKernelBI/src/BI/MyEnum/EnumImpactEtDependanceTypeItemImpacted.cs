/*
 * The kinds of item that an impact and dependency analysis reports as impacted.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumImpactEtDependanceTypeItemImpacted
    {
        TableauDeBord,
        Diffusion,
        Classeur,
        Filtre,
        Jointure,
    }
}
