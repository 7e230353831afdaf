/// <summary>The table's new top and left positions, which a merged move replaces.</summary>
internal sealed partial class TablePositionUndo
{
    private int? GetHaut() => _HautNew;

    private void SetHaut(int? haut) => _HautNew = haut;

    private int? GetGauche() => _GaucheNew;

    private void SetGauche(int? gauche) => _GaucheNew = gauche;
}
