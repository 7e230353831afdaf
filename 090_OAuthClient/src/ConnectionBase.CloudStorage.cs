using System;
using System.IO;
using System.Net.Http;
using Amazon.S3;
using Amazon.S3.Model;

namespace OAuthClient
{
	/// <summary>
	/// The S3 client's calls that CloudStorageProvider (src/Xor.cs) makes, like their twin 089's LegacyBase
	/// (src/ODataProvider/LegacyBase.Storage.cs) under 090's names: rr virtual hosting (rJ), i the firewall's type by name, dh the
	/// proxy's auto-detection, dG its scheme, rP its SSL type (which changes nothing, as dC), rm the service by name
	/// (AMAZON_S3, GOOGLE_STORAGE), hD the default region, and the object read into u() and written from c(data) when the
	/// client has no transfer listener (rU, ri), Google Cloud Storage over its XML API with the "OAuthAuthorization" bearer.
	/// A missing object is an AdapterException of code 600.
	/// </summary>
	internal partial class ConnectionBase
	{
		private byte[] objectData = new byte[0];

		// 089's LegacyBase.Z (virtual-hosted addressing)
		public void rr(bool value) { rJ(value); }

		// 089's LegacyBase.m (the firewall's type: TUNNEL, SOCKS4 or SOCKS5)
		public void i(string type)
		{
			string name = (type ?? "").ToUpperInvariant();
			SetFirewallType(name == "TUNNEL" ? 1 : name == "SOCKS4" ? 2 : name == "SOCKS5" ? 3 : 0);
		}

		// 089's LegacyBase.wm
		public void dh(bool autoDetect) { SetProxyAutoDetect(autoDetect); }

		// 089's LegacyBase.wS
		public void dG(string scheme) { SetProxyAuthScheme(scheme); }

		// 089's LegacyBase.wj (.NET's proxy tunnels https itself)
		public void rP(string sslType) { }

		// 089's LegacyBase.RR (the service: 0 Amazon, 3 Google Cloud Storage, as rd)
		public void rm(string name) { rd(string.Equals(name, "GOOGLE_STORAGE", StringComparison.OrdinalIgnoreCase) ? 3 : 0); }

		// 089's LegacyBase.l: the region set, else the EC2 instance's with its role's credentials, else us-east-1
		public string hD()
		{
			if (!StringUtil2.Tk(region))
			{
				return region;
			}
			if (serviceProvider != 3 && RoleCredentials())
			{
				Amazon.RegionEndpoint instance = Amazon.Util.EC2InstanceMetadata.Region;
				if (instance != null)
				{
					return instance.SystemName;
				}
			}
			return "us-east-1";
		}

		// 089's LegacyBase.j() (the object read by rU)
		public byte[] u() { return objectData; }

		private bool RoleCredentials() { return StringUtil2.kd(Option("UseEC2RoleCreds", "false"), false); }

		// 089's LegacyBase.RF: without a listener the object is read into u()
		private bool ReadObject(string path)
		{
			if (transferListener != null)
			{
				return false;
			}
			if (serviceProvider == 3)
			{
				objectData = SendGoogle(HttpMethod.Get, path, null);
				return true;
			}
			try
			{
				using (GetObjectResponse response = Client().GetObjectAsync(bucket, path).GetAwaiter().GetResult())
				using (MemoryStream body = new MemoryStream())
				{
					response.ResponseStream.CopyTo(body);
					objectData = body.ToArray();
				}
			}
			catch (AmazonS3Exception ex)
			{
				throw Failure((int)ex.StatusCode, ex.Message, ex);
			}
			return true;
		}

		// 089's LegacyBase.RV: without an upload stream the data set by c(data) is written to the object
		private bool WriteObject(string path)
		{
			if (uploadSource != null)
			{
				return false;
			}
			if (serviceProvider == 3)
			{
				SendGoogle(HttpMethod.Put, path, partData ?? new byte[0]);
				return true;
			}
			try
			{
				using (MemoryStream body = new MemoryStream(partData ?? new byte[0]))
				{
					Client().PutObjectAsync(new PutObjectRequest { BucketName = bucket, Key = path, InputStream = body, AutoCloseStream = false }).GetAwaiter().GetResult();
				}
			}
			catch (AmazonS3Exception ex)
			{
				throw Failure((int)ex.StatusCode, ex.Message, ex);
			}
			return true;
		}

		// 089's LegacyBase.Failure: a missing object is code 600
		private static AdapterException Failure(int status, string message, Exception inner)
		{
			int code = status == 404 ? 600 : status;
			return new AdapterException(message, new MelmeTro.MIRORELException(code.ToString(), "HTTP protocol error. " + status + " " + message, inner));
		}

		// 089's LegacyBase.Send: a Google Cloud Storage call with the bearer token and project
		private byte[] SendGoogle(HttpMethod method, string path, byte[] body)
		{
			using (HttpClient http = new HttpClient(CreateHandler()))
			{
				http.Timeout = TimeSpan.FromSeconds(timeoutSeconds <= 0 ? 60 : timeoutSeconds);
				HttpRequestMessage request = new HttpRequestMessage(method, "https://storage.googleapis.com/" + bucket + "/" + Uri.EscapeDataString(path).Replace("%2F", "/"));
				request.Headers.TryAddWithoutValidation("Authorization", Option("OAuthAuthorization", ""));
				if (Option("GoogleProjectId", "").Length > 0)
				{
					request.Headers.TryAddWithoutValidation("x-goog-project-id", Option("GoogleProjectId", ""));
				}
				if (body != null)
				{
					request.Content = new ByteArrayContent(body);
				}
				using (HttpResponseMessage response = http.Send(request))
				{
					byte[] content = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode)
					{
						throw Failure((int)response.StatusCode, response.ReasonPhrase, null);
					}
					return content;
				}
			}
		}
	}

	internal partial class AdapterException
	{
		// 089's ErrorCodeException.K: the code of the error it carries, -1 without one
		public int S()
		{
			MelmeTro.MIRORELException inner = this.InnerException as MelmeTro.MIRORELException;
			return inner == null ? -1 : StringUtil2.kW(inner.GetCode(), -1);
		}
	}
}
