/// <summary>
/// Adds nothing, so retrieval behaviour is entirely that of RecuperationFichierBase.
/// </summary>
internal sealed class FichierRetrieval : MyKernel.BI.Moteur.Classe.RecuperationFichierBase {
}
