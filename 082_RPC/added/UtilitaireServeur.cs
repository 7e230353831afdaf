using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;

/// <summary>
/// The server's step on a project that it is about to serve (CreerProjetDistant).
/// </summary>
internal static class UtilitaireServeur
{
    /// <summary>
    /// Reads the source's project back from the files just written (CreerProjet keeps the source's project and loads
    /// it), so that a project that can't be read is not registered.
    /// </summary>
    internal static RetourAvecListErreur InitialiserUnProjet(SourceProjetServeur source) =>
        new RetourAvecListErreur(source.PersistanceProjet.CreerProjet());
}
