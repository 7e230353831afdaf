// The S3 component that SslConfigurator (src/OAuthClient.SslValidation.cs) tests a component against and S3OperationBase configures
// (its DAm: the setting dd, the certificate file dI, the server certificate wA) is this client.
global using DAm = OAuthClient.ConnectionBase;

using System;
using System.Collections.Generic;
using System.IO;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

namespace OAuthClient
{
	/// <summary>
	/// The S3 client base of S3Connection (held by no part), over the AWS SDK's AmazonS3Client, under the names
	/// S3Connection, S3RequestConfigurator, S3Storage, ConcurrentUploadManager and UploadPartJob call: the keys (r access,
	/// rQ secret, "SessionToken" setting), the service (rd: 0 Amazon, 3 Google Cloud Storage, 7 an S3-compatible store and
	/// 255 a custom one at the "URL" setting, 8 Oracle Cloud at its "OracleNamespace"), the region (rs), SSL (rG), virtual
	/// hosting (rJ), the bucket (o), the time-out (rV), the proxy (N clears it, ro/rH/dp/dX) and firewall (dR clears it or
	/// sets its type, D its type, dv/ds/df/dA), the object calls: a download into the listener's transfer events (rU, with
	/// the range rb), a listing by prefix page by page (k, hj, W the next marker, j/Z/F the objects and their times; the
	/// "MaxObjects" setting the most a page holds), a
	/// deletion (rx, as S3DeleteObjectOperation calls it), a copy in the bucket (c), an upload (ra the content, P its type, ri),
	/// a multipart upload (rc starts it, c(data) and E send a part, a completes it with the parts listed) and hu/Dispose.
	/// The canned ACL (H) goes with the uploads, the local host (a) and the redirects (x) with the HTTP handler; the
	/// proxy SSL type (dC) changes nothing and a client-side encryption password (V) is refused. A server certificate is
	/// judged by WriteData, S3Connection's certificate event.
	/// </summary>
	internal partial class ConnectionBase : ProtocolClientBase
	{
		private string accessKey = "", secretKey = "", bucket = "", region = "", range = "", otherHeaders = "", contentType = "";
		private string prefix = "", marker = "";
		private int serviceProvider, acl = 4;
		private bool useSsl = true, virtualHosting = true;
		private Stream uploadSource;
		private byte[] partData;
		private readonly List<S3Object> objects = new List<S3Object>();
		private readonly List<string> prefixes = new List<string>();
		private AmazonS3Client client;

		public virtual void Log3(int level, string message, string details)
		{
			if (callbacks != null)
			{
				callbacks.Ub(level, message, details);
			}
		}
		public virtual void WriteData(byte[] data, string errorCode, string errorMessage, string property, bool[] flags) { }

		protected override void OnServerCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept) { WriteData(certificate, subject, issuer, status, accept); }

		/// <summary>The SDK's HTTP client over the client's handler (proxy or firewall, certificates, local address, redirects).</summary>
		private sealed class HandlerFactory : HttpClientFactory
		{
			private readonly ConnectionBase owner;
			public HandlerFactory(ConnectionBase owner) { this.owner = owner; }
			public override System.Net.Http.HttpClient CreateHttpClient(IClientConfig clientConfig) { return new System.Net.Http.HttpClient(owner.CreateHandler()); }
		}

		public string dd(string setting) { return AddOption(setting); }
		public void r(string value) { accessKey = value ?? ""; }
		public void rQ(string value) { secretKey = value ?? ""; }
		public void rd(int provider) { serviceProvider = provider; }
		public void rs(string value) { region = value ?? ""; }
		public void rG(bool ssl) { useSsl = ssl; }
		public void rJ(bool value) { virtualHosting = value; }
		public void rV(int seconds) { timeoutSeconds = seconds; }
		public void o(string value) { bucket = value ?? ""; }
		public string o() { return otherHeaders; }
		public void rN(string headers) { otherHeaders = headers ?? ""; }
		/// <summary>The client-side encryption of the objects with a password: its format is told by no caller, so it is refused.</summary>
		public void V(string password) { throw new MelmeTro.MIRORELException("S3", "The EncryptionPassword of the S3 client is not supported."); }
		private IDriverLogSink events;
		private readonly IHttpCallbacks callbacks;

		public ConnectionBase() { }

		/// <summary>A client whose log lines go to the operation's log event (Ub).</summary>
		public ConnectionBase(IHttpCallbacks callbacks) { this.callbacks = callbacks; }

		/// <summary>The listener of the client's events (the listing's buckets and objects, a download's data).</summary>
		public void N(IDriverLogSink listener) { events = listener; transferListener = listener; }

		public void wA(int type, string store, string password, string subject) { SetServerCertificate(type, store, password, subject); }
		public void N() { SetProxy("", 0); proxyUser = proxyPassword = ""; }
		public void ro(string server) { proxyServer = server ?? ""; }
		public void rH(int port) { proxyPort = port; }
		public void dp(string user) { proxyUser = user ?? ""; }
		public void dX(string password) { proxyPassword = password ?? ""; }
		/// <summary>The proxy's SSL type (SetProxyType's): .NET's proxy tunnels https requests itself, so it changes nothing.</summary>
		public void dC(int type) { SetProxyType(type); }
		public void dR() { ClearFirewall(); }
		public void dR(int type) { SetFirewallType(type); }
		public int D() { return firewallType; }
		public void dv(string host) { SetFirewallHost(host); }
		public void ds(int port) { SetFirewallPort(port); }
		public void df(string user) { SetFirewallUser(user); }
		public void dA(string password) { SetFirewallPassword(password); }
		public void dI(string file) { LoadCertificateFile(file); }
		public void dI(byte[] certificate) { LoadCertificateBytes(certificate); }
		public void a(string host) { localHost = host ?? ""; }
		public void x(int value) { followRedirects = value != 0; }
		public void H(int cannedAcl) { acl = cannedAcl; }
		public void rb(string value) { range = value ?? ""; }
		public void k(string value) { prefix = value ?? ""; objects.Clear(); prefixes.Clear(); marker = ""; }
		public void ra(Stream content) { uploadSource = content; }
		public void P(string value) { contentType = value ?? ""; }
		public void c(byte[] data) { partData = data; }

		private AmazonS3Client Client()
		{
			if (client != null)
			{
				return client;
			}
			AmazonS3Config config = new AmazonS3Config();
			string url = Option("URL", "");
			if (serviceProvider == 3)
			{
				url = "https://storage.googleapis.com";
			}
			else if (serviceProvider == 8)
			{
				url = "https://" + Option("OracleNamespace", "") + ".compat.objectstorage." + (StringUtil2.Tk(region) ? "us-ashburn-1" : region) + ".oraclecloud.com";
			}
			if ((serviceProvider == 255 || serviceProvider == 7 || serviceProvider == 3 || serviceProvider == 8) && !StringUtil2.Tk(url))
			{
				config.ServiceURL = url;
				config.ForcePathStyle = !virtualHosting;
				if (!StringUtil2.Tk(region))
				{
					config.AuthenticationRegion = region;
				}
			}
			else if (!StringUtil2.Tk(region))
			{
				config.RegionEndpoint = Amazon.RegionEndpoint.GetBySystemName(region);
			}
			config.UseHttp = !useSsl;
			config.Timeout = TimeSpan.FromSeconds(timeoutSeconds <= 0 ? 60 : timeoutSeconds);
			config.HttpClientFactory = new HandlerFactory(this);
			string token = Option("SessionToken", "");
			AWSCredentials credentials = RoleCredentials() ? new InstanceProfileAWSCredentials() : StringUtil2.Tk(token) ? new BasicAWSCredentials(accessKey, secretKey) : new SessionAWSCredentials(accessKey, secretKey, token);
			client = new AmazonS3Client(credentials, config);
			return client;
		}

		/// <summary>Waits for a call; its answer's status is told as a log line (Log3, the client's log event).</summary>
		private T Run<T>(System.Threading.Tasks.Task<T> call)
		{
			try
			{
				T result = call.GetAwaiter().GetResult();
				AmazonWebServiceResponse answer = result as AmazonWebServiceResponse;
				if (answer != null)
				{
					Log3(2, (int)answer.HttpStatusCode + " " + typeof(T).Name.Replace("Response", ""), "Info");
				}
				return result;
			}
			catch (AmazonS3Exception ex)
			{
				throw new MelmeTro.MIRORELException(((int)ex.StatusCode).ToString(), "HTTP protocol error. " + (int)ex.StatusCode + " " + ex.Message, ex);
			}
		}

		private S3CannedACL CannedAcl()
		{
			switch (acl)
			{
				case 0: return S3CannedACL.Private;
				case 1: return S3CannedACL.PublicRead;
				case 2: return S3CannedACL.PublicReadWrite;
				case 3: return S3CannedACL.AuthenticatedRead;
				default: return null;
			}
		}

		/// <summary>Reads an object into the listener's transfer events (the range "bytes=a-b" or "a-b" when set).</summary>
		public void rU(string path)
		{
			interrupted = false;
			if (ReadObject(path))
			{
				return;
			}
			GetObjectRequest request = new GetObjectRequest { BucketName = bucket, Key = path };
			if (!StringUtil2.Tk(range))
			{
				string[] bounds = range.Replace("bytes=", "").Split('-');
				request.ByteRange = bounds.Length > 1 && bounds[1].Length > 0 ? new ByteRange(long.Parse(bounds[0]), long.Parse(bounds[1])) : new ByteRange("bytes=" + bounds[0] + "-");
			}
			using (GetObjectResponse response = Run(Client().GetObjectAsync(request)))
			{
				TransferDown(response.ResponseStream, bucket, path, response.ContentLength);
			}
		}

		/// <summary>Lists the next page of objects and folders under the prefix ("/" delimited).</summary>
		public void hj()
		{
			ListObjectsV2Request request = new ListObjectsV2Request { BucketName = bucket, Prefix = prefix, Delimiter = "/" };
			int maxObjects = StringUtil2.kW(Option("MaxObjects", "-1"), -1);
			if (maxObjects > 0)
			{
				request.MaxKeys = maxObjects;
			}
			if (!StringUtil2.Tk(marker))
			{
				request.ContinuationToken = marker;
			}
			ListObjectsV2Response response = Run(Client().ListObjectsV2Async(request));
			if (response.S3Objects != null)
			{
				objects.AddRange(response.S3Objects);
			}
			if (response.CommonPrefixes != null)
			{
				foreach (string folder in response.CommonPrefixes)
				{
					objects.Add(new S3Object { Key = folder });
				}
			}
			if (events != null)
			{
				foreach (S3Object item in response.S3Objects ?? new List<S3Object>())
				{
					events.SetObjectOutput(bucket, item.Key, item.LastModified.HasValue ? item.LastModified.Value.ToUniversalTime().ToString("o") : "", item.Size ?? 0, item.ETag, item.Owner == null ? null : item.Owner.Id, item.Owner == null ? null : item.Owner.DisplayName, null, null, true, false);
				}
				foreach (string folder in response.CommonPrefixes ?? new List<string>())
				{
					events.OnPrefix(bucket, folder);
				}
			}
			marker = response.IsTruncated == true ? response.NextContinuationToken : "";
		}

		public string W() { return marker; }
		public int j() { return objects.Count; }
		public string Z(int index) { return objects[index].Key; }
		public string F(int index) { return objects[index].LastModified.HasValue ? objects[index].LastModified.Value.ToUniversalTime().ToString("o") : ""; }

		/// <summary>Deletes an object (S3DeleteObjectOperation: its output "Object Deleted"; S3Storage's fourth call).</summary>
		public void rx(string path) { Run(Client().DeleteObjectAsync(bucket, path)); }

		/// <summary>Copies an object of the bucket (a target bucket when given) to a key.</summary>
		public void c(string source, string targetBucket, string target)
		{
			CopyObjectRequest request = new CopyObjectRequest { SourceBucket = bucket, SourceKey = source, DestinationBucket = StringUtil2.Tk(targetBucket) ? bucket : targetBucket, DestinationKey = target };
			Run(Client().CopyObjectAsync(request));
		}

		/// <summary>Uploads the content set by ra to a key, with its content type and the canned ACL.</summary>
		public void ri(string path)
		{
			if (WriteObject(path))
			{
				return;
			}
			PutObjectRequest request = new PutObjectRequest { BucketName = bucket, Key = path, InputStream = uploadSource, AutoCloseStream = false };
			if (!StringUtil2.Tk(contentType)) { request.ContentType = contentType; }
			if (CannedAcl() != null) { request.CannedACL = CannedAcl(); }
			AddOtherHeaders(request.Headers);
			if (StringUtil2.kd(Option("UseServerSideEncryption", "false"), false)) { request.ServerSideEncryptionMethod = ServerSideEncryptionMethod.AES256; }
			Run(Client().PutObjectAsync(request));
		}

		/// <summary>The other headers (rN: "name: value" lines, S3Connection's server-side encryption headers) on an upload.</summary>
		private void AddOtherHeaders(HeadersCollection headers)
		{
			foreach (string line in otherHeaders.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				int colon = line.IndexOf(':');
				if (colon > 0)
				{
					headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
				}
			}
		}

		/// <summary>Starts a multipart upload of a key and gives its upload id.</summary>
		public string rc(string path)
		{
			InitiateMultipartUploadRequest request = new InitiateMultipartUploadRequest { BucketName = bucket, Key = path };
			AddOtherHeaders(request.Headers);
			if (!StringUtil2.Tk(contentType)) { request.ContentType = contentType; }
			return Run(Client().InitiateMultipartUploadAsync(request)).UploadId;
		}

		/// <summary>Sends the part set by c(data) as the given part of a multipart upload.</summary>
		public void E(string path, int partNumber, string uploadId)
		{
			using (MemoryStream data = new MemoryStream(partData ?? new byte[0]))
			{
				Run(Client().UploadPartAsync(new UploadPartRequest { BucketName = bucket, Key = path, UploadId = uploadId, PartNumber = partNumber, InputStream = data }));
			}
		}

		/// <summary>Completes a multipart upload with the parts the store holds for it.</summary>
		public void a(string path, string uploadId)
		{
			ListPartsResponse parts = Run(Client().ListPartsAsync(new ListPartsRequest { BucketName = bucket, Key = path, UploadId = uploadId }));
			CompleteMultipartUploadRequest request = new CompleteMultipartUploadRequest { BucketName = bucket, Key = path, UploadId = uploadId };
			foreach (PartDetail part in parts.Parts ?? new List<PartDetail>())
			{
				request.PartETags.Add(new PartETag(part.PartNumber ?? 0, part.ETag));
			}
			Run(Client().CompleteMultipartUploadAsync(request));
		}

		/// <summary>Lists the account's buckets, each told to the listener (SetBucketOutput: name, creation time).</summary>
		public void hW()
		{
			ListBucketsResponse response = Run(Client().ListBucketsAsync(new ListBucketsRequest()));
			foreach (S3Bucket item in response.Buckets ?? new List<S3Bucket>())
			{
				if (events != null)
				{
					events.SetBucketOutput(item.BucketName, item.CreationDate.HasValue ? item.CreationDate.Value.ToUniversalTime().ToString("o") : null, response.Owner == null ? null : response.Owner.Id, response.Owner == null ? null : response.Owner.DisplayName);
				}
			}
		}

		/// <summary>Whether the bucket set by o is there (ListBucketsOperation2 outputs a named bucket only then).</summary>
		public bool k()
		{
			try
			{
				Run(Client().GetBucketLocationAsync(new GetBucketLocationRequest { BucketName = bucket }));
				return true;
			}
			catch (MelmeTro.MIRORELException ex) when (ex.GetCode() == "404")
			{
				return false;
			}
		}

		/// <summary>Makes the bucket set by o (S3CreateBucketOperation), with the canned ACL.</summary>
		public void r()
		{
			PutBucketRequest request = new PutBucketRequest { BucketName = bucket };
			if (CannedAcl() != null) { request.CannedACL = CannedAcl(); }
			Run(Client().PutBucketAsync(request));
		}

		/// <summary>Deletes the bucket set by o (S3DeleteBucketOperation).</summary>
		public void Z() { Run(Client().DeleteBucketAsync(new DeleteBucketRequest { BucketName = bucket })); }

		/// <summary>
		/// A presigned GET URL of an object, valid for the given seconds (GetObjectUrlOperation), with the response
		/// overrides set as settings (ResponseContentType, ResponseContentLanguage, ResponseExpires, ResponseCacheControl,
		/// ResponseContentDisposition, ResponseContentEncoding).
		/// </summary>
		public string g(string key, int seconds)
		{
			GetPreSignedUrlRequest request = new GetPreSignedUrlRequest { BucketName = bucket, Key = key, Verb = HttpVerb.GET, Expires = DateTime.UtcNow.AddSeconds(seconds) };
			ResponseHeaderOverrides overrides = request.ResponseHeaderOverrides;
			string value = Option("ResponseContentType", "");
			if (value.Length > 0) { overrides.ContentType = value; }
			value = Option("ResponseContentLanguage", "");
			if (value.Length > 0) { overrides.ContentLanguage = value; }
			value = Option("ResponseExpires", "");
			if (value.Length > 0) { overrides.Expires = value; }
			value = Option("ResponseCacheControl", "");
			if (value.Length > 0) { overrides.CacheControl = value; }
			value = Option("ResponseContentDisposition", "");
			if (value.Length > 0) { overrides.ContentDisposition = value; }
			value = Option("ResponseContentEncoding", "");
			if (value.Length > 0) { overrides.ContentEncoding = value; }
			return Client().GetPreSignedURL(request);
		}

		/// <summary>Stops the transfers: the client is let go.</summary>
		public void hu() { interrupted = true; Dispose(); }

		public void Dispose()
		{
			if (client != null)
			{
				client.Dispose();
				client = null;
			}
		}
	}
}
