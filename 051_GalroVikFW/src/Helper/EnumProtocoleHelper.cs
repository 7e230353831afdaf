/*
 * Maps the four EnumProtocole members to and from their upper-case names and groups them into HTTP
 * and SMTP pairs. It also picks the plain or secure member from an SSL flag.
 */
using System;
using System.Collections.Generic;
using GalroVik.FW.MyEnum;

namespace GalroVik.FW.Helper
{
    public static class EnumProtocoleHelper
    {
        #region Methods

        /// <summary>
        /// Lazy sequence, plain protocol first and then its secure variant; GetProtocoleSmtp keeps
        /// the same order.
        /// </summary>
        public static IEnumerable<EnumProtocole> GetProtocoleHttp()
        {
            yield return EnumProtocole.HTTP;
            yield return EnumProtocole.HTTPS;
        }

        public static IEnumerable<EnumProtocole> GetProtocoleSmtp()
        {
            yield return EnumProtocole.SMTP;
            yield return EnumProtocole.SMTPS;
        }

        public static string GetLibelle(this EnumProtocole protocole)
        {
            switch (protocole)
            {
                case EnumProtocole.HTTP:
                    return "HTTP";

                case EnumProtocole.HTTPS:
                    return "HTTPS";

                case EnumProtocole.SMTP:
                    return "SMTP";

                case EnumProtocole.SMTPS:
                    return "SMTPS";

                default:
                    // Any value outside the four named members, such as a cast integer, throws.
                    throw new ArgumentException($"{protocole} pas géré dans {nameof(EnumProtocoleHelper)}", nameof(protocole));
            }
        }

        /// <summary>
        /// Only HTTPS and SMTPS count as secure; unknown values return false rather than throwing,
        /// unlike GetLibelle.
        /// </summary>
        public static bool IsSecureProtocole(this EnumProtocole protocole)
        {
            switch (protocole)
            {
                case EnumProtocole.HTTPS:
                    return true;

                case EnumProtocole.SMTPS:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Inverse of GetLibelle for the four names. Matching is exact and case-sensitive, so
        /// "https", a padded string or null throws ArgumentException.
        /// </summary>
        public static EnumProtocole GetEnum(string protocole)
        {
            switch (protocole)
            {
                case "HTTP":
                    return EnumProtocole.HTTP;

                case "HTTPS":
                    return EnumProtocole.HTTPS;

                case "SMTP":
                    return EnumProtocole.SMTP;

                case "SMTPS":
                    return EnumProtocole.SMTPS;

                default:
                    throw new ArgumentException("La chaine de caractère : " + protocole + " n'est pas gérée", nameof(protocole));
            }
        }

        /// <summary>
        /// ToEnumHttp and ToEnumSmtp mirror IsSecureProtocole: true selects the secure member.
        /// </summary>
        public static EnumProtocole ToEnumHttp(bool isSSL)
        {
            return isSSL ? EnumProtocole.HTTPS : EnumProtocole.HTTP;
        }

        public static EnumProtocole ToEnumSmtp(bool isSSL)
        {
            return isSSL ? EnumProtocole.SMTPS : EnumProtocole.SMTP;
        }
        #endregion Methods
    }
}
