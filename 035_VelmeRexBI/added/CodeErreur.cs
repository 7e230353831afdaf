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
    /// <summary>Persistence key of the name of the Center fields (CenterChampDTO and its kinds): the key of their Nom property.</summary>
    internal static class Nom
    {
        public const string PROPRIETE_NOM = "name";
    }
}
