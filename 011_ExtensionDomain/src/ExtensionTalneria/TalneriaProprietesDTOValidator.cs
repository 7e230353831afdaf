/*
 * Validates a TalneriaProprietesDTO with FluentValidation: Url must be non-blank and then match an
 * http, https or ftp address pattern, and Login must be non-blank. Because Url cascades with Stop,
 * the format check runs only on a non-blank Url, so IsUrlFormat never receives null. Both Url
 * failures share the INVALID_URL code and differ only by message.
 */
using FluentValidation;
using System.Text.RegularExpressions;

namespace Extension.Domain.ExtensionTalneria
{
    public sealed class TalneriaProprietesDTOValidator : AbstractValidator<TalneriaProprietesDTO>
    {
        #region Public methodes

        public TalneriaProprietesDTOValidator()
        {
            RuleFor(p => p.Url).Cascade(CascadeMode.Stop)
                               .Must(x => IsNotNullOrEmpty(x))
                               .WithMessage("Merci de renseigner une url {PropertyName}")
                               .WithErrorCode("INVALID_URL")
                               .Must(x => IsUrlFormat(x))
                               .WithMessage("Le format de l'Url : '{PropertyValue}' n'est pas correct. Renseigner l'url au format : https://xxxxx.zyyyy.eu")
                               .WithErrorCode("INVALID_URL");

            RuleFor(p => p.Login).Cascade(CascadeMode.Stop)
                                 .Must(x => IsNotNullOrEmpty(x))
                                 .WithMessage("Merci de renseigner le {PropertyName}")
                                 .WithErrorCode("INVALID_LOGIN");
        }

        #endregion Public methodes

        #region Private methodes

        /// <summary>
        /// Needs a scheme, "://", then at least two characters, the first not whitespace, slash,
        /// dollar, dot, question mark or hash; the end is unanchored.
        /// </summary>
        private static readonly Regex MatchUrl = new Regex(@"^(https?|ftp)://[^\s/$.?#].[^\s]*", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private bool IsNotNullOrEmpty(string x)
        {
            // Whitespace-only values count as missing.
            return !string.IsNullOrWhiteSpace(x);
        }

        private bool IsUrlFormat(string x)
        {
            return MatchUrl.IsMatch(x.TrimEnd('/'));
        }

        #endregion Private methodes
    }
}
