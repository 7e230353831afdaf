using System;
using System.Linq;
using GalroVik.FW.Helper;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele.Regle
{
    /// <summary>
    /// Fails when the recipient is not a valid address or, where several are allowed, when one of the
    /// addresses separated by ';' or ',' is not. An empty recipient has nothing to check.
    /// </summary>
    public sealed class RegleEmailsMultiplesValides : RegleBase
    {
        private readonly Func<string> _FuncEmails;
        private readonly Func<bool> _FuncIsMultipleAutorise;

        public RegleEmailsMultiplesValides(Func<string> funcEmails, Func<bool> funcIsMultipleAutorise)
        {
            _FuncEmails = funcEmails;
            _FuncIsMultipleAutorise = funcIsMultipleAutorise;
        }

        protected override void InternalVerifier()
        {
            string emails = _FuncEmails() ?? string.Empty;
            string[] adresses = _FuncIsMultipleAutorise()
                ? emails.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                : string.IsNullOrWhiteSpace(emails) ? Array.Empty<string>() : new[] { emails.Trim() };
            IsRespected = adresses.All(RegexHelper.IsEmailValide);
            Description = IsRespected ? string.Empty : Traduction.rs_AdresseEmailDestinatairePasValide;
        }
    }

    /// <summary>
    /// Fails when an error e-mail uses the default one and the default has no recipient.
    /// </summary>
    public sealed class RegleEmailErreurParDefaut : RegleBase
    {
        private readonly EmailInformationVM _Email;

        public RegleEmailErreurParDefaut(EmailInformationVM email)
        {
            _Email = email;
        }

        protected override void InternalVerifier()
        {
            IsRespected = !_Email.IsUtiliserEmailParDefaut || !string.IsNullOrWhiteSpace(_Email.EmailDestinataireUndoRedo);
            Description = IsRespected ? string.Empty : Traduction.rs_EmailErreurDefautPasCorrectementConfigured;
        }
    }
}
