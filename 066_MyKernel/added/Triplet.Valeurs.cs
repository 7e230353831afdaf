#nullable disable

/// <summary>
/// The setters of the three values.
/// </summary>
internal sealed partial class Triplet
{
    private void SetFirst(int valeur) => first = valeur;

    private void SetSecond(int valeur) => second = valeur;

    private void SetThird(int valeur) => third = valeur;
}
