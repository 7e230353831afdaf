/*
 * Examines a query response for a fatal error and gathers its error text. The constructor picks a
 * charset and a JSON or XML navigator from the content type, and then loads code paths, message
 * paths and rules from the given ConnectionSettings3. ParseBytes decodes a chunk, gives it to the
 * chosen navigator and runs ParseJson or ParseXml. These look for the first matching rule, collect
 * codes and messages into mMessage, and record the last code in mErrCode. mMessage, mErrCode and
 * seenValues stay on the instance, so text from several chunks adds up, and GetText returns all of
 * it.
 */
using System;

namespace SqlFunctions
{
	internal class ResponseParser
	{
		protected internal SqlFunctions.TypedList<string> prefixes;
		protected internal SqlFunctions.TypedList<string> contentFields;
		protected internal SqlFunctions.TypedList<SqlFunctions.ExecutionError> rules;
		private SqlFunctions.XmlNavigator mXMLReader;
		private SqlFunctions.JsonNavigator mJSONReader;
		private string mErrCode;
		private bool mClearErrSet;
		/// <summary>
		/// This default is replaced only by a charset found in the content type for which
		/// StringUtil2.ge does not hold.
		/// </summary>
		private string charset = "utf-8";
		private SqlFunctions.TextBuilder mMessage = new SqlFunctions.TextBuilder();
		/// <summary>
		/// Texts already taken from the message paths; a repeated text is added to mMessage only
		/// once, even across several ParseBytes calls.
		/// </summary>
		internal SqlFunctions.TypedList<string> seenValues = new SqlFunctions.TypedList<string>();

        /// <summary>
        /// When StringUtil2.ge holds for pContentType, no navigator is created, so every ParseBytes
        /// call returns null; the rule lists are still loaded.
        /// </summary>
        public ResponseParser(string pContentType, SqlFunctions.ConnectionSettings3 pErrRuleMatcher) {
			if (!SqlFunctions.StringUtil2.ge(pContentType)) {
				string[] lParams = SqlFunctions.StringUtil2.ox(pContentType, true, ";");
				string lCharSet = null;
				for (int i = 0; i < lParams.Length; i++) {
					// A value is taken only from a parameter starting with "charset" whose ox
					// result has exactly two parts; with several such parameters the last one
					// wins.
					if (lParams[i].StartsWith("charset")) {
						string[] lTmp = SqlFunctions.StringUtil2.ox(lParams[i], true, "=");
						if (lTmp.Length == 2) {
							lCharSet = lTmp[1];
						}
					}
				}
				if (!SqlFunctions.StringUtil2.ge(lCharSet)) {
					charset = lCharSet;
				}
				// "json" is tested first, so a type containing both words gets the JSON navigator;
				// a type containing neither, such as CSV, leaves both navigators null.
				if (pContentType.IndexOf("json") > -1) {
					mJSONReader = new SqlFunctions.JsonNavigator();
					mJSONReader.e(true);
					mJSONReader.m("CacheContent=False");
					mJSONReader.m("Charset=" + this.charset);
				} else if (pContentType.IndexOf("xml") > -1) {
					mXMLReader = new SqlFunctions.XmlNavigator();
					mXMLReader.O(true);
					mXMLReader.tk("CacheContent=False");
					mXMLReader.tk("Charset=" + this.charset);
				}
			}
			parseErrRuleMatcher(pErrRuleMatcher);
		}

		public string GetText() {
			return mMessage.ToString();
		}

		/// <summary>
		/// Обработка результата запроса
		/// </summary>
		/// <param name="pContent"></param>
		/// <param name="pOff"></param>
		/// <param name="pLen"></param>
		/// <returns></returns>
		public SqlFunctions.ExecutionError ParseBytes(byte[] pContent, int pOff, int pLen) {
			// Any exception while decoding or parsing is swallowed, and the chunk then yields the
			// same null as a chunk with no matching rule.
			try {
				string lContent = SqlFunctions.StringUtil2.hT(pContent, pOff, pLen, this.charset);
				if (mJSONReader != null) {
					mJSONReader.G(lContent);
				} else if (mXMLReader != null) {
					mXMLReader.tG(lContent);
				} else {
					// CSV
					return null;
				}
				return ParseContent();
			} catch (System.Exception) {
			}
			return null;
		}

		/// <summary>
		/// проверить входит ли код страницы в список для проверки http status code
		/// </summary>
		/// <param name="pStatusCode"></param>
		public SqlFunctions.ExecutionError GetStatusError(int pStatusCode) {
			// Only 429, 502, 503, 504 and 524 map to an error whose code is the status as text;
			// any other status, including success codes, gives null.
			SqlFunctions.ExecutionError lLastStatusCodeErr = null;
			if (pStatusCode == 429) {
				lLastStatusCodeErr = new SqlFunctions.ExecutionError("429", "Too many requests");
			} else if (pStatusCode == 502) {
				lLastStatusCodeErr = new SqlFunctions.ExecutionError("502", "Bad Gateway");
			} else if (pStatusCode == 503) {
				lLastStatusCodeErr = new SqlFunctions.ExecutionError("503", "Service Unavailable");
			} else if (pStatusCode == 504) {
				lLastStatusCodeErr = new SqlFunctions.ExecutionError("504", "Gateway Timeout");
			} else if (pStatusCode == 524) {
				lLastStatusCodeErr = new SqlFunctions.ExecutionError("524", "A Timeout Occurred");
			}
			return lLastStatusCodeErr;
		}

		/// <summary>
		/// Разбор JSON или XML-потока
		/// </summary>
		private SqlFunctions.ExecutionError ParseContent() {
			if (mJSONReader != null) {
				return ParseJson();
			}
			if (mXMLReader != null) {
				return ParseXml();
			}
			return null;
		}

		/// <summary>
		/// Определяет есть ли фатальная ошибка при запросе (JSON)
		/// </summary>
		/// <returns></returns>
		private SqlFunctions.ExecutionError ParseJson() {
			SqlFunctions.ExecutionError lLastStatusCodeErr = null;
			// Rules are tried in list order and the first match ends the loop. A rule whose H()
			// path the navigator's H does not accept is skipped.
			for (int i = 0; i < rules.GetCount(); i++) {
				SqlFunctions.ExecutionError lStatusCodeErr = rules.ItemAt(i);
				if (mJSONReader.H(lStatusCodeErr.H())) {
					((SqlFunctions.IJsonNavigator)mJSONReader).G(lStatusCodeErr.H());
					string lVal = SqlFunctions.StringUtil2.cX(mJSONReader.O(), true);

					// When the rule's X() matches "CONTAINS" through ch, the value only has to
					// contain n(); otherwise it must equal n() exactly, with case counting.
					if (SqlFunctions.StringUtil2.ch(lStatusCodeErr.X(), "CONTAINS")) {
						if (!lVal.Contains(lStatusCodeErr.n())) {
							continue;
						}
						lLastStatusCodeErr = lStatusCodeErr;
						break;
					} else {
						if (lVal.Equals(lStatusCodeErr.n())) {
							lLastStatusCodeErr = lStatusCodeErr;
							break;
						}
					}
				}
			}
			// Сообщения об ошибках
			for (int i = 0; i < this.prefixes.GetCount(); i++) {
				string lErrPath = this.prefixes.ItemAt(i);
				if (mJSONReader.H(lErrPath)) {
					((SqlFunctions.IJsonNavigator)mJSONReader).G(lErrPath);
					// A node for which s() returns 5 gives a null text, so nothing is recorded for
					// it.
					string lMessage = mJSONReader.s() == 5 ? null : SqlFunctions.StringUtil2.cX(mJSONReader.O(), true);
					if (!SqlFunctions.StringUtil2.ge(lMessage)) {
						if (mMessage.P() > 0) {
							mMessage.Ko(0, "[" + lMessage + "] ");
						} else {
							mMessage.oS("[" + lMessage + "] ");
						}
						// The last code found wins and later becomes the error code at the end of
						// ParseJson.
						mErrCode = lMessage;
					}
				}
			}
			for (int i = 0; i < this.contentFields.GetCount(); i++) {
				string lAddPath = this.contentFields.ItemAt(i);
				if (mJSONReader.H(lAddPath)) {
					((SqlFunctions.IJsonNavigator)mJSONReader).G(lAddPath);
					string lMessage = SqlFunctions.StringUtil2.cX(mJSONReader.O(), true);
					// When StringUtil2.ge holds for the value at a message path, the text is built
					// from the node's children instead: StypeMessage when mClearErrSet is set,
					// UnStypeMessage otherwise.
					if (SqlFunctions.StringUtil2.ge(lMessage)) {
						lMessage = mClearErrSet ? StypeMessage(mJSONReader) : UnStypeMessage(mJSONReader);
					}
					if (!SqlFunctions.StringUtil2.ge(lMessage) && !this.seenValues.Contains(lMessage)) {
						// A period and a space are added unless the text already ends with '.', in
						// which case only a space is added: "Bad key" gives "Bad key. ", and
						// "Done." gives "Done. ".
						mMessage.oS(lMessage + (lMessage.EndsWith(".") ? " " : ". "));
						seenValues.Add(lMessage);
					}
				}
			}
			// An error comes back only when a rule matched. Its code is mErrCode, or the rule's
			// G() when ge holds for mErrCode, and its message is all of mMessage so far.
			if (lLastStatusCodeErr != null) {
				string lCode = mErrCode;
				if (SqlFunctions.StringUtil2.ge(lCode)) {
					lCode = lLastStatusCodeErr.G();
				}
				SqlFunctions.ExecutionError lError = new SqlFunctions.ExecutionError(lCode, mMessage.ToString());
				lError.f(lLastStatusCodeErr);
				return lError;
			}
			return null;
		}

		/// <summary>
		/// Снятие стилевого оформления у детального сообщения
		/// </summary>
		/// <param name="pReader"></param>
		/// <returns></returns>
		private static string UnStypeMessage(SqlFunctions.JsonNavigator pReader) {
			// Walks children 1 to X() by adding "/[n]" to the saved parent path and recursing when
			// a child's O() passes ge. It stops at the first child whose text ge rejects and
			// passes the parent path back through G before returning.
			string lMessage = null;
			string lParentContext = pReader.H();
			for (int i = 0; i < pReader.X(); i++) {
				((SqlFunctions.IJsonNavigator)pReader).G(lParentContext + "/[" + (i + 1) + "]");
				if (!SqlFunctions.StringUtil2.ge(pReader.O())) {
					lMessage = pReader.O();
				} else {
					lMessage = UnStypeMessage(pReader);
				}
				if (!SqlFunctions.StringUtil2.ge(lMessage)) {
					break;
				}
			}
			((SqlFunctions.IJsonNavigator)pReader).G(lParentContext);
			return lMessage;
		}

		/// <summary>
		/// Стилевое оформление у детального сообщения
		/// </summary>
		/// <param name="pReader"></param>
		/// <returns></returns>
		private static string StypeMessage(SqlFunctions.JsonNavigator pReader) {
			// Unlike UnStypeMessage, this keeps every child's text, each followed by a space; the
			// child count is read once before the loop, and the parent path is passed back through
			// G at the end.
			SqlFunctions.TextBuilder lMessage = new SqlFunctions.TextBuilder();
			string lParentContext = pReader.H();
			int lSize = pReader.X();
			for (int i = 0; i < lSize; i++) {
				((SqlFunctions.IJsonNavigator)pReader).G(lParentContext + "/[" + (i + 1) + "]");
				if (!SqlFunctions.StringUtil2.ge(pReader.O())) {
					lMessage.oS(pReader.O()).oS(" ");
				} else {
					lMessage.oS(StypeMessage(pReader));
				}
			}
			((SqlFunctions.IJsonNavigator)pReader).G(lParentContext);
			return lMessage.ToString();
		}

		/// <summary>
		/// Определяет есть ли фатальная ошибка при запросе (XML)
		/// </summary>
		/// <returns></returns>
		private SqlFunctions.ExecutionError ParseXml() {
			// Matches rules in the same way as ParseJson, but returns the matched rule itself
			// instead of a new error built from mErrCode; the gathered text is still available
			// through GetText.
			SqlFunctions.ExecutionError lLastStatusCodeErr = null;
			for (int i = 0; i < rules.GetCount(); i++) {
				SqlFunctions.ExecutionError lStatusCodeErr = rules.ItemAt(i);
				if (mXMLReader.ts(lStatusCodeErr.H())) {
					mXMLReader.tv(lStatusCodeErr.H());
					string lVal = SqlFunctions.StringUtil2.cX(mXMLReader.c(), true);

					if (SqlFunctions.StringUtil2.ch(lStatusCodeErr.X(), "CONTAINS")) {
						if (!lVal.Contains(lStatusCodeErr.n())) {
							continue;
						}
						lLastStatusCodeErr = lStatusCodeErr;
						break;
					} else {
						if (lVal.Equals(lStatusCodeErr.n())) {
							lLastStatusCodeErr = lStatusCodeErr;
							break;
						}
					}
				}
			}
			// Сообщения об ошибках
			for (int i = 0; i < this.prefixes.GetCount(); i++) {
				string lErrPath = this.prefixes.ItemAt(i);
				string lPath = lErrPath;
				string lAttr = null;
				// An entry is read as an attribute, through tQ, only when it contains a '@' that
				// is not its last character; with a trailing '@' the whole entry stays the path.
				if (lErrPath.IndexOf('@') > -1 && (lErrPath.IndexOf('@') < (lErrPath.Length - 1))) {
					lPath = SqlFunctions.StringHelper.e(lErrPath, 0, lErrPath.IndexOf('@'));
					lAttr = SqlFunctions.StringHelper.Y(lErrPath, lErrPath.IndexOf('@') + 1);
				}
				if (mXMLReader.ts(lPath)) {
					mXMLReader.tv(lPath);
					string lMessage = "";
					if (lAttr != null) {
						lMessage = SqlFunctions.StringUtil2.oQ(mXMLReader.tQ(lAttr));
					} else {
						lMessage = SqlFunctions.StringUtil2.oQ(mXMLReader.c());
					}
					if (!SqlFunctions.StringUtil2.ge(lMessage)) {
						if (mMessage.P() > 0) {
							mMessage.Ko(0, "[" + lMessage + "] ");
						} else {
							mMessage.oS("[" + lMessage + "] ");
						}
						mErrCode = lMessage;
					}
				}
			}
			for (int i = 0; i < this.contentFields.GetCount(); i++) {
				string lAddPath = this.contentFields.ItemAt(i);
				// The whole entry must pass ts before any '@' handling, and the element part is
				// tested again afterwards.
				if (mXMLReader.ts(lAddPath)) {
					string lPath = lAddPath;
					string lAttr = null;
					if (lAddPath.IndexOf('@') > -1 && (lAddPath.IndexOf('@') < (lAddPath.Length - 1))) {
						lPath = SqlFunctions.StringHelper.e(lAddPath, 0, lAddPath.IndexOf('@'));
						lAttr = SqlFunctions.StringHelper.Y(lAddPath, lAddPath.IndexOf('@') + 1);
					}
					if (mXMLReader.ts(lPath)) {
						mXMLReader.tv(lPath);
						string lMessage = "";
						if (lAttr != null) {
							lMessage = SqlFunctions.StringUtil2.oQ(mXMLReader.tQ(lAttr));
						} else {
							lMessage = SqlFunctions.StringUtil2.oQ(mXMLReader.c());
						}
						if (!SqlFunctions.StringUtil2.ge(lMessage) && !this.seenValues.Contains(lMessage)) {
							mMessage.oS(lMessage + (lMessage.EndsWith(".") ? " " : ". "));
							seenValues.Add(lMessage);
						}
					}
				}
			}
			return lLastStatusCodeErr;
		}

		/// <param name="pErrRuleMatcher"></param>
		private void parseErrRuleMatcher(SqlFunctions.ConnectionSettings3 pErrRuleMatcher) {
			// The three lists are kept as returned; the parse methods read their counts again on
			// every call.
			prefixes = pErrRuleMatcher.GetErrorCodePaths();
			contentFields = pErrRuleMatcher.GetErrorMessagePaths();
			rules = pErrRuleMatcher.GetErrorRetryRules();
		}

		/// <summary>
		/// Инфо о формальной кодовой ошибке
		/// </summary>
		protected internal static readonly string ServerErrorCode = "500";
	}
}
