// Enums of the Center DTOs (namespace VelmeRex.BI.Classe.DTO.Enum), as the DTOs that use them need them. Where the DTO enum
// mirrors an enum of the BI (same member names in use), it takes that enum's members; otherwise only the members used.
namespace VelmeRex.BI.Classe.DTO.Enum
{
    /// <summary>Kind of a report sent to the Center (CenterReportBaseDTO.Type); no member is named by the callers.</summary>
    public enum EnumCenterReportDTO
    {
    }

    public enum EnumMasqueDTO
    {
        MasqueTexte
    }

    public enum EnumEtatHorodatageReport
    {
        DonneesDisponible
    }

    public enum EnumPositionLegendeGraphiqueDTO
    {
        Aucun,
        AGauche
    }

    public enum EnumAlignementHorizontalDTO
    {
        Gauche
    }

    public enum EnumAlignementVerticalDTO
    {
        Haut
    }

    /// <summary>Mirrors VelmeRex.BI.MyEnum.EnumPositionConditions.</summary>
    public enum EnumPositionConditionsDTO
    {
        Gauche,
        Haut
    }

    /// <summary>Mirrors MyBuilder.Engine.MyEnum.EnumMiseEnFormeKPI.</summary>
    public enum EnumMiseEnFormeKPIDTO
    {
        IndicateurPrincipal,
        Tendance,
        CouleurFond
    }

    /// <summary>Mirrors MyBuilder.Engine.MyEnum.EnumEchelleAxeGraphique.</summary>
    public enum EnumEchelleAxeGraphiqueDTO
    {
        Auto,
        AfficherZero,
        Personnalised
    }

    /// <summary>Mirrors VelmeRex.BI.MyEnum.EnumAffichageLabelsAxeGraphique.</summary>
    public enum EnumAffichageLabelsAxeGraphiqueDTO
    {
        Auto,
        Personnalised,
        NonAffiched,
        ValeursOrdonnees,
        Valeurs,
        ValeurAbsolue
    }

    /// <summary>Mirrors VelmeRex.BI.MyEnum.EnumOrientationLabelsAxeGraphique.</summary>
    public enum EnumOrientationLabelsAxeGraphiqueDTO
    {
        Horizontale,
        Quinconce,
        Verticale
    }

    /// <summary>Mirrors VelmeRex.BI.MyEnum.EnumTexteLongLabelsAxeGraphique.</summary>
    public enum EnumTexteLongLabelsAxeGraphiqueDTO
    {
        Tronquer,
        MasquerPartiel
    }
}

namespace VelmeRex.BI.Classe.DTO.Enum
{
    /// <summary>The order of a sort that the Center API asks for (ConverterCenterAPI maps it to EnumSorterProto one to one).</summary>
    public enum EnumSorter
    {
        Asc,
        Desc
    }

    /// <summary>The formats of a report export (ConverterCenterAPI maps them to EnumTypeExportProto one to one).</summary>
    public enum EnumTypeExport
    {
        Excel,
        Mrex,
        Png,
        Pdf
    }
}

namespace VelmeRex.BI.Classe.DTO.Enum
{
    /// <summary>The kind of an item of the Center's dashboard index (024's index DTOs).</summary>
    public enum EnumTypeItemDTO
    {
        Dossier,
        DASHBOARD,
        Distribution
    }

    /// <summary>The kind of file of a distribution in the Center's index; no member is named by the callers.</summary>
    public enum EnumFileType
    {
    }
}
