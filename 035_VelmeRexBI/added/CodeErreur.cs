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
    }
}
