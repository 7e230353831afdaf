/// <summary>
/// The counters of CompteurContainer that its constructor sets (the rest of the class is not in the snapshot): each
/// one reads and writes its field.
/// </summary>
internal sealed partial class CompteurContainer
{
    internal int NumeroJourDeLaSemaine { get => jourDeLaSemaine; set => jourDeLaSemaine = value; }

    internal int NumeroDernierJourDuMois { get => dernierJourDuMois; set => dernierJourDuMois = value; }

    internal int NumeroSemaine { get => numeroSemaine; set => numeroSemaine = value; }

    internal int NumeroTrimestre { get => numeroTrimestre; set => numeroTrimestre = value; }

    internal int NumeroMois { get => numeroMois; set => numeroMois = value; }
}
