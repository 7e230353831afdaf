/// <summary>
/// The diffusion task's ids: the total of parents and the source row uid that its
/// constructor stores and its stop command sends to the Programmation client.
/// </summary>
internal sealed partial class DiffusionTask
{
    private void SetTotalParents(int totalParents) => _TotalParents = totalParents;

    private int GetTotalParents() => _TotalParents;

    private void SetRowUidSource(string rowUidSource) => _RowUidSource = rowUidSource;

    private string GetRowUidSource() => _RowUidSource;

    /// <summary>The diffusion's id, stored as the source row uid.</summary>
    internal string IdDiffusion => _RowUidSource;

    /// <summary>The id of the programmation that launched it, if any.</summary>
    internal string IdProgrammation => (Parent as ProgrammationTask)?.IdProgrammation;

    /// <summary>The expedition's id (the running task's id) is the total of parents that stopping sends.</summary>
    internal void SetIdTache(int idTache) => SetTotalParents(idTache);

    internal void SetIdTache(string idDiffusion) => SetRowUidSource(idDiffusion);
}
