using System;

namespace MyData.RUI.VueModele;

/// <summary>
/// What the fields' list shows beside a field: its creation date and its size, empty while unknown.
/// </summary>
public abstract partial class ChampBaseDestinationBaseVM
{
    public DateTime? DateCreation;

    public int? TailleChamp;
}
