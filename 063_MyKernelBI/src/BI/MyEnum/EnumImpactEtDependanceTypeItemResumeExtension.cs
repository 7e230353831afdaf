/*
 * Sorts the summary categories into impacts and dependencies and marks which impacts can be
 * detailed. All three predicates use switches that default to false, so a value absent from a list
 * is excluded silently instead of throwing.
 */
namespace MyKernel.BI.BI.MyEnum;

public static class EnumImpactEtDependanceTypeItemResumeExtension
{
    /// <summary>
    /// Ten listed categories count as impacts, FichierExterneGenere among them.
    /// </summary>
    public static bool IsImpact(this EnumImpactEtDependanceTypeItemResume categorie)
    {
        bool result = categorie switch
        {
            EnumImpactEtDependanceTypeItemResume.ImpactTableauxDeBord => true,
            EnumImpactEtDependanceTypeItemResume.ImpactDiffusions => true,
            EnumImpactEtDependanceTypeItemResume.ImpactClasseurs => true,
            EnumImpactEtDependanceTypeItemResume.ImpactModeles => true,
            EnumImpactEtDependanceTypeItemResume.ImpactChamps => true,
            EnumImpactEtDependanceTypeItemResume.ImpactFiltres => true,
            EnumImpactEtDependanceTypeItemResume.ImpactJointures => true,
            EnumImpactEtDependanceTypeItemResume.ImpactProprietaires => true,
            EnumImpactEtDependanceTypeItemResume.ImpactLecteurs => true,
            EnumImpactEtDependanceTypeItemResume.FichierExterneGenere => true,
            _ => false
        };

        return result;
    }

    /// <summary>
    /// Only the two DependDe categories are dependencies; in these lists no category is both an
    /// impact and a dependency.
    /// </summary>
    public static bool IsDependance(this EnumImpactEtDependanceTypeItemResume categorie)
    {
        bool result = categorie switch
        {
            EnumImpactEtDependanceTypeItemResume.DependDeModelesSources => true,
            EnumImpactEtDependanceTypeItemResume.DependDeModelesIntermediaires => true,
            _ => false
        };

        return result;
    }

    /// <summary>
    /// Indique l'impact est détaillable
    /// </summary>
    public static bool IsDetailPossible(this EnumImpactEtDependanceTypeItemResume categorie)
    {
        // Detailable categories are a subset of IsImpact, e.g. ImpactFiltres is an impact but
        // IsDetailPossible returns false for it.
        bool result = categorie switch
        {
            EnumImpactEtDependanceTypeItemResume.ImpactTableauxDeBord => true,
            EnumImpactEtDependanceTypeItemResume.ImpactDiffusions => true,
            EnumImpactEtDependanceTypeItemResume.ImpactClasseurs => true,
            _ => false
        };

        return result;
    }
}
