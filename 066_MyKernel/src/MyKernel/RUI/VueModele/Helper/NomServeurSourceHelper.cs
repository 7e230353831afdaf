using MyKernel.BI.BI.Classe;

namespace MyKernel.RUI.VueModele.Helper;

/// <summary>
/// The server under which a project source is listed in a project choice.
/// </summary>
public static class NomServeurSourceHelper
{
    public static string GetNomServeur(SourceBase source) => source is SourceProjetClient client ? client.Serveur.Nom : string.Empty;
}
