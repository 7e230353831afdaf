using System.Linq;
using MyKernel.BI.BI.Classe;

namespace MyData.RUI.VueModele;

/// <summary>
/// The models that a query can be written for.
/// </summary>
internal static class SqlHelper
{
    /// <summary>A loaded model that reads at least one table.</summary>
    internal static bool EstValide(Modele modele) => modele.IsCharged && modele.Tables.Any();
}
