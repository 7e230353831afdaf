/*
 * Holds the message resolver that replaces an English error text with its Japanese form when
 * errors are built for the Japanese culture. CreateException hands Instance to
 * Messages.CreateError along with the code, message and arguments. Lookups use the exact English
 * text as key, placeholders such as {0} included, so a message whose wording differs by even one
 * character stays in English.
 */
using System;


namespace DataAccess
{
	internal class LocalizedErrorMessages : IStringResolver
	{
		/// <summary>
		/// The shared resolver that CreateException passes to Messages.CreateError.
		/// </summary>
		public static LocalizedErrorMessages Instance = new LocalizedErrorMessages();
		/// <summary>
		/// Maps English message text to Japanese text. The table is filled once, in the
		/// constructor.
		/// </summary>
		private KeyValueMap<string, string> translations;
		protected internal LocalizedErrorMessages() : base()
		{
			this.translations = new KeyValueMap<string, string>();
			this.translations.Put("You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", "OAuthアクセストークンを提供する必要があります。アクセストークンの取得方法については、ヘルプドキュメントを参照してください。");
			this.translations.Put("The response from Google Analytics was null or empty.", "Google Analyticsからの応答はnullまたはemptyです。");
			this.translations.Put("Service is null. Ensure the Service input is set in the schema file.", "サービスはnullです。Service入力がスキーマファイルに設定されていることを確認してください。");
			this.translations.Put("The date value [{0}] could not be parsed.", "日付値[{0}]の解析でエラーがありました。");
			this.translations.Put("You must specify a profile Id to retrieve data from a Google Analytics profile.", "Google Analyticsプロファイルからデータを取得するには、プロファイルIDを指定する必要があります。");
			this.translations.Put("No start date specified.", "開始日は指定されていません。");
			this.translations.Put("No end date specified.", "終了日は指定されていません。");
			this.translations.Put("No metrics specified.", "メトリックは指定されていません。");
			this.translations.Put("An output folder was not specified. If the OutputFolder input is not set, the Location connection property will be used.", "出力フォルダを指定する必要があります。OutputFolder入力が設定されていない場合、Location接続プロパティが使用されます。");
			this.translations.Put("The table name is null or empty.", "テーブル名はnullまたはemptyです。");
			this.translations.Put("An error occurred when writing to the file: {0}", "このファイルの書き込み中にエラーが発生しました：{0}");
			this.translations.Put("No profiles found for specified profile \'{0}\'", "指定したプロファイル\'{0}\'に一致するプロファイルが見つかりませんでした。");
			this.translations.Put("No operation specified", "操作は指定されていません。");
			this.translations.Put("The PageSize specified in the connection is not set to a valid integer.", "接続に指定されたPageSizeは有効な値ではありません。");
			this.translations.Put("Only one value can be set for StartDate.", "StartDateに1つの値のみが設定できます。");
			this.translations.Put("Only one value can be set for EndDate.", "EndDateに1つの値のみが設定できます。");
			this.translations.Put("At least one metric must be specified in the query.", "クエリに少なくとも1つのメトリックを指定する必要があります。");
			this.translations.Put("At most ten metrics can be specified in the query.", "クエリに指定できるメトリックの最大数は10つです。");
			this.translations.Put("At most {0} dimensions can be specified in the query.", "クエリに指定できるディメンションの最大数は{0}つです。");
			this.translations.Put("Unrecognized column {0}.", "認識されていない{0}列です。");
			this.translations.Put("Value for UseDefaultMetrics connection property is not set to a valid boolean.", "UseDefaultMetrics接続プロパティに設定されている値は有効なブール値ではありません。");
			this.translations.Put("Value for UseDefaultDimensions connection property is not set to a valid boolean.", "UseDefaultDimensions接続プロパティに設定されている値は有効なブール値ではありません。");
			this.translations.Put("Unknown operation: {0}", "不明な操作：{0}");
			this.translations.Put("The operator \'{0}\' is not supported for Dimensions.", "ディメンションは演算子\'{0}\'をサポートしません。");
			this.translations.Put("The operator \'{0}\' is not supported for Metrics.", "メトリックは演算子\'{0}\'をサポートしません。");
			this.translations.Put("Unrecognized operator in WHERE clause: \'{0}\'.", "WHERE句に認識されていない演算子\'{0}\'があります。");
			this.translations.Put("Only \'equals\' is supported for [{0}] in the WHERE clause.", "WHERE句に、[{0}]に対して\'equals\'のみがサポートされています。");
			this.translations.Put("The SQL could not be parsed: {0}", "SQLの解析で内部エラーがありました：{0}");
			this.translations.Put("Connection failed: {0}", "接続に失敗しました：{0}");
			// Some entries from here on map a text to itself, so resolving them leaves the text
			// unchanged.
			this.translations.Put("(TBD)The validity time must small than 3600 in second.", "(TBD)The validity time must small than 3600 in second.");
			this.translations.Put("The column [{0}] is not supported for filtering in the Management API.", "The column [{0}] is not supported for filtering in the Management API.");
			this.translations.Put("ORDER BY is not supported by the Management API.", "ORDER BY is not supported by the Management API.");
			this.translations.Put("Invalid filter operator [{0}] for internal column [{1}].  Only \'=\' is supported for this field.", "Invalid filter operator [{0}] for internal column [{1}].  Only \'=\' is supported for this field.");
			this.translations.Put("Invalid filter operator for dimension column [{0}].", "Invalid filter operator for dimension column [{0}].");
			this.translations.Put("Invalid filter operator for metric column [{0}].", "Invalid filter operator for metric column [{0}].");
		}
		/// <summary>
		/// Returns the Japanese text only when culture equals Messages.JapaneseCulture and a
		/// non-empty entry exists for the exact text. Otherwise the text comes back as given, as it
		/// does for any other culture or for an unlisted message.
		/// </summary>
		public virtual string ResolveString(string culture, string text)
		{
			string result = text;
			// culture must not be null, since Equals is called on it.
			if (culture.Equals(Messages.JapaneseCulture))
			{
				string translated = this.translations.Get(text);
				if (!StringUtil.IsNullOrEmpty(translated))
				{
					result = translated;
				}                ;
			}                ;
			return result;
		}
		/// <summary>
		/// Callers pass the English text. The Japanese form is used only when that text matches a
		/// key in the table exactly.
		/// </summary>
		public static ProviderException CreateException(string code, string message, params object[] args)
		{
			return Messages.CreateError(LocalizedErrorMessages.Instance, code, message, args);
		}
	}
}
