using MyKernel.BI.BI.Classe;

/// <summary>
/// A table belongs to the edited query when the query's tables hold it; the check command verifies the tables' selection again.
/// </summary>
internal sealed partial class RequeteEditVM
{
    private bool ContainsTable(Table table) => _Requete.ObjetBinded.ContainsTable(table);

    private void Verifier() => _RegleRequeteValide.Verifier();
}
