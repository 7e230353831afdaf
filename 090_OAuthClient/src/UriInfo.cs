/*
 * Wraps a System.Uri parsed from a link and returns its parts. Authority finds Uri.Authority's
 * position in the link, ignoring case, and takes the result from the link itself through
 * StringHelper.S. Path and LocalPath return an empty string instead of "/" when the link has
 * nothing after the authority. CombineEx resolves a path against the link and can rebuild the
 * result from scheme, host, port, and path and query.
 */
using System;
using System.Runtime.Serialization.Json;
using System.IO;

namespace OAuthClient
{
	internal class UriInfo
	{
		private readonly string _link;
		private Uri _uri;
		public UriInfo(string link) {
			_uri = new Uri(link);
			_link = link;
		}

		public string Authority() {
			string s = _uri.Authority;
			if (s != null && s.Length > 0) {
				int py = _link.ToLower().IndexOf(s.ToLower());
				s = StringHelper.S(_link, py, py + s.Length);
			}
			return s;
		}

		public string Host() {
			return _uri.Host;
		}

		public string Path() {
			return NormalizeRoot(Uri.UnescapeDataString(_uri.AbsolutePath));
		}
		public string LocalPath() {
			return NormalizeRoot(_uri.LocalPath);
		}

		public int Port() {
			return _uri.Port;
		}

		public string Scheme() {
			return _uri.Scheme;
		}

		public bool IsDefaultPort() {
			return _uri.IsDefaultPort;
		}

		private string NormalizeRoot(string i) {
			if (!i.Equals("/")) {
				return i;
			}
			string d = _link.ToLower();
			string o = _uri.Authority.ToLower();
			int pos = d.IndexOf(o) + o.Length;
			if (d.Substring(pos).StartsWith("/")) {
				return "/";
			}
			return "";
		}


		public string Combine(string path) {
			return CombineEx(path, false);
		}
		
		public string CombineEx(string path, bool normalize) {
			string sdpath = _uri.AbsolutePath;
			// When the link path is "/" and the Ef check on path and "/" holds, the base path is
			// dropped before the two are joined.
			if ("/".Equals(sdpath) && StringUtil2.Ef(path, "/", /*igcase*/false))
				sdpath = "";

			if (!normalize) {
				return new Uri(_uri, sdpath + path).AbsoluteUri;
			}
			else {
				Uri uri = new Uri(_uri, sdpath + path);
				return uri.Scheme + Uri.SchemeDelimiter + uri.Host + ((uri.Port != -1) ? ":" + uri.Port : "") + uri.PathAndQuery;
			}
		}
		
		public string ToFullUrl() {
			return new UriBuilder(_uri).ToString();
		}
	}
}
