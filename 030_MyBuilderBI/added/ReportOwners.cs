using MyBuilder.Engine.MyEnum;

namespace MyBuilder.BI.BI.Classe
{
    // The report that owns each of these elements, set by their constructors and ChangeOwner.
    public partial class ChampReport
    {
        protected ReportExecutableBase _ReportOwner;

        /// <summary>The field's number, from 1, among its report's fields of the same role (0 outside them).</summary>
        public int CleLibelleNum => (Fonction switch { EnumFonction.Ligne => _ReportOwner?.ChampLignes, EnumFonction.Colonne => _ReportOwner?.ChampColonnes, EnumFonction.Indicateur => _ReportOwner?.ChampIndicateurs, _ => null })?.IndexOf(this) + 1 ?? 0;
    }

    public sealed partial class ProprieteMultiReport
    {
        private ReportExecutableBase m_Report;
    }

    public sealed partial class ProprieteGenerale
    {
        private ReportExecutableBase report;
    }

    public sealed partial class LiaisonDetail
    {
        private ReportExecutableBase _report;
    }
}

namespace MyBuilder.BI.BI.Classe
{
    public sealed partial class Liaison
    {
        private ReportExecutableBase _report;
    }
}
