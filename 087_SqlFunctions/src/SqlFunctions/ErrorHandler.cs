/*
 * Turns a failed request into a thrown ExecutionError. ResolveMessage chooses the text to report.
 * ThrowForFailure tests that text, the status code and the exception against fixed
 * connection-failure cases, and then against a list from the caller. Each throw carries the code
 * as a string, and the method returns normally when nothing matches.
 */
using System;

namespace SqlFunctions
{
	internal class ErrorHandler
	{
		/// <summary>
		/// Returns pMessage as given when pEx is null or StringUtil2.ge does not hold for it.
		/// Otherwise an HttpStatusException whose i() is 301 takes pResponseMessage unless
		/// StringUtil2.ch matches it with "OK". Every other case takes StringUtil2.QA(pEx).
		/// </summary>
		public static string ResolveMessage(System.Exception pEx, string pMessage, string pResponseMessage) {
			string lMessage = pMessage;
			if (pEx != null && SqlFunctions.StringUtil2.ge(lMessage)) {
				if (pEx is SqlFunctions.HttpStatusException && ((SqlFunctions.HttpStatusException)pEx).i() == 301) {
					if (!SqlFunctions.StringUtil2.ch(pResponseMessage, "OK")) {
						lMessage = pResponseMessage;
					} else {
						lMessage = SqlFunctions.StringUtil2.QA(pEx);
					}
				} else {
					lMessage = SqlFunctions.StringUtil2.QA(pEx);
				}
			}
			return lMessage;
		}

		/// <summary>
		/// Проверяет, является ли ошибка обрывом связи или ошибкой из списка, и выбрасывает исключение
		/// </summary>
		/// <param name="pEx"></param>
		/// <param name="pMessage"></param>
		/// <param name="pCode"></param>
		/// <param name="pResponseMessage"></param>
		/// <param name="pAsErrCode"></param>
		/// <param name="pErrorMessages"></param>
		public static void ThrowForFailure(System.Exception pEx, string pMessage, int pCode, string pResponseMessage, bool pAsErrCode, string[] pErrorMessages) {
			// The ?? turns a null result into an empty string, so the Contains and StartsWith
			// calls below never run on null, for example when pMessage and pEx are both null.
			string lMessage = ResolveMessage(pEx, pMessage, pResponseMessage) ?? string.Empty;
			// The text, 504 and status-exception checks run only when pAsErrCode is true; the
			// pErrorMessages scan at the end runs either way.
			if (pAsErrCode) {
				if (lMessage.Contains("Action impossible while not connected.")) {
                    // The first matching text branch wins. Each branch throws with the resolved
                    // text, or with pResponseMessage when StringUtil2.ge holds for that text, and
                    // string.Concat turns the int code into its decimal form, e.g. 504 becomes
                    // "504".
                    throw new SqlFunctions.ExecutionError(string.Concat(pCode), !SqlFunctions.StringUtil2.ge(lMessage) ? lMessage : pResponseMessage);
				} else if (lMessage.StartsWith("Timeout")) {
					throw new SqlFunctions.ExecutionError(string.Concat(pCode), !SqlFunctions.StringUtil2.ge(lMessage) ? lMessage : pResponseMessage);
				} else if (lMessage.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond")) {
					// нет соединения
					throw new SqlFunctions.ExecutionError(string.Concat(pCode), !SqlFunctions.StringUtil2.ge(lMessage) ? lMessage : pResponseMessage);
				} else if (lMessage.Contains("Connection failed: An existing connection was forcibly closed")
							|| lMessage.StartsWith("Connection failed: Connection reset by peer")) {
					// соединение сброшено
					throw new SqlFunctions.ExecutionError(string.Concat(pCode), !SqlFunctions.StringUtil2.ge(lMessage) ? lMessage : pResponseMessage);
				} else if (lMessage.Contains("Remote host disconnected during SSL negotiation")) {
					throw new SqlFunctions.ExecutionError(string.Concat(pCode), !SqlFunctions.StringUtil2.ge(lMessage) ? lMessage : pResponseMessage);
				} else if (lMessage.StartsWith("Connection Closed") || lMessage.StartsWith("Connection closed")) {
					// разрыв соединения
					throw new SqlFunctions.ExecutionError(string.Concat(pCode), !SqlFunctions.StringUtil2.ge(lMessage) ? lMessage : pResponseMessage);
				} else if (lMessage.Contains("An established connection was aborted by the software in your host machine")) {
					throw new SqlFunctions.ExecutionError(string.Concat(pCode), !SqlFunctions.StringUtil2.ge(lMessage) ? lMessage : pResponseMessage);
				} else if (pCode == 504) {
					SqlFunctions.TextBuilder lErrMsgBuf = new SqlFunctions.TextBuilder();
					lErrMsgBuf.oS("HTTP protocol error. 504 GATEWAY_TIMEOUT. ");
					if (!SqlFunctions.StringUtil2.ge(lMessage)) {
						lErrMsgBuf.oS(lMessage);
					}
					throw new SqlFunctions.ExecutionError(string.Concat(pCode), lErrMsgBuf.ToString());
				} else if (pEx != null && pEx is SqlFunctions.HttpStatusException) {
					SqlFunctions.HttpStatusException lpSe = (SqlFunctions.HttpStatusException)pEx;
					// Only these listed i() values throw here; any other value falls through to
					// the pErrorMessages scan.
					if (lpSe.i() == 276 || lpSe.i() == 163 || lpSe.i() == 164 || lpSe.i() == 165 || lpSe.i() == 10035 || lpSe.i() == 10052
						|| lpSe.i() == 10054 || lpSe.i() == 10060 || lpSe.i() == 32000) {
						// обрыв связи
						string lErrMsg = lMessage;
						// Fallback order: resolved text, then pResponseMessage when ch does not
						// match it with "OK", then StringUtil2.QA(pEx).
						if (SqlFunctions.StringUtil2.ge(lErrMsg) && !SqlFunctions.StringUtil2.ch(pResponseMessage, "OK")) {
							lErrMsg = pResponseMessage;
						}
						if (SqlFunctions.StringUtil2.ge(lErrMsg)) {
							lErrMsg = SqlFunctions.StringUtil2.QA(pEx);
						}
						throw new SqlFunctions.ExecutionError(string.Concat(pCode), lErrMsg);
					}
				}
			}
			// Throws on the first list entry that the message contains, so only one exception is
			// raised however many entries match; a null list or no match returns normally.
			if (pErrorMessages != null) {
				foreach (string it in pErrorMessages) {
					if (lMessage.Contains(it)) {
						throw new SqlFunctions.ExecutionError(string.Concat(pCode), lMessage);
					}
				}
			}
		}
	}
}
