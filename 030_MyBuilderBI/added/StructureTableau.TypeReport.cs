namespace MyBuilder.BI.BI.Classe
{
    public sealed partial class StructureTableau
    {
        /// <summary>
        /// The layout kinds of a report table in a sheet (written from StructureTableau's own reading of them: its Gray
        /// names TypeReportPromo, TypeReportLayout, ... and its title offsets). The file names them EnumTypeReport, as
        /// another version did; 032's EnumTypeReport (the report kinds: pivot table, listing, ...) is another enum, so this
        /// one stands inside the class, where it is read.
        /// </summary>
        public enum EnumTypeReport
        {
            RStandard,
            RPromo,
            RPL,
            RLp,
            RLogistique,
            RColor,
            RFlux,
            RRang,
            RSalon,
            RTableau
        }
    }
}
