namespace MyData.RUI.VueModele;

/// <summary>
/// How deep a destination field stands among the groups: none for a field of the model's own list, one more for each
/// group around it. Fields are removed deepest first, so that each is taken from a group that is still there.
/// </summary>
public abstract partial class ChampBaseDestinationBaseVM
{
    public int CompterSousNiveau() => Parent is null ? 0 : 1 + Parent.CompterSousNiveau();
}
