using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Execution.Formule
{
    /// <summary>
    /// The field reference's kind that the dashboard's export reads when it inlines calculated fields.
    /// </summary>
    public sealed partial class FormuleChamp
    {
        /// <summary>
        /// The referenced field is a child of the data: it reads a source field, or has no formula other than itself to
        /// inline.
        /// </summary>
        public bool IsEnfant => Champ?.ChampSource != null
                                || Champ?.TexteFormule == null
                                || Champ.TexteFormule.IsFormuleVide()
                                || Champ.TexteFormule.TexteOrigine.Contains("[" + Champ.Identifiant, System.StringComparison.OrdinalIgnoreCase);

    }
}

namespace MyKernel.BI.BI.Classe
{
    public sealed partial class FiltreGroupe
    {
        /// <summary>
        /// The group holds a filter on a zone, as a dashboard's condition adds to its reports.
        /// </summary>
        public bool AvecCondition => Liste.OfType<Filtre>().Any(f => f.FiltreType == EnumFiltre.Zone);
    }
}

namespace MyKernel.BI.Execution.Helper
{
    public static partial class ExecutionHelper
    {
        /// <summary>
        /// The size that a report takes in the dashboards' cache: 17 per field, as a dashboard counts a text block.
        /// </summary>
        public static long GetTaille(IChampOwner report) => 17L * report.EnumererChampDest<Champ>().Count();
    }
}
