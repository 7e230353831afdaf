using System;
using System.Text;
using System.Collections.Generic;
using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// Authorization utility class, for adding headers to a request
	/// </summary>
	class AzureStorageRequest
	{
		/// <summary>
		/// Use this to create authorization enabled requests.
		/// An authorization header with given type and credentials will
		/// be included if all information is present.
		/// </summary>
		/// <param name="conn">Connection associated with the request</param>
		/// <param name="item">Item, used for authtoken</param>
		/// <param name="uri">URL to open connection to</param>
		/// <param name="accountName">Storage account name</param>
		/// <param name="verb">Http message type (GET,POST,DELETE...)</param>
		/// <param name="additionalHeaders">Headers to use</param>
		/// <param name="contentLength">body length of the request, -1 if unknown</param>
		/// <returns>The request settings</returns>
		public static HttpRequestSettings CreateRequest(IDataConnection conn, MelmeTro.MIRORELItem item, string uri, string accountName, string verb, HeaderCollection additionalHeaders, int contentLength)
		{
			// Requests carry no content type by default, so the shared-key signature is built with
			// an empty content type to match.
			HttpRequestSettings msg = new HttpRequestSettings(item, conn.GetLogger());
			msg.SetUrl(uri);
			msg.SetContentType(null);
			msg.SetTransferDataLimitBytes(10000000);

			string authscheme = conn.GetConnectionProperty("authscheme");

			string token = item.GetAttr("token");
			string accessKey = item.GetAttr("AccessKey");
			string AzureSharedAccessSignature = item.GetAttr("AzureSharedAccessSignature");

			// Only these scheme names count as OAuth-style; any other scheme skips every branch
			// below and the request goes out without an authorization header.
			bool isOAuth = StringUtil2.ET(new string[]{"AzureAD", "AzureServicePrincipal", "AzureServicePrincipalCert", "AzureStorageSAS", "AccessKey" }, authscheme, true);
			// The three Azure AD schemes send the token as a bearer header; a missing token fails
			// here rather than producing an unauthenticated request.
			if (AuthEndpoints.IsConsentNeededForScopes(isOAuth, new string[]{"AzureAD", "AzureServicePrincipal", "AzureServicePrincipalCert" }, authscheme, token))
			{
				AuthEndpoints.RequireValue(token,"OAuthAccessToken");
				msg.SetAuthorization("Bearer " + token);
			}
			else if (AuthEndpoints.IsConsentNeeded(isOAuth,"AccessKey", authscheme, accessKey))
			{
				AuthEndpoints.RequireValue(accessKey, "AzureAccessKey");
				// The x-ms-date and x-ms-version headers must be present before signing, because
				// they are part of the string that gets signed.
				additionalHeaders = AddDefaultHeaders(additionalHeaders);
				// A content length of -1 means unknown and, like a length of zero, is signed as an
				// empty line, not as "-1" or "0".
				msg.SetAuthorization(ComputeSharedKey(accessKey, accountName, uri, verb, ((contentLength == -1 || contentLength == 0) ? "" : StringUtil2.TE(contentLength)), "", additionalHeaders));
			}
			else if (AuthEndpoints.IsConsentNeeded(isOAuth,"AzureStorageSAS", authscheme, AzureSharedAccessSignature))
			{
				AuthEndpoints.RequireValue(AzureSharedAccessSignature, "AzureSharedAccessSignature");
				// A SAS token may be pasted with its leading '?', which is dropped so it is not
				// doubled when appended.
				if (AzureSharedAccessSignature.StartsWith("?"))
				{
					AzureSharedAccessSignature = AzureSharedAccessSignature.Substring(1);
				}
				// If the URL already has a query, the SAS parameters are joined with '&';
				// otherwise they start the query with '?'.
				if (StringUtil2.En(uri, "?", true))
				{
					uri = uri + "&";
				}
				else
				{
					uri = uri + "?";
				}
				uri = uri + AzureSharedAccessSignature;
				msg.SetUrl(uri);
			}
			// Headers are copied after signing, so the headers that were signed are the same ones
			// that are sent.
			if (additionalHeaders != null)
			{
				AttributeEnumerator enumerator = StringUtil2.jd(additionalHeaders);
				while (enumerator.nwb())
				{
					string key = (string)enumerator.nwm();
					msg.SetHeader(key, (string)additionalHeaders.k(key));
				}
			}
			return msg;
		}
		
		/// <summary>
		/// Existing x-ms-date or x-ms-version values are kept, so a caller can pin either one and
		/// the signature still matches.
		/// </summary>
		public static HeaderCollection AddDefaultHeaders(HeaderCollection headers)
		{
			if (headers == null)
			{
				headers = new HeaderCollection();
			}

			if (!headers.ContainsKey("x-ms-date"))
			{
				// The date is in RFC 1123 form with a literal GMT suffix, for example "Mon, 05 Mar
				// 2018 10:00:00 GMT".
				headers.t("x-ms-date", DateParser.D().nQp("ddd, dd MMM yyyy HH:mm:ss") + " GMT");
			}
			if (!headers.ContainsKey("x-ms-version"))
			{
				headers.t("x-ms-version", "2018-03-28");
			}

			return headers;
		}

		/// <summary>
		/// Creates a shared key authorization header for the given information
		/// </summary>
		/// <param name="accessKey">Access key used to sign the request</param>
		/// <param name="accountName">Account name to login with</param>
		/// <param name="uri">The uri of the request</param>
		/// <param name="verb">Http message type (GET,POST,DELETE...)</param>
		/// <param name="contentLength">Length of the request, found at content-length header</param>
		/// <param name="contentType">Type of the request, found at content-type header</param>
		/// <param name="additionalHeaders">All x-ms-* headers</param>
		/// <returns>An Authorization header</returns>
		public static string ComputeSharedKey(string accessKey, string accountName, string uri, string verb, string contentLength, string contentType, HeaderCollection additionalHeaders)
		{
			string signature;
			try
			{
				string stringToSign = BuildStringToSign(accountName, uri, verb, contentLength, contentType, additionalHeaders);

				HmacSigner signer = new HmacSigner();
				signer.S(13);
				signer.M(false);
				signer.H(StringUtil2.EZ(accessKey));
				signer.c(StringUtil2.wk(stringToSign));

				signer.g();
				signature = StringUtil2.EL(signer.S());
			}
			catch (Exception e)
			{
				throw new MIRORELException("", StringUtil2.wZ(e), e);
			}

			return "SharedKey " + accountName + ":" + signature;
		}

		/// <summary>
		/// Creates string to support Shared Key authorization
		/// </summary>
		/// <param name="accountName">Storage account name</param>
		/// <param name="uri">The uri of the request</param>
		/// <param name="verb">HTTP message type (GET, POST, DELETE...)</param>
		/// <param name="contentLength">Length of the request, found at content-length header</param>
		/// <param name="contentType">Type of the request, found at content-type header</param>
		/// <param name="additionalHeaders">All x-ms-* headers</param>
		/// <returns>Authentication string</returns>
		public static string BuildStringToSign(string accountName, string uri, string verb, string contentLength, string contentType, HeaderCollection additionalHeaders)
		{
			return BuildCanonicalizedString(accountName, uri, verb, "", "", contentLength, "", contentType, "", "", "", "", "", "", additionalHeaders);
		}

		/// <summary>
		/// Creates string to support Shared Key authorization
		/// </summary>
		/// <param name="accountName">Storage account name</param>
		/// <param name="uri">The uri of the request</param>
		/// <param name="verb">HTTP message type (GET, POST, DELETE...)</param>
		/// <param name="contentEncoding">Encoding of the request, found at content-encoding header</param>
		/// <param name="contentLanguage">Language of the request, found at content-language header</param>
		/// <param name="contentLength">Length of the request, found at content-length header</param>
		/// <param name="contentMD5">MD5 of the request, found at content-md5 header</param>
		/// <param name="contentType">Type of the request, found at content-type header</param>
		/// <param name="date">Date from the request</param>
		/// <param name="ifModifiedSince">If-Modified-Since clause from the request</param>
		/// <param name="ifMatch">If-Match clause from the request</param>
		/// <param name="ifNoneMatch">If-None-Match clause from the request</param>
		/// <param name="ifUnmodifiedSince">If-Unmodified-Since clause from the request</param>
		/// <param name="range">Range of data in request</param>
		/// <param name="additionalHeaders">All x-ms-* headers</param>
		/// <returns>Authentication string</returns>
		public static string BuildCanonicalizedString(
			string accountName,
			string uri,
			string verb,
			string contentEncoding,
			string contentLanguage,
			string contentLength,
			string contentMD5,
			string contentType,
			string date,
			string ifModifiedSince,
			string ifMatch,
			string ifNoneMatch,
			string ifUnmodifiedSince,
			string range,
			HeaderCollection additionalHeaders)
		{
			// Each standard field takes exactly one line, even when it is empty. Changing their
			// order or count changes the signature.
			StringBuilder stringToSign = new StringBuilder();

			Append(stringToSign, verb);

			Append(stringToSign, contentEncoding);
			Append(stringToSign, contentLanguage);
			Append(stringToSign, contentLength);
			Append(stringToSign, contentMD5);
			Append(stringToSign, contentType);

			Append(stringToSign, date);

			Append(stringToSign, ifModifiedSince);
			Append(stringToSign, ifMatch);
			Append(stringToSign, ifNoneMatch);
			Append(stringToSign, ifUnmodifiedSince);

			Append(stringToSign, range);

			if (additionalHeaders != null)
			{
				// The x-ms headers are written as "name:value" lines in the order that cV returns.
				foreach (string key in StringUtil2.cV(additionalHeaders))
				{
					AppendCanonicalizedElement(stringToSign, key, (string)additionalHeaders.k(key));
				}
			}


			// Only the path goes into the canonical resource; query parameters are added
			// separately below.
			String getURINoArgs = new UriInfo(uri).LocalPath();
			if (!StringUtil2.Tk(getURINoArgs) && getURINoArgs.StartsWith("/"))
			{
				getURINoArgs = getURINoArgs.Substring(1);
			}

			// Resource format: "/account/path", or "/account/" when the path is empty.
			stringToSign.Append('/').Append(accountName);

			if (!StringUtil2.Tk(getURINoArgs))
			{
				stringToSign.Append('/').Append(StringUtil2.TZ(getURINoArgs));
			}
			else
			{
				stringToSign.Append('/');
			}

			// Each query parameter becomes its own "\nname:value" line with the name in lower
			// case, sorted by name. With a SAS URL, the SAS parameters would be signed too.
			using (ItemEnumerator<NameValuePair> enumerator = CreateParameters(uri).a())
			{
				while (enumerator.MoveNext())
				{
					NameValuePair pair = enumerator.Current;

					stringToSign.Append('\n').Append(pair.name).Append(':').Append(pair.h);
				}
			}

			return stringToSign.ToString();
		}

		/// <summary>
		/// Extract parameters from a URI query
		/// </summary>
		/// <param name="s">URI</param>
		/// <returns>Query list, sorted by name</returns>
		private static ItemList<NameValuePair> CreateParameters(string s)
		{
			ItemList<NameValuePair> parameters = new ItemList<NameValuePair>();
			if (StringUtil2.Tk(s))
			{
				return parameters;
			}

			// Without a '?', no parameters are returned. Pieces without '=' are skipped, so a bare
			// flag is never signed.
			int num = s.IndexOf('?');
			if (num > -1)
			{
				s = s.Substring(num + 1);
				foreach (string text in StringUtil2.EK(s, true, '&'))
				{
					if (text.IndexOf('=') > -1)
					{
						string[] pair = StringUtil2.EK(text, true, '=');
						parameters.Add(new NameValuePair(StringUtil2.Tx(pair[0].ToLower()), StringUtil2.Tx(pair[1])));
					}
				}
			}
			StringUtil2.uV<NameValuePair>(parameters, new QueryParamComparer());
			return parameters;
		}

		private sealed class QueryParamComparer : IComparer<NameValuePair>
		{
			public int Compare(NameValuePair x, NameValuePair y)
			{
				return StringUtil2.Li(x.name, y.name);
			}
		}


		/// <summary>
		/// String utility to add an uncanonicalized element
		/// </summary>
		/// <param name="builder">String to append to</param>
		/// <param name="value">String to append</param>
		private static void Append(StringBuilder builder, string value)
		{
			builder.Append(value).Append('\n');
		}

		/// <summary>
		/// String utility to add a canonicalized element
		/// </summary>
		/// <param name="builder">String to append to</param>
		/// <param name="name">Attribute to append</param>
		/// <param name="value">Value of attribue to append</param>
		private static void AppendCanonicalizedElement(StringBuilder builder, string name, string value)
		{
			builder.Append(name).Append(':').Append(value).Append('\n');
		}
	}
}
