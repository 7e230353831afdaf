using System;

namespace SqlFunctions
{
	//-----------------------------------------------------------------
	// This class provides all the i18n services in this library.
    //-----------------------------------------------------------------
	internal class Localizer
	{
        /// <summary>
        /// "en" is the culture whose messages need no combining; Localize compares currentCulture
        /// against this field, so changing it changes which cultures get combined.
        /// </summary>
        public static String DefaultCulture = "en";
        public static String AlternateCulture = "jp";
        private static String currentCulture = DefaultCulture;

		// This method changes the active culture
		public static void SetCulture(String culture) 
		{
			// The lock is taken on the string object held before the assignment, so two callers
			// only exclude each other while they see the same instance.
			lock (currentCulture)
			{
				currentCulture = culture;
			}
		}
		
		// Return the formatted message given the message text and the additional parameters.
		private static String FormatMessage(String message, Object[] args ) 
		{
            String result = "";
			if ( !StringUtil2.ge(message) ) {
				result = String.Format(message, args);
			}
			return result;
		}

		// Returns a message in the current culture given a message id and additional parameters.
		public static String Localize(IStringCombiner combiner, String messageId, Object[] args ) 
		{
			String message = messageId;
			// In the default culture, or with no combiner, the message id itself is used as the
			// message text.
			if ( combiner != null && !currentCulture.Equals(DefaultCulture) ) {
				message = combiner.Combine(currentCulture, message);
			}
			// args must not be null; with an empty array the text is returned unformatted, so
			// braces in it need no escaping.
			if ( args.Length != 0 ) {
				message = FormatMessage(message, args);
			}
			return message ;
		}

		// Creates a new provider exception with a localized message
		// by source name, message id and additional parameters.
		public static ProviderException CreateException(IStringCombiner combiner, String source, String messageId, Object[] args ) 
		{
			return CreateException(combiner, source, messageId, null, args);
		}
		
		// Creates a new provider exception with a localized message
		// by source name, message id, cause exception and additional parameters.
		public static ProviderException CreateException(IStringCombiner combiner, String source, String messageId, System.Exception cause, Object[] args) 
		{
            // The message is localized before the exception is built, so a bad format string
            // throws here rather than producing the exception.
            String message = Localize(combiner, messageId, args);
            ProviderException exception = new ProviderException(source, message, cause);
			// The cause's details are attached only when a cause is given.
			if ( cause != null ) {
                exception.G(StringUtil2.Qw(cause));
			}
			return exception;
		}
	}
}
