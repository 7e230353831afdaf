using System.Text.RegularExpressions;

namespace MyKernel.BI.BI.Classe
{
    public sealed partial class MasqueAffichage
    {
        /// <summary>
        /// Le masque natif colore ou conditionne ses valeurs (une section [Red], [Color3], [&lt;0]...) : la valeur montrée
        /// porte une alerte.
        /// </summary>
        public bool IsAvecAlerte => MasqueNatif != null && Regex.IsMatch(MasqueNatif, @"\[(?:[<>=]|Black|Blue|Cyan|Green|Magenta|Red|White|Yellow|Color\d)", RegexOptions.IgnoreCase);
    }
}
