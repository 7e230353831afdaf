/*
 * Checks that an SMTP server is filled in, but only while the supplied predicate says the check
 * applies.
 */
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;
using System;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed class RegleSMTPValide : RegleBase
    {
        private readonly ServeurSMTP _ServeurSMTP;
        private readonly Func<bool> _FuncIsVerifiedRegle;

        public RegleSMTPValide(ServeurSMTP serveur, Func<bool> funcIsVerifiedRegle)
        {
            _ServeurSMTP = serveur;
            _FuncIsVerifiedRegle = funcIsVerifiedRegle;
        }

        protected override void InternalVerifier()
        {
            IsRespected = true;
            Description = string.Empty;

            // When the check does not apply, the rule is respected with no text.
            if (!_FuncIsVerifiedRegle())
            {
                return;
            }

            // Validity comes from ServeurSMTP.IsRenseigned; the message is set only on failure.
            IsRespected = _ServeurSMTP.IsRenseigned();
            Description = IsRespected ? string.Empty : Traduction.rs_LeServeurSMTPEstPasRenseigneEnvoiMailImpossible;
        }
    }
}
