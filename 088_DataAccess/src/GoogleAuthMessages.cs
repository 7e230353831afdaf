/*
 * Localizes error messages. When the requested culture is Messages.JapaneseCulture, the English
 * message text is looked up in a table of Japanese translations. The shared Instance is handed to
 * Messages, so the static helpers build ProviderExceptions whose text is resolved this way.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {

internal class GoogleAuthMessages : IStringResolver {

	private KeyValueMap<string, string> japaneseMessages;

	protected internal GoogleAuthMessages() {
		this.japaneseMessages = new KeyValueMap<string, string>();
		this.japaneseMessages.x("If you are using OAuth, you must provide the authtoken. If you are using client login, you must provide the email and password.", "OAuthを使用する場合、authtokenを指定する必要があります。クライアントログインを使用する場合、Emailとパスワードを指定する必要があります。");
		this.japaneseMessages.x("Authentication failed. Reenter your credentials.", "認証に失敗しました。認証情報を再入力してください。");
		this.japaneseMessages.x("Authentication failed: {0}", "認証に失敗しました：{0}");
		this.japaneseMessages.x("The Google service type must be specified for client login.", "クライアントログインにGoogleサービスのタイプを指定する必要があります。");
		this.japaneseMessages.x("Both the OAuth Client Id and Client Secret must be specified.", "OAuthClientIdおよびOAuthClientSecretの両方を指定する必要があります。");
		this.japaneseMessages.x("The token is expired. Tokens are valid for 3600 seconds.", "トークンの有効期限が切れています。有効期限は3600秒です。");
	}

	public string ResolveString(string culture, string message) {
		string result = message;
		// For any other culture, or when a translation comes back null or empty, the original
		// message is returned.
		if (culture.Equals(Messages.JapaneseCulture)) {
			string translated = japaneseMessages.J(message);
			if (!StringUtil.IsNullOrEmpty(translated)) {
				result = translated;
			}
		}
		return result;
	}

	public static ProviderException CreateException(string code, string message, params object[] args) {
		return Messages.CreateError(Instance, code, message, args);
	}

	public static ProviderException CreateExceptionWithInner(System.Exception inner, string code, string message, params object[] args) {
		return Messages.CreateErrorWithInner(Instance, code, message, inner, args);
	}
	/// <summary>
	/// Although this is declared after the methods, the static initializer runs before the type is
	/// first used, so CreateException and CreateExceptionWithInner can rely on it.
	/// </summary>
	public static GoogleAuthMessages Instance = new GoogleAuthMessages();
}

}
