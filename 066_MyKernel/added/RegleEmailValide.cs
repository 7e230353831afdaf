using System;
using GalroVik.FW.Helper;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele.Regle
{
    /// <summary>
    /// Fails when the address is not a valid e-mail address. Applies only while the given condition holds, or always
    /// when there is none.
    /// </summary>
    public sealed class RegleEmailValide : RegleBase
    {
        private readonly Func<string> _FuncEmail;
        private readonly Func<bool>? _FuncIsVerifiedRegle;

        public RegleEmailValide(Func<string> funcEmail, Func<bool>? funcIsVerifiedRegle = null)
        {
            _FuncEmail = funcEmail;
            _FuncIsVerifiedRegle = funcIsVerifiedRegle;
        }

        protected override void InternalVerifier()
        {
            IsRespected = !(_FuncIsVerifiedRegle?.Invoke() ?? true) || RegexHelper.IsEmailValide(_FuncEmail() ?? string.Empty);
            Description = IsRespected ? string.Empty : Traduction.rs_EmailNonValide;
        }
    }
}
