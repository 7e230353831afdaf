/*
 * Holds seven settings for an opened object, all set only by the constructor; the parameterless
 * form passes an empty string for each of the five strings, false for pUseBatch and true for
 * pCacheContent.
 */
namespace SqlFunctions
{
	/// <summary>
	/// Класс содержит постоянные для открываемого объекта
	/// </summary>
	internal class ConnectionSettings2
	{
		private string mUrl;
		private string mOrigService;
		private string mOrigSrcName;
		private string mUserPass;
		private bool mUseBatch;
		private string mUtilService;
		private bool mOldProtocol;

        public ConnectionSettings2() : this("", "", "", "", "", false, true) {
		}

        /// <summary>
        /// Each argument goes straight into its field, and pCacheContent is stored in mOldProtocol.
        /// </summary>
        public ConnectionSettings2(string pOrigSrcName, string pUtilService, string pOrigService, string pUrl, string pUserPass, bool pUseBatch, bool pCacheContent) {
			mOrigSrcName = pOrigSrcName;
			mUtilService = pUtilService;
			mOrigService = pOrigService;
			mUrl = pUrl;
			mUserPass = pUserPass;
			mUseBatch = pUseBatch;
			mOldProtocol = pCacheContent;
		}
	}
}
