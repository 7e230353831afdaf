using MyException.FW.Interface;

namespace MyException.FW.Classe
{
    /// <summary>Retour portant une ressource (connexion, flux, classeur...) que le retour libère à sa fin</summary>
    public partial class RetourAvecErreurDisposable<T> : RetourAvecErreurBase<T>, IDisposable
    {
        public RetourAvecErreurDisposable(T retour) : base(retour) { }

        public RetourAvecErreurDisposable(T retour, bool isOperationReussie, string messageErreur = null, string detailErreur = null)
            : base(retour, isOperationReussie, false, messageErreur, detailErreur) { }

        /// <summary>Erreur venant d'une exception (qui peut être nulle quand seul le message compte)</summary>
        public RetourAvecErreurDisposable(Exception ex, bool isAvecPileAppel = false, string message = null) : base(ex, isAvecPileAppel, message) { }

        public RetourAvecErreurDisposable(IRetourAvecErreur retourAvecErreur) : base(retourAvecErreur) { }

        /// <summary>Libère la valeur portée</summary>
        public void Dispose()
        {
            (Retour as IDisposable)?.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
