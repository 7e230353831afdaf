using System.Collections.Generic;

internal sealed partial class OrdreExecutionUndoRedo
{
    /// <summary>
    /// Puts the consolidation model's tables in the order of the given names.
    /// </summary>
    private void AppliquerOrdreTables(List<string> ordre)
    {
        _modele.Tables.Sort((table1, table2) => ordre.IndexOf(table1.Nom).CompareTo(ordre.IndexOf(table2.Nom)));
    }
}
