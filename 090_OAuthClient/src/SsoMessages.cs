/*
 * Supplies the message matcher used when SSO errors and messages are built. A single static
 * instance is created once by the static constructor, and FormatMessage and CreateError both hand
 * it to Messages.
 */
using System;

namespace OAuthClient {
    /**
        Translates driver messages. 
    */
    internal class SsoMessages : ITextMatcher {
        public static SsoMessages Instance;
        private VariableDictionary<string, string> translations;

        protected internal SsoMessages() {
            this.translations = new VariableDictionary<string, string>();
        }

        /// <summary>
        /// A translation replaces the message only for the AlternateCulture key, and only when the
        /// lookup gives a value for which StringUtil2.Tk does not hold; every other case returns
        /// the message unchanged.
        /// </summary>
        public string MatchText(string messageKey, string message) {
            string msg = message;
            if (messageKey.Equals(Messages.AlternateCulture)) {
                string translated = translations.N(message);
                if (!StringUtil2.Tk(translated)) {
                    msg = translated;
                }
            }
            return msg;
        }

        public static string FormatMessage(string message, params object[] args) {
            return Messages.GetMessage(Instance, message, args);
        }

        public static MelmeTro.MIRORELException CreateError(string messageKey, string message, params object[] args) {
            return Messages.CreateException(Instance, messageKey, message, args);
        }

        static SsoMessages() {
            Instance = new SsoMessages();
        }
    }
}
