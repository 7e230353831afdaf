/*
 * Creates the S3 bucket named by the Bucket input and reports it in the context. Exec stores the
 * context for the callbacks, builds a ConnectionBase, applies SSL settings through
 * ConfigureClient, registers itself as log sink, then sets the access policy, the bucket name and
 * the connection settings before calling r. Error, message, progress and data-chunk callbacks
 * forward to S3RequestConfigurator logging; the other callbacks do nothing.
 */
using MelmeTro;
using System;

namespace OAuthClient
{
	/// <include file='XmlDocs/S3_CreateBucketOperation.xml' path='docs/CreateBucketOperation/Class/*'/>
	internal partial class S3CreateBucketOperation : S3OperationBase, MIRORELOperation, IHttpCallbacks, IDriverLogSink
	{
		/// <summary>
		/// Set at the start of Exec and used by every logging callback, so those callbacks need
		/// Exec to have stored it first.
		/// </summary>
		private MIRORELContext operationContext;

		/// <include file='XmlDocs/S3_CreateBucketOperation.xml' path='docs/Info/Method/*'/>
		public string Info()
		{
			return "";
		}

		/// <include file='XmlDocs/S3_CreateBucketOperation.xml' path='docs/Exec/Method/*'/>
		public void Exec(MIRORELContext context)
		{
			operationContext = context;
			string bucket = context.GetInput("Bucket");
			ConnectionBase client = new ConnectionBase();
			// When V holds, Eh is applied to the context and the client is switched to the
			// platform HTTP client before any other configuration.
			if (StringUtil2.V())
			{
				StringUtil2.Eh(context, null);
				client.dd("UsePlatformHTTPClient=true");
			}
			try
			{
				ConfigureClient(context, client);
			}
			catch (Exception ex)
			{
				// SSL configuration failures are rewrapped under the S3CreateBucket name.
				throw new MIRORELException("S3CreateBucket", StringUtil2.wZ(ex));
			}
			client.N((IDriverLogSink) this);
			// Among the S3 operations here only bucket creation applies an access policy, and it
			// does so before credentials and network settings are applied.
			S3RequestConfigurator.ApplyAccessPolicy(context, client);
			client.o(bucket);
			S3RequestConfigurator.Configure(context, client);
			client.r();
			context.SetOutput("Bucket", bucket);
			context.PushItem("Bucket Created", "Bucket " + bucket + " created.");
		}

		public void SetBucketOutput(string a, string b, string c, string d)
		{
		}

		public void OnPhase(int phase)
		{
		}

		public void AddMessage(int code, string message)
		{
			// Errors are only logged; unlike in the delete-object operation they are not stored
			// and do not make Exec throw.
			S3RequestConfigurator.LogMessage(operationContext, -1, 1, "Error: " + code, message);
		}

		public void OnHeaders(int a, int b, bool[] c)
		{
		}

		public void OnStatusText(string a, string b)
		{
		}

		public void OnMessage(int code, string text, string label)
		{
			S3RequestConfigurator.LogMessage(operationContext, -1, 2, label, text);
		}

		public void OnDebug(string a, string b)
		{
		}

		public void SetObjectOutput(string a, string b, string c, long d, string e, string f, string g, string h, string i, bool j, bool k)
		{
		}

		public void OnObjectInfo(int a, string b, string c, long d, string e, string f, string g)
		{
		}

		public void OnPrefix(string a, string b)
		{
		}

		public void OnProgressBytes(int a, long b, long c, int d)
		{
		}

		/// <summary>
		/// new hides the inherited method of the same signature and simply forwards to it.
		/// </summary>
		public new void OnSslCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			base.OnSslCertificate(certificate, subject, issuer, status, accept);
		}

		public void OnLogMessage(string message)
		{
		}

		public void OnProgress(int direction)
		{
			// direction 0 is labelled as request and any other value as response; LogMessage drops
			// the entry when the matching hiding input is set.
			S3RequestConfigurator.LogMessage(operationContext, direction, 1, (direction == 0 ? "S3 Request" : "S3 Response"), "Creating bucket.");
		}

		public void OnDataChunk(int direction, long position, int length, byte[] data)
		{
			S3RequestConfigurator.LogBytes(operationContext, direction, 3, (direction == 0 ? "S3 Request" : "S3 Response"), data);
		}
	}
}
