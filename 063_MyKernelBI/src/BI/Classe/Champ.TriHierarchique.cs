using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// A field is a hierarchical sort key of the record grouping (064's GenerateurListeEnregistrementKernel groups its
    /// non-aggregated fields through MoteurRegroupementEnregistrement): Champ.cs already holds the members
    /// (HasTri, TypeTri, IsTriAfficherSansValeur, ValeurTriPersonnalisteReadOnly) but did not name the interface.
    /// </summary>
    public partial class Champ : IReadOnlyChampTriHierarchique
    {
    }
}
