/*
 * Deletes the bucket named by the Bucket input using the same client setup as the other S3
 * operations, without an access policy, then sets the Bucket and success outputs. It registers
 * itself as log sink, but its only callbacks are the empty ones inherited from S3OperationBase.
 */
using MelmeTro;
using System;

namespace OAuthClient
{
	/// <include file='XmlDocs/DeleteBucketOperation.xml' path='docs/DeleteBucketOperation/Class/*'/>
	internal class S3DeleteBucketOperation : S3OperationBase, MIRORELOperation
	{

		/// <include file='XmlDocs/DeleteBucketOperation.xml' path='docs/Info/Method/*'/>
		public string Info()
		{
			return "";
		}

		/// <include file='XmlDocs/DeleteBucketOperation.xml' path='docs/Exec/Method/*'/>
		public void Exec(MIRORELContext context)
		{
			string bucket = context.GetInput("Bucket");
			ConnectionBase client = new ConnectionBase();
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
				throw new MIRORELException("S3DeleteBucket", StringUtil2.wZ(ex));
			}
			client.N((IDriverLogSink) this);
			client.o(bucket);
			S3RequestConfigurator.Configure(context, client);
			client.Z();
			// Outputs are written only after Z returns without throwing.
			context.SetOutput("Bucket", bucket);
			context.SetOutput("success", "true");
			context.PushItem("Bucket Deleted", "Bucket " + bucket + " deleted.");
		}
	}
}
