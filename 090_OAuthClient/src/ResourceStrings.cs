/*
 * Provides localized message text through a table that maps English message keys to
 * alternate-culture text. MatchText substitutes that text when the requested culture is
 * Messages.AlternateCulture. The static Format and CreateException pass the shared Instance to
 * Messages as the matcher. Keys whose lookup yields no non-empty text, and every other culture,
 * fall back to the key itself.
 */
using System;
using System.Collections.Generic;

namespace OAuthClient
{
	/// <summary>
	/// Passed to Messages as its text matcher through Instance.
	/// </summary>
	internal class ResourceStrings: ITextMatcher
	{
		/// <summary>
		/// Keyed by the exact English message text, including its {0}-style placeholders, so a key
		/// must be passed verbatim to match.
		/// </summary>
		private VariableDictionary<string, string> skey;
		/// <summary>
		/// Fills the table; the shared copy used by Format and CreateException comes from the
		/// static Instance.
		/// </summary>
		protected internal ResourceStrings()
		{
			skey = new VariableDictionary<string, string>();
			// Most entries map to Japanese text. Several further down map to English that is the
			// same as, or close to, the key, so those messages barely change.
			skey.Add("URL is null or empty.","URL が null または空です。");
			skey.Add("The new attachment URL could not be retrieved: {0}","新しい添付ファイルのURLが取得できませんでした: {0}");
			skey.Add("The local filename is invalid.","指定されたローカルファイル名が無効です。");
			skey.Add("Your parameter names and values must contain the same number of entries.","パラメータ名のエントリ数はパラメータ値のエントリ数と同じでなければなりません。");
			skey.Add("This operation is not supported in the GAE platform.","この操作はGAEプラットフォームでサポートされていません。");
			skey.Add("Invalid URL: {0}","無効なURL: {0}");
			skey.Add("The remote file must be specified.","リモートファイルを指定する必要があります!");
			skey.Add("The user, password, or site URL cannot be empty.","ユーザー、パスワード、またはWebサイトのURLを空にすることはできません。");
			skey.Add("The site URL cannot be empty.","WebサイトのURLを空にすることはできません。");
			skey.Add("Each MetadataName must have a corresponding MetadataValue.","各MetadataNameに対応するMetadataValueを指定する必要があります。");
			skey.Add("To perform Single Sign On, you must use the NTLM or NEGOTIATE Auth Scheme.","NTLMとNEGOTIATE認証方式でシングルなサインオンのみを使用することができます。");
			skey.Add("You must either set a password, provide an auth cookie, or enable SSO to connect to SharePoint.","SharePointに接続するには、パスワードの設定、認証クッキーの設定、SSOの有効化のいずれかを行う必要があります。");
			skey.Add("You must either set an auth cookie or specify a username and password to connect to SharePoint Online.","SharePointオンラインに接続するには、認証クッキーを設定するか、またはユーザー名とパスワードを指定する必要があります。");
			skey.Add("You must specify the Location connection string property or specify the Schema Directory where the schema file will be written.","Location接続文字列プロパティを指定するか、またはスキーマファイルが書き込まれるSchemaDirectoryを指定する必要があります。");
			skey.Add("The list must be specified.","リストを指定する必要があります。");
			skey.Add("Specify the {0} to delete data from {1}.","{1}からデータを削除するためには、{0}を指定します。");
			skey.Add("The list in which the item is to be inserted must be specified.","項目が挿入されるリストを指定する必要があります。");
			skey.Add("Specify the {0} column  to update data in the {1} table.","{1}テーブルにデータを更新するためには、{0}列を指定します。");
			skey.Add("Invalid Id.","無効なID。");
			skey.Add("A taxonomy field with the name {0} could not be located.","{0}という分類法フィールドが見つかりませんでした。");
			skey.Add("Unsupported operator in filter criteria: [{0}]","フィルタ基準にサポートされていない演算子があります: [{0}]");
			skey.Add("There may be additional results to return that were missed by the query. Specify a higher page size to get all results.","クエリによって返さない結果があるかもしれません。すべての結果を取得するためには、より大きなページサイズを指定してください。");
			skey.Add("The request to SharePoint Online could not be authenticated. {0}","The request to SharePoint Online could not be authenticated. {0}");
			skey.Add("The authentication cookie could not be retrieved from SharePoint Online.","The authentication cookie could not be retrieved from SharePoint Online. {0}");
			skey.Add("The table name is required","The table name is required");
			skey.Add("The File connection property is required","The File connection property is required");
			skey.Add("The connection Id does not exist.","The connection Id does not exist.");
			skey.Add("The URL is required","The URL is required");
			skey.Add("Connection set property error, Property: {0} , Value: {1}","Connection set property error, Property: {0} , Value: {1}");
			skey.Add("Connection set property failed.","Connection set property failed.");
			skey.Add("The XML could not be parsed: {0}","The XML could not be parsed: {0}");
			skey.Add("Retrieving SharePoint host name failed.","Retrieving SharePoint host name is failed.");
			skey.Add("Retrieving SharePoint realm failed.","Retrieving SharePoint realm is failed.");
			skey.Add("The {0} column is not found.","The {0} column is not found.");
			skey.Add("The {0} query is invalid. Error: {1}","The {0} query is invalid. Error: {1}");
			skey.Add("The value in set clause could not be evaluated.","The value in set clause could not be evaluated.");
			skey.Add("The column in set clause MUST be the general column.","The column in set clause MUST be the general column.");
			skey.Add("The statement is not an UPDATE statement.","The statement is not the update statement.");
			skey.Add("The '{0}' table is not supported in REST API.","The '{0}' table is not supported in REST API.");
			skey.Add("The batch operation is not supported for the '{0}' table.","The batch operation does not support for the '{0}' table.");
			skey.Add("Both a List and an ItemId must be specified to return Attachments.","添付ファイルを返すには、ListとItemIdの両方を指定する必要があります。");
			skey.Add("Both a List and an ColumnName must be specified to return GetValidTerms.","Both a List and an ItemId must be specified to return GetValidTerms.");
			skey.Add("The List must be specified to return Views.","クエリで要求するビューの基になるリストを指定してください。");
		}
		/// <summary>
		/// a is the culture name and b the message key; a null a throws NullReferenceException from
		/// Equals. Example: with a equal to AlternateCulture and b set to Invalid Id., the table's
		/// translation is returned. For any other culture, or a lookup that yields null or empty
		/// text, b is returned as is.
		/// </summary>
		public string MatchText(string a, string b)
		{
			string c = b;
			if(a.Equals(Messages.AlternateCulture))
			{
				string d = skey.getString(b);
				if(!StringUtil2.nullOrEmptyString(d))
				{
					c = d;
				}
			}
			return c;
		}
		/// <summary>
		/// Formats message a with objArray through Messages, using this table as the matcher.
		/// </summary>
		public static string Format(string a, params object[] objArray)
		{
			return Messages.GetMessage(Instance, a, objArray);
		}
		/// <summary>
		/// Callers pass an error code first and a message key second; objArray fills the key's
		/// placeholders.
		/// </summary>
		public static MelmeTro.MIRORELException CreateException(string a, string b, params object[] objArray)
		{
			return Messages.CreateException(Instance, a, b, objArray);
		}
		/// <summary>
		/// Shared instance created by the static field initializer and used by both static helpers.
		/// </summary>
		public static ResourceStrings Instance = new ResourceStrings();
	}
}
