/*
 * Summary entries of an impact and dependency analysis: what an item depends on, the items it
 * impacts, its descendant models, and an external file it generates.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumImpactEtDependanceTypeItemResume
    {
        DependDeModelesSources,
        DependDeModelesIntermediaires,
        DependDeChampsSources,
        ImpactTableauxDeBord,
        ImpactDiffusions,
        ImpactClasseurs,
        ImpactModeles,
        ImpactChamps,
        ImpactFiltres,
        ImpactJointures,
        ImpactProprietaires,
        ImpactLecteurs,
        ModelesDescendantDirecte,
        ModelesDescendantEffets,
        FichierExterneGenere

    }
}
