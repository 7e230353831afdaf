using MyException.FW.Classe;

namespace MyException.FW.Interface.Erreur
{
    /// <summary>A failed result that carries only its message.</summary>
    public sealed class ErreurGenerique : RetourAvecErreur
    {
        public ErreurGenerique(string message) : base(message) { }
    }
}
