using System.Runtime.Serialization;

namespace VelmeRex.BI.Classe
{
    /// <summary>
    /// A round of a Center calculation (the reports of one tab of its dashboard, or one report, computed): the values
    /// of its single-value reports (KPI, text), the tables of the others, the reports in error, and whether the
    /// dashboard has no tab after the round's.
    /// </summary>
    public sealed class ResultatRound
    {
        public long CalculId { get; set; }

        public List<DTO.RoundOutputValueDTO> RoundOutputs { get; } = new();

        public List<DTO.RoundTabulationDTO> RoundTabulations { get; } = new();

        public List<string> ReportsNameInError { get; } = new();

        public bool CalculationFinished { get; set; }
    }
}

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>A value of a round: its report (ControlValue), the value as text, its field type and its mask.</summary>
    [DataContract]
    public sealed class RoundOutputValueDTO
    {
        [DataMember(Name = "controlValue")]
        public string ControlValue { get; set; }

        [DataMember(Name = "maskInput")]
        public string MaskInput { get; set; }

        [DataMember(Name = "outputFormat")]
        public string OutputFormat { get; set; }

        [DataMember(Name = "value")]
        public string Value { get; set; }

        [DataMember(Name = "valueType")]
        public string ValueType { get; set; }
    }

    /// <summary>
    /// A table of a round: its report (MasterCategoryId), its title (LabelPourValeur), its column and row counts and one
    /// cell per row holding the row's values. The rounding, frequency and per-mille settings are not the Center's.
    /// </summary>
    [DataContract]
    public sealed class RoundTabulationDTO
    {
        [DataMember(Name = "columnCount")]
        public int ColumnCount { get; set; }

        [DataMember(Name = "enumArrondi")]
        public string EnumArrondi { get; set; }

        [DataMember(Name = "enumFrequency")]
        public string EnumFrequency { get; set; }

        [DataMember(Name = "enumPourMilling")]
        public string EnumPourMilling { get; set; }

        [DataMember(Name = "labelPourValeur")]
        public string LabelPourValeur { get; set; }

        [DataMember(Name = "maskInput")]
        public string MaskInput { get; set; }

        [DataMember(Name = "masterCategoryId")]
        public string MasterCategoryId { get; set; }

        [DataMember(Name = "rowCount")]
        public int RowCount { get; set; }

        [DataMember(Name = "tabCell")]
        public List<TabCellOutputDTO> TabCell { get; set; } = new();
    }

    /// <summary>A row of a round's table: its values as text.</summary>
    [DataContract]
    public sealed class TabCellOutputDTO
    {
        [DataMember(Name = "totalEnfant")]
        public bool TotalEnfant { get; set; }

        [DataMember(Name = "totalPath")]
        public string TotalPath { get; set; }

        [DataMember(Name = "values")]
        public List<string> Values { get; set; } = new();

        [DataMember(Name = "valueType")]
        public string ValueType { get; set; }
    }
}
