/*
 * Builds the provider's exceptions and message text. Numeric codes map to fixed English messages.
 * Each exception built here searches the given exception and its InnerException chain for the
 * first IRestErrorInfo and copies its x() and B() values into the RESTException. One instance,
 * made in the static constructor, serves as the ITextMatcher for FormatMessage.
 */
namespace OAuthClient
{
    using System;
    using System.Data.Common;


    internal class RestErrorMessages : ITextMatcher
    {

        private static RestErrorMessages instance;
        /// <summary>
        /// Maps English message text to the text used for the alternate culture. Every entry,
        /// including the one for the empty message, maps to TBD.
        /// </summary>
        private VariableDictionary<string, string> kv;

        static RestErrorMessages()
        {
            instance = new RestErrorMessages();
        }

        public RestErrorMessages()
        {

            kv = new VariableDictionary<string, string>();

            kv.S("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
            kv.S("The command could not be executed within the specified timeout.", "TBD");
            kv.S("The connection is already open.", "TBD");
            kv.S("Cannot execute a command on a closed connection.", "TBD");
            kv.S("You must specify a connection object before executing the command.", "TBD");
            kv.S("Cannot read a closed data reader.", "TBD");
            kv.S("Cannot access values on result set without calling Read() at least once.", "TBD");
            kv.S("Cannot read past the last record in the result set.", "TBD");
            kv.S("This method or property cannot be called on Null values.", "TBD");
            kv.S("The specified command cannot be executed when offline.", "TBD");
            kv.S("", "TBD");
            kv.S("A connection must be opened before it can be tested.", "TBD");
            kv.S("Invalid attempt to call NextResult when reader is closed.", "TBD");
            kv.S("The requested collection ({0}) is not defined.", "TBD");
            kv.S("The provider does not support bytes type now.", "TBD");
            kv.S("Invalid parameters.", "TBD");
        }

        /// <summary>
        /// Unlisted codes, and code 500, give an empty string. For example, 201 gives the
        /// closed-connection message.
        /// </summary>
        private static string toString(int code)
        {
            switch (code)
            {
                case 101: return "The command could not be executed within the specified timeout.";
                case 200: return "The connection is already open.";
                case 201: return "Cannot execute a command on a closed connection.";
                case 240: return "You must specify a connection object before executing the command.";
                case 300: return "Cannot read a closed data reader.";
                case 301: return "Cannot access values on result set without calling Read() at least once.";
                case 302: return "Cannot read past the last record in the result set.";
                case 401: return "This method or property cannot be called on Null values.";
                case 450: return "The specified command cannot be executed when offline.";
                case 500: return "";
            }
            return "";
        }

        /// <summary>
        /// The walk stops at the first IRestErrorInfo; if none is found, the extra values stay 0
        /// and empty. The result always carries code 500 and ex's own message, with ex as the inner
        /// exception.
        /// </summary>
        public static Exception WrapException(Exception ex)
        {
            var errorCode = 0;
            var errorState = "";
            Exception tempEx = ex;
            do
            {
                if (tempEx == null)
                {
                    break;
                }
                if (tempEx is IRestErrorInfo)
                {
                    errorCode = ((IRestErrorInfo)tempEx).x();
                    errorState = ((IRestErrorInfo)tempEx).B();
                    break;
                }
                tempEx = tempEx.InnerException;
            } while (tempEx != null);

            return new System.Data.CData.REST.RESTException(500, errorCode, errorState, ex.Message, ex);
        }

        /// <summary>
        /// Replaces the message only when key equals Messages.AlternateCulture and kv yields a
        /// non-null entry for it. Otherwise the message is returned as given.
        /// </summary>
        public string MatchText(string key, string message)
        {
            var resultMessage = message;
            if (key.Equals(Messages.AlternateCulture))
            {
                var val = kv.N(message);
                if (val != null)
                {
                    resultMessage = val;
                }
            }
            return resultMessage;
        }

        public static string FormatMessage(string key, params Object[] objs)
        {
            return Messages.GetMessage(instance, key, objs);
        }

        /// <summary>
        /// Puts the code's text and two dashes in front of the message. Code 201 with message x
        /// gives the closed-connection text followed by --x, and an unlisted code gives --x. The
        /// first extra argument becomes the inner exception only if it is an Exception.
        /// </summary>
        public static DbException CreateDbException(int code, string message, params Object[] objs)
        {
            return BuildRestException(code, toString(code) + "--" + message, objs != null && objs.Length > 0 ? objs[0] as Exception : null);
        }

        /// <summary>
        /// Uses the code's fixed text, which is empty for unlisted codes.
        /// </summary>
        public static System.Data.CData.REST.RESTException CreateRestException(int code)
        {
            return BuildRestException(code, toString(code), null);
        }

        public static System.Data.CData.REST.RESTException CreateRestExceptionWithMessage(int code, string message)
        {
            return BuildRestException(code, message, null);
        }

        /// <summary>
        /// Walks the chain like WrapException but keeps the caller's code and message. A null ex
        /// gives 0 and an empty extra value.
        /// </summary>
        public static System.Data.CData.REST.RESTException BuildRestException(int code, string message, Exception ex)
        {
            var errorCode = 0;
            var errorState = "";
            Exception tempEx = ex;
            do
            {
                if (tempEx == null)
                {
                    break;
                }
                if (tempEx is IRestErrorInfo)
                {
                    errorCode = ((IRestErrorInfo)tempEx).x();
                    errorState = ((IRestErrorInfo)tempEx).B();
                    break;
                }
                tempEx = tempEx.InnerException;
            } while (tempEx != null);

            return new System.Data.CData.REST.RESTException(code, errorCode, errorState, message, ex);
        }
    }
}
