/*
 * Implements the azurelink formatter, which ignores the attribute value and builds a blob link
 * from its arguments. Account, container and blob form the host and path, and the shared key and
 * optional content type go into the query string.
 */
namespace DataAccess
{
	internal class AzureLink : FormatterBaseTwo, IFormatter // azurelink
	{
		public string GetInfo() // Info
		{
			return "<mirorel:info title='[ rss:attr | azurelink(sharedkey, account, container, blob [, contenttype]) ]' desc='Retrieves the link required for Azure.'><ns prefix=\"Miscellaneous   \" name=\"http://www.formatlib.example/formatters/misc\" /><input name=sharedkey   desc='The shared key used to access Azure.' required=true /><input name=account     desc='The account used to access Azure.' required=true /><input name=container   desc='The name of the container.' required=true /><input name=blob        desc='The name of the blob.' required=true /><input name=contenttype desc='The optional content type of the file.' /><output desc='The link required for Azure.'/></mirorel:info>";
		}

		public override string Invoke(string value, string[] args) // Process
		{
			// Argument order is shared key, account, container, blob, then optional content type;
			// fewer than four arguments raise ProviderException.
			if (args.Length < 4)
			{
				throw new ProviderException("missingparameters", "You must provide at least a shared key, account, container, and blob name in order to retrieve a link.");
			}
			// Only the key and the content type pass through StringUtil.UrlEncode; account,
			// container and blob are inserted as given.
			string link = "mscs://" + args[1] + ".blob.core.windows.net/" + args[2] + "/" + args[3] + "?SharedKey=" + StringUtil.UrlEncode(args[0]);
			if (args.Length > 4)
			{
				link = link + "&contentType=" + StringUtil.UrlEncode(args[4]);
			}
			return link;
		}
	}
}
