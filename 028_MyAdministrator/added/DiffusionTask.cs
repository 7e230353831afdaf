/// <summary>
/// The diffusion task's other half: the total of parents and the source row uid that its
/// constructor stores and its stop command sends to the Programmation client.
/// </summary>
internal sealed partial class DiffusionTask
{
    private void SetTotalParents(int totalParents) => _TotalParents = totalParents;

    private int GetTotalParents() => _TotalParents;

    private void SetRowUidSource(string rowUidSource) => _RowUidSource = rowUidSource;

    private string GetRowUidSource() => _RowUidSource;
}
