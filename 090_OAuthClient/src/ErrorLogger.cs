/*
 * Turns exceptions and messages into log items and posts them to an EventQueue under FeedUrls.m.
 * LogError writes one "error" entry with the caller's message and the exception's code and text,
 * then one "debug" entry with the stack traces. WriteLog builds each entry and does nothing when
 * the message is empty, the sink is null or StringUtil2.Tk(FeedUrls.m) is true.
 */
namespace OAuthClient {
    using System;
    using MelmeTro;

    internal sealed partial class ErrorLogger {
        private EventQueue sink;

        internal ErrorLogger(EventQueue sink) {
            this.sink = sink;
        }

        public void LogException(string message, Exception error) {
            LogError("", message, error);
        }

        public void LogError(string script, string message, Exception error) {
            string text = "";
            if (message != null) {
                text = text + message + " \n";
            }
            // An ExceptionCopy is checked before anything is written, so it produces no entry at
            // all, not even the caller's message.
            if (error is ExceptionCopy) {
                return;
            }
            if (error is ScriptException) {
                ScriptException scriptError = (ScriptException)error;
                text = text + scriptError.GetCode() + ": " + scriptError.GetMessage() + " \n" + scriptError.GetDetails();
            }
            else if (error is MIRORELException) {
                MIRORELException mirorelError = (MIRORELException)error;
                text = text + mirorelError.GetCode() + ": " + mirorelError.GetMessage();
            }
            else {
                text += ErrorCodeException.MessageOf(error);
            }
            WriteLog(script, "error", text);
            string trace = ResourceHelper.GetStackTrace(error);
            // Each InnerException adds its message and trace, so a chain of three exceptions gives
            // the outer trace followed by two InnerException sections.
            Exception inner = error;
            while (inner.InnerException != null) {
                inner = inner.InnerException;
                trace += Environment.NewLine;
                trace = trace + "InnerException: " + inner.Message + Environment.NewLine;
                trace += ResourceHelper.GetStackTrace(inner);
            }
            WriteLog(script, "debug", "StackTrace: " + trace);
        }

        public void WriteLog(string script, string type, string message) {
            if (message != null && message.Length > 0) {
                // If GetRelativePath returns "dir\a.mirorel" the result is "~/dir/a.mirorel", and
                // "/a.mirorel" becomes "~/a.mirorel"; a path already starting with "~" is left as
                // it is.
                script = ResourceHelper.GetRelativePath(script);
                script = script.Replace("\\", "/");
                if (script.StartsWith("/")) {
                    script = "~" + script;
                }
                if (!script.StartsWith("~")) {
                    script = "~/" + script;
                }
                if (sink != null && !StringUtil2.Tk(FeedUrls.m)) {
                    Item entry = new Item();
                    entry.AssignAttribute("script", script);
                    entry.AssignAttribute("type", type);
                    entry.AssignAttribute("message", message);
                    entry.AssignAttribute("timestamp", Timestamp());
                    entry.AssignAttribute("skipjul", "true");
                    if (sink != null) {
                        sink.t(FeedUrls.m, entry, null);
                    }
                }
            }
        }

        public static string Timestamp() {
            return new DateParser().nQp("yyyy-MM-dd'T'HH:mm:ss.fff");
        }

        public static string defaultCategory = ProviderSettings.DefaultProviderName;
    }
}
