/// <summary>
/// What a field change edits; two changes merge only when they edit the same thing.
/// </summary>
internal sealed partial class ChampFormulaCompositeUndo
{
    internal enum UndoScopeToken
    {
        ChampNormal,
        TypePersonnalise,
        Description,
    }
}
