namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Persistence keys of the report elements: each key is the one that the element's
    /// own ProprieteAutomatized attribute names for the same property; the older Gray-only keys, which no attribute
    /// names, are their own names.
    /// </summary>
    public static class ConstanteXmlReport
    {
        public static class Podium
        {
            public const string Balise = "Podium";
            public const string ProprieteRIndic = "RIndic";
            public const string ProprieteValueTop = "ValueTop";
            public const string ProprieteValueBtm = "ValueBottom";
            public const string ProprieteIsOther = "IsOther";
            public const string ProprieteOtherLabel = "OtherLabel";
            public const string ProprieteIsByTheTop = "IsByTheTop";
            public const string ProprieteIsByTheBack = "IsByTheBack";
            public const string ProprieteTypePodiumBas = "TypeBottomPodium";
            public const string ProprieteTypePodiumHaut = "TypeTopPodium";
            public const string ProprieteTypeRegroupementAuter = "TypeOtherRegroupment";
            public const string ProprieteFormatParLeHaut = "FormatByTheTop";
            public const string ProprieteFormatParLeBas = "FormatByTheBack";
            public const string ProprieteFormatAutre = "OtherFormat";
            public const string ProprieteIsTop = "IsTop";
            public const string ProprieteSensTri = "SensTri";
            public const string ProprieteParLeTopBas = "ParLeTopBas";
        }

        public static class Champ
        {
            /// <summary>Prefix of a zone reference in a count expression.</summary>
            public const string ZoneReferenceStr = "ZoneReferenceStr";
        }
    }

    /// <summary>
    /// Gray (older format) keys of the podium, as its attributes name them in CleGray.
    /// </summary>
    public static class ConstanteGray
    {
        public const string PodiumIsAutre = "IsAutre";
        public const string PodiumLibelleAutre = "LibAutre";
        public const string TypeRegroupementAutre = "TypeRegroupementAutre";
        public const string FormatParLeHaut = "FormatParLeHaut";
        public const string FormatParLeBas = "FormatParLeBas";
        public const string FormatAutre = "FormatAutre";
    }

    /// <summary>
    /// Tokens of the Gray row references that the podium rewrites, spelled as their names read.
    /// </summary>
    public static class ConstanteXml
    {
        public const string Vrai = "Vrai";
        public const string Row = "Row";
        public const string RowDollar = "Row$";
        public const string DollarR = "$R";
    }

    /// <summary>
    /// Keys of the calculated fields of a model complement (MesChampsCalculed), as its attributes name them.
    /// </summary>
    internal static class Cst
    {
        public const string CLE_MesChampsCalculed = "MyCalculatedFields";
        public const string CLE_ChampsCalculedReport = "ReportCalculatedFields";
        public const string CLE_ChampsCalculed = "CalculatedFields";
    }

    /// <summary>Direction of a podium in the Gray format (its ParLeTopBas key).</summary>
    public enum EnumParLeHautBas
    {
        Haut,
        Bas
    }
}

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Persistence keys of the multi-report: each key is its own name.
    /// </summary>
    internal static class MyBuilderResource
    {
        public const string GroupePersistant_Report = nameof(GroupePersistant_Report);
        public const string GroupePersistant_IdChamp = nameof(GroupePersistant_IdChamp);
        public const string GroupePersistant_Report2 = nameof(GroupePersistant_Report2);
        public const string GroupePersistant_IdChamp2 = nameof(GroupePersistant_IdChamp2);
        public const string Proprietes_MultiReport_Jointure_Value = nameof(Proprietes_MultiReport_Jointure_Value);
        public const string Proprietes_SousReport_Value = nameof(Proprietes_SousReport_Value);
    }
}

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Messages of the report elements: the
    /// invalid-copy message is the one that ServeurLocal and SourceLocale write for the same fault.
    /// </summary>
    internal static class BIResource
    {
        internal static string MemberIsNotOfCorrectType(System.Type typeSource, System.Type typeCible) =>
            $"Impossible de copier un objet de type {typeSource} dans un objet de type {typeCible}";
    }
}
