/*
 * Requests an access token for an Azure connection. It builds the item through AzureAuthBase,
 * configures an AzureAdOAuth, sets the prompt parameter and calls GetAccessToken. Unlike
 * AzureAuthOperation, it looks only at the connection's OAuthGrantType, setting the redirect URL
 * and authorization endpoint unless that is CLIENT, and it makes no scheme-specific checks.
 */
using EvdeFen.Sql;
using System;
using System.Runtime.CompilerServices;
using MelmeTro;

using OAuthClient;

namespace OAuthClient
{
	internal class OAuthGrantOperation : MIRORELOperation
	{
		public void ExecuteWithAuth(MIRORELContext context, AzureAuthBase utils)
		{
			MIRORELItem item = utils.BuildItem(context);
			IDataConnection connection = (IDataConnection)context.GetObject("connection");
			AzureAdOAuth oauth = new AzureAdOAuth(GetResourceForConnection(connection, utils), item);
			if (StringUtil2.IsNullOrEmpty(connection.GetConnectionProperty("OAuthGrantType")) || !StringUtil2.EqualsIgnoreCase(connection.GetConnectionProperty("OAuthGrantType"), "CLIENT"))
			{
				oauth.VersionAttribute = utils.GetRedirectUrl();
				oauth.SettingsPrefix = utils.GetAuthorizationEndpoint();
			}
			oauth.UseEvdeFenCallback = StringUtil2.ParseBool(item.GetAttr("iscdataapp"), StringUtil2.ParseBool(item.GetAttr("UseEvdeFenCallback"), false));
			string prompt = item.GetAttr("prompt");
			if (StringUtil2.IsNullOrEmpty(prompt))
			{
				prompt = "select_account";
			}
			item.SetAttr("param:prompt", prompt.ToLower());
			oauth.GetAccessToken(context, item);
		}

		/// <summary>
		/// Overridable. By default it returns utils.GetResource().
		/// </summary>
		public virtual string GetResourceForConnection(IDataConnection connection, AzureAuthBase utils)
		{
			return utils.GetResource();
		}

		public virtual void Exec(MIRORELContext context)
		{
		}

		public string Info()
		{
			return "";
		}
	}
}
