using MyException.FW.Interface;

namespace VelmeRex.BI.Classe
{
    /// <summary>A result that carries an error code (RetourAvecCodeErreurBase and its callers).</summary>
    public interface IRetourAvecCodeErreur : IRetourAvecErreur
    {
        string CodeErreur { get; }
    }

    /// <summary>A result with a value and an error code.</summary>
    public interface IRetourAvecCodeErreur<out T> : IRetourAvecCodeErreur
    {
        T Retour { get; }
    }

    /// <summary>Error codes of the Center results; each code is its own name.</summary>
    public static class CodeErreur
    {
        public const string OperationEnErreurCode = nameof(OperationEnErreurCode);
    }
}

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>
    /// Persistence keys of the Center DTOs: each property key is the DataMember name (and ProprieteAutomatized Cle) of the
    /// property it goes with, each class key the Cle of the class's ClasseAutomatized.
    /// </summary>
    internal static class Nom
    {
        public const string PROPRIETE_NOM = "name";
        public const string PROPRIETE_ID = "id";
        public const string PROPRIETE_MASQUE = "mask";
        public const string CHAMP = "CenterChamp";
        public const string PROPRIETE_POSITIONINDICATEURGRAPHIQUE = "positionChartFieldReport";
        public const string PROPRIETE_ISDRILL = "isDrill";
        public const string CHAMP_GRAPHIQUE = "CenterChampChart";
        public const string PROPRIETE_CALCULID = "calulId";
        public const string CALCULID = "CalculId";
        public const string PROPRIETE_ISCUSTOMFORMAT = "isCustomFormat";
        public const string PROPRIETE_COULEUR = "colorCustomFormat";
        public const string PROPRIETE_ISAPPLYTOTEXT = "isApplyToText";
        public const string FORMAT = "BlockFormat";
        public const string PROPRIETE_ROW = "row";
        public const string PROPRIETE_COLUMN = "column";
        public const string PROPRIETE_ROWSPAN = "rowSpan";
        public const string PROPRIETE_COLUMNSPAN = "columnSpan";
        public const string PROPRIETE_INDEXMOBILE = "indexMobile";
        public const string PROPRIETE_ISEXPORTAUTORISED = "authorizedExport";
        public const string BLOCK = "Block";
        public const string PROPRIETE_TYPE = "type";
        public const string CHAMP_CONDITION = "CenterChampCondition";
    }

    /// <summary>Message of a copy between two types: CONVERSION_ICOPIABLE_IMPOSSIBLE + source type + VERS + target type.</summary>
    internal static class ExceptionMessage
    {
        public const string CONVERSION_ICOPIABLE_IMPOSSIBLE = "Conversion impossible de l'ICopyable de type ";
        public const string VERS = " vers le type ";
    }
}

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>Persistence keys of the Center DTOs' properties; each key is its own name.</summary>
    internal static class PersistanceCenterConstante
    {
        public const string Id = nameof(Id);
        public const string Name = nameof(Name);
        public const string Type = nameof(Type);
        public const string Description = nameof(Description);
        public const string Tabs = nameof(Tabs);
        public const string MaxScale = nameof(MaxScale);
        public const string MinScale = nameof(MinScale);
        public const string Groups = nameof(Groups);
        public const string Dashboards = nameof(Dashboards);
        public const string Distributions = nameof(Distributions);
        public const string InfoExtension = "infoExtension";
        public const string IsFavori = nameof(IsFavori);
    }

    /// <summary>Persistence keys of the DTOs in the desktop (Gray) form; each key is its own name.</summary>
    internal static class PersistanceGrayConstante
    {
        public const string AlignmentHorizontal = nameof(AlignmentHorizontal);
        public const string Couleur = nameof(Couleur);
        public const string IsTitleEnabled = nameof(IsTitleEnabled);
        public const string FormatEnTete = nameof(FormatEnTete);
        public const string EchelleAxeGraphique = nameof(EchelleAxeGraphique);
        public const string ElementObsolete = nameof(ElementObsolete);
        public const string GlossaryItem = nameof(GlossaryItem);
        public const string DossierCenter = nameof(DossierCenter);
    }
}

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>Persistence keys of CouleurCenterDTO; each key is its own name.</summary>
    internal static class CouleurCenterProps
    {
        public const string indexCouleur = nameof(indexCouleur);
        public const string nuance = nameof(nuance);
    }

    /// <summary>Class keys of the Center DTOs; each key is its own name.</summary>
    internal static class CenterClassesAutomatized
    {
        public const string couleur = nameof(couleur);
        /// <summary>The key under which CenterReportBaseDTO.CreerAndChargerCenterReportDepuisCle builds a crosstab.</summary>
        public const string tableauCroise = "CenterReportCroise";
        public const string texte = "CenterReportTexte";
    }

    /// <summary>Message of a copy between two types: IrrecevableCast 'source type' Vers 'target type'.</summary>
    internal static class Libelle
    {
        public const string IrrecevableCast = "Conversion irrecevable du type";
        public const string Vers = "vers le type";
    }
}

namespace VelmeRex.BI.Classe
{
    /// <summary>The error codes of the Center that CodeErreurHelper checks (by reflection) to be set and distinct; no caller names a code.</summary>
    public static class CodeErreurCenter
    {
    }
}
