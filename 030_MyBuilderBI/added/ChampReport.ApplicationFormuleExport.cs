namespace MyBuilder.BI.BI.Classe
{
    /// <summary>Where a field's formula applies when a workbook is diffused (read by 070's ScanneurClasseur).</summary>
    public enum EnumApplicationFormuleExport
    {
        Toujours,
        SeulementSurServeur,
        SeulementSurMessenger
    }

    public partial class ChampReport
    {
        public EnumApplicationFormuleExport ApplicationFormuleExport { get; set; }
    }
}
