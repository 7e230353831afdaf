using MelmeTro;

namespace OAuthClient
{
    /// <summary>
    /// Looks up message translations for one alternate culture. The table starts empty here, so the
    /// input message comes back unless entries are added.
    /// </summary>
    internal class MessageLocalizer : ITextMatcher
    {
        public static MessageLocalizer Instance;

        private VariableDictionary<string, string> messages;

        static MessageLocalizer()
        {
            Instance = new MessageLocalizer();
        }

        protected internal MessageLocalizer() : base()
        {
            this.messages = new VariableDictionary<string, string>();
        }

        /// <summary>
        /// This method returns the localized message for the alternate culture.
        /// If no localized message is found, we return the input as is.
        /// </summary>
        /// <param name="culture">The culture to localize for</param>
        /// <param name="message">The message to be returned if it is not found in our table</param>
        /// <returns>Localized message</returns>
        public string MatchText(string culture, string message)
        {

            string result = message;
            // culture must not be null. Only the alternate culture is looked up; every other
            // culture gets the message unchanged.
            if (culture.Equals(Messages.AlternateCulture))
            {
                string tentative = messages.N(message);
                // An empty translation counts as missing, so the original message is used instead.
                if (!StringUtil2.Tk(tentative))
                {
                    result = tentative;
                }
            }
            return result;
        }
        public static MelmeTro.MIRORELException CreateException(string culture, string message, params object[] args)
        {

            // Uses the shared instance to translate the message before the exception is built.
            return Messages.CreateException(Instance, culture, message, args);
        }
    }
}
