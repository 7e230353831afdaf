using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// What a dashboard reads of a field: the zone that the field's report feeds and how the field labels its values.
    /// </summary>
    public partial class ChampReport
    {
        /// <summary>
        /// The zone that the field's values fill: a list or a drop-down list for the fields of a list or drop-down report
        /// (a dashboard's condition), a plain zone otherwise.
        /// </summary>
        public EnumZone TypeZone => (Owner as ReportBase)?.TypeReport switch
        {
            EnumTypeReport.Liste => EnumZone.Liste,
            EnumTypeReport.ListeDeroulante => EnumZone.ListeDeroulante,
            _ => EnumZone.Zone
        };

        /// <summary>
        /// The field's values are their own labels: it has no label formula.
        /// </summary>
        public bool ExibitionLibelleEqualsValeur => LibelleFormule?.FormuleTelbeZa == null;

        /// <summary>
        /// The alert that the field puts on its cells: the kind of its first active alert, NonDefini without one.
        /// </summary>
        public MyTableur.FW.FW.MyEnum.EnumAlerteAvanced ActionAlerte => Alertes?.Find(a => a.IsActif)?.TypeAlerteAvancee ?? MyTableur.FW.FW.MyEnum.EnumAlerteAvanced.NonDefini;
    }
}
