namespace VelmeRex.BI.Interface
{
    /// <summary>
    /// A block's place in a dashboard tab's grid: its first row and column, and how many rows and
    /// columns it spans.
    /// </summary>
    public interface IBloc
    {
        int Ligne { get; }

        int Colonne { get; }

        int LigneSpan { get; }

        int ColonneSpan { get; }
    }
}
