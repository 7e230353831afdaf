/*
 * Turns an operation result into a rule by copying its success flag and error message.
 */
using MyException.FW.Interface;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed class RegleRetourAvecErreur : RegleBase
    {
        private IRetourAvecErreur _Retour;

        public RegleRetourAvecErreur()
        {
        }

        /// <summary>
        /// Stores the result first because InternalVerifier reads _Retour; call this overload
        /// before any plain verification.
        /// </summary>
        public void Verifier(IRetourAvecErreur retour)
        {
            _Retour = retour;

            Verifier();
        }

        protected override void InternalVerifier()
        {
            IsRespected = _Retour.IsOperationReussie;
            Description = _Retour.MessageErreur;
        }
    }
}
