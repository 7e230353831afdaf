/*
 * Translates English error texts into Japanese through a fixed table filled once in the
 * constructor, and exposes a shared instance as the string resolver. ResolveString returns the
 * translation only when the requested language equals ErrorBuilder.T and the lookup yields a
 * usable entry; otherwise it returns the text unchanged. CreateError hands the shared Instance,
 * with the code, text and arguments, to ErrorBuilder.N.
 */
namespace ODataProvider
{
	using System;

	internal class LocalizedMessages : IStringResolver
	{
		/// <summary>
		/// Shared instance that CreateError passes to ErrorBuilder; creating it runs the
		/// constructor that fills the table.
		/// </summary>
		public static LocalizedMessages Instance = new LocalizedMessages();

		/// <summary>
		/// Keys are the exact English template texts, placeholders such as {0} included, so only
		/// the unformatted template finds a match.
		/// </summary>
		private KeyValueMap<string, string> translations;

		protected internal LocalizedMessages()
		{
			translations = new KeyValueMap<string, string>();
			// Each call adds one English key and its Japanese text; a message not added here
			// always comes back unchanged.
			translations.N("Invalid parameter. Use the syntax paramname=value.", "無効なパラメーターです。構文paramname=valueを使用してください。");
			translations.N("An error occurred while reading the metadata. There is a mismatch in the number of ReferentialConstraint properties for the table.", "メタデータの読み取り中にエラーが発生しました。テーブルのReferentialConstraintプロパティの数に不一致があります。");
			translations.N("Unable to find the table {0}.", "テーブル{0}が見つかりません。");
			translations.N("The Complex Type is invalid.", "複合型は無効です。");
			translations.N("The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", "型{0}は、認められた型ではありません。使用できる型は、http://msdn.microsoft.com/en-us/library/gg309461.aspxにリストされています。");
			translations.N("Unable to determine the name of the temporary table used to perform the bulk operation.", "一括操作の実行に使用する一時テーブルの名前を特定できません。");
			translations.N("Unable to find a table that matches {0}.", "{0}と一致するテーブルが見つかりません。");
			translations.N("The Id specified in the NavigateFromUrl was invalid. This value must match the Id of an entity in the OData source.", "NavigateFromUrlに指定されたIDは無効でした。この値は、ODataソースにあるエンティティのIDと一致している必要があります。");
			translations.N("Unable to find a relationship between the {0} table and the supplied data URL. Select data from a related table or remove the data URL from the connection.", "{0}テーブルと提供されたデータURLとの関係が見つかりません。関連するテーブルからデータを選択するか、接続からデータURLを削除してください。");
			translations.N("{0} cannot be joined to {1}. There is no navigation property in the OData structure that navigates from {0} to {1}.", "{0}を{1}に結合できません。{0}から{1}に移動するOData構造体にNavigationプロパティがありません。");
			translations.N("Unable to perform the requested join. There are too many child tables of {0} with a one-to-many relationship.", "要求された結合を実行できません。1対多の関係を持つ{0}の子テーブルが多すぎます。");
			translations.N("The function {0} has too many inputs. Input a maximum of {1} inputs.", "関数{0}の入力が多すぎます。入力は最大{1}個です。");
			translations.N("The function {0} is not a recognized OData function.", "関数{0}は、認められたOData関数ではありません。");
			translations.N("The format of the name '{0}' is incorrect. Column references in join queries should be of the form [Schema].(Table|Alias).ColumnName.", "名前'{0}'の形式が正しくありません。Joinクエリーの列参照は、[Schema].(Table|Alias).ColumnNameの形式でなければなりません。");
			translations.N("Unrecognized response from the server.", "サーバーから認識できない応答がありました。");
			translations.N("The server did not return any tables.", "サーバーはテーブルを返しませんでした。");
			translations.N("The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", "OAuthバージョン1.0を使用する場合は、OAuthRequestTokenURLを指定する必要があります。");
			translations.N("The OAuthAccessTokenURL must be specified.", "OAuthAccessTokenURLを指定する必要があります。");
			translations.N("The OAuthClientId and OAuthClientSecret values must be specified.", "OAuthClientIdとOAuthClientSecretの値を指定する必要があります。");
		}

		/// <summary>
		/// language must not be null, since Equals is called on it. Example: with any other
		/// language, "Unable to find the table {0}." is returned as is; with ErrorBuilder.T it is
		/// returned in Japanese. A lookup result for which StringUtil.Nm holds leaves the input as
		/// the result.
		/// </summary>
		public string ResolveString(string language, string message)
		{
			string result = message;
			if (language.Equals(ErrorBuilder.T))
			{
				string text = translations.N(message);
				if (!StringUtil.Nm(text))
				{
					result = text;
				}
			}
			return result;
		}

		/// <summary>
		/// args go through untouched to ErrorBuilder.N; a translation is found only when message is
		/// the English template itself.
		/// </summary>
		public static ConnectorException CreateError(string code, string message, params object[] args)
		{
			return ErrorBuilder.N(Instance, code, message, args);
		}
	}
}
