// The helpers that the REST pager (ResponsePager and the paging operations of src/4291.cs) and the OneDrive storage
// call, written from those calls: the authority of a URL (LE), a next-page URL made absolute on a base (kh), a wait of
// some seconds' worth of milliseconds on an object (r); the page provider's page token (IPageRequest.nQe); and
// IConnection.GetBoolOption, the hub's name of a flag property.
using System;

namespace OAuthClient
{
	public static partial class StringUtil2
	{
		/// <summary>The host of a URL ("contoso.sharepoint.com"), with its scheme in front when withScheme ("https://contoso.sharepoint.com").</summary>
		public static string LE(string url, bool withScheme)
		{
			Uri uri = new Uri(url);
			return withScheme ? uri.GetLeftPart(UriPartial.Authority) : uri.Authority;
		}

		/// <summary>The URL of next taken relative to the base URL (an absolute next stays as it is).</summary>
		public static string kh(string baseUrl, string next)
		{
			return new Uri(new Uri(baseUrl), next).ToString();
		}

		/// <summary>Waits the milliseconds on the object's monitor (a Pulse on it ends the wait early).</summary>
		public static void r(object waitOn, int milliseconds)
		{
			lock (waitOn)
			{
				System.Threading.Monitor.Wait(waitOn, milliseconds);
			}
		}
	}

	/// <summary>A provider of pages that a script can hand the token of the next page to (PushPageToken).</summary>
	internal interface IPageRequest
	{
		void nQe(string pageToken);
	}

	internal abstract partial class IConnection
	{
		/// <summary>A flag property by name, the fallback when it is not set.</summary>
		public bool GetBoolOption(string name, bool fallback) { return this.GetBoolProperty(name, fallback); }
	}
}
