using System;

namespace DataAccess
{
	internal class UrlInfo
	{
		private Uri uri;
		private readonly string originalUrl;
		
		public UrlInfo(String url)
		{
			uri = new Uri(url);
			originalUrl = url;
		}

		public String GetHost()
		{
			return uri.Host;
		}
		
		public String GetPath()
		{
			return this.NormalizeRootPath(Uri.UnescapeDataString(uri.AbsolutePath));
		}
		
		public String GetLocalPath()
		{
			return this.NormalizeRootPath(uri.LocalPath);
		}
		
		public int GetPort()
		{
			return uri.Port;
		}

		public String GetScheme()
		{
			return uri.Scheme;
		}
		
		public bool HasDefaultPort()
		{
			return uri.IsDefaultPort;
		}

		private String NormalizeRootPath(String path)
		{
			if (!path.Equals("/"))
			{
				return path;
			}
			
			// Both strings are lower-cased so that IndexOf finds the authority whatever case the
			// original URL used.
			String url = this.originalUrl.ToLower();
			String authority = uri.Authority.ToLower();
			int pos = url.IndexOf(authority) + authority.Length;
			
			if (url.Substring(pos).StartsWith("/"))
			{
				return "/";
			}
			
			return "";
		}
	}
}
