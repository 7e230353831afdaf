/*
 * Supplies URL-check error texts through IStringCombiner with one shared instance. CreateResult
 * gives that instance to Localizer.CreateException. Combine returns pPropValue as given, unless
 * pPropName equals Localizer.AlternateCulture and the table holds, under pPropValue, a text for
 * which StringUtil2.ge does not hold.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Вспомогательный класс для сообщений о проверке URL
	/// </summary>
	internal class UrlMessageResolver: SqlFunctions.IStringCombiner
	{
        private UrlMessageResolver() {
			mErrMessages = new TypedHashtable<string, string>();
			mErrMessages.Put(InvalidUrlMessage, "");
		}

		/// <summary>
		/// Сообщение об ошибке для неверного URL'а
		/// </summary>
		public static readonly string InvalidUrlMessage = "The url must begin with http:// or https://";

		private TypedHashtable<string, string> mErrMessages;

		/// <summary>
		/// Declared after InvalidUrlMessage, so that field is already set when this initializer
		/// runs the constructor, which uses it as a table key.
		/// </summary>
		private static readonly UrlMessageResolver mInstance = new UrlMessageResolver();

		public static SqlFunctions.ProviderException CreateResult(string pPropName, string pPropValue, params object[] data) {
			return SqlFunctions.Localizer.CreateException(mInstance, pPropName, pPropValue, data);
		}

		public string Combine(string pPropName, string pPropValue) {
			string errMsg = pPropValue;
			if (pPropName.Equals(SqlFunctions.Localizer.AlternateCulture)) {
				// возвращаем сообщение, соответствующее коду ошибки
				string sMsg = mErrMessages.Get(pPropValue);
				if (!SqlFunctions.StringUtil2.ge(sMsg)) {
					errMsg = sMsg;
				}
			}
			return errMsg;
		}
	}
}
