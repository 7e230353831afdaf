internal sealed partial class CompteurContainer
{
    private int jourDeLaSemaine;
    private int dernierJourDuMois;
    private int numeroSemaine;
    private int numeroTrimestre;
    private int numeroMois;

    internal CompteurContainer()
    {
        // Starts all five counters at zero through their properties rather than by writing the
        // fields directly.
        NumeroJourDeLaSemaine = 0;
        NumeroMois = 0;
        NumeroSemaine = 0;
        NumeroTrimestre = 0;
        NumeroDernierJourDuMois = 0;
    }
}
