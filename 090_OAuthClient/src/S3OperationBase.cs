/*
 * Base class for the S3 operations. ConfigureClient takes the connection from the operation
 * context, applies its SSL settings to the client, takes the connection's SSL validator, turns on
 * SSLIncludeCertChain, and stores client and context in the sslValidator, state and context fields
 * inherited from CertificateValidator. The other members are empty IDriverLogSink handlers that
 * subclasses can hide with their own.
 */
using MelmeTro;

namespace OAuthClient
{
	/// <include file='XmlDocs/S3_Operation.xml' path='docs/S3_Operation/Class/*'/>
	internal class S3OperationBase : CertificateValidator, IDriverLogSink
	{
		protected internal void ConfigureClient(MIRORELContext operationContext, DAm client)
		{
			// The context must hold the connection under the key "connection", and it must also be
			// an IDataConnection for the validator lookup.
			IConnection connection = (IConnection) operationContext.GetObject("connection");
			SslConfigurator.ApplyFromConnection(client, connection);
			sslValidator = SslConfigurator.GetValidatorFromConnection((EvdeFen.Sql.IDataConnection) connection);
			client.dd("SSLIncludeCertChain=true");
			state = client;
			context = operationContext;
		}

		public void SetBucketOutput(string a, string b, string c, string d)
		{
		}

		public void OnHeaders(int a, int b, bool[] c)
		{
		}

		public void OnMessage(int a, string b, string c)
		{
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

		public void OnDataChunk(int a, long b, int c, byte[] d)
		{
		}
	}
}
