/// <summary>
/// Adds nothing, so retrieval behaviour is entirely that of RecuperationFichierBase.
/// </summary>
internal sealed partial class FichierRetrieval : MyKernel.BI.Moteur.Classe.RecuperationFichierBase {
}
