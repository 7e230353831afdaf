using System.Linq;

namespace MyBuilder.BI.BI.Classe
{
    public partial class ChampReport
    {
        /// <summary>
        /// The field is the innermost level of its axis: the last active field of its function in the report.
        /// </summary>
        public bool IsExtremiteArbre => Owner is ReportExecutableBase report && report.GetListeChamps(Fonction).LastOrDefault(c => c.IsActif) == this;
    }
}
