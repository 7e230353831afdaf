/*
 * Deletes one object, named by the Object input, from the bucket named by the Bucket input, and
 * turns an error reported through a callback into an exception. Exec stores the context,
 * configures the client as the other S3 operations do, then calls rx with the object name.
 * AddMessage records the code and message reported during the call; if both are set, Exec throws
 * before writing the Bucket, Object and success outputs. The other callbacks either log through
 * S3RequestConfigurator or do nothing.
 */
using MelmeTro;
using System;

namespace OAuthClient
{
	/// <include file='XmlDocs/S3_DeleteObjectOperation.xml' path='docs/DeleteObjectOperation/Class/*'/>
	internal partial class S3DeleteObjectOperation : S3OperationBase, MIRORELOperation, IHttpCallbacks, IDriverLogSink
	{
		/// <summary>
		/// Set only by AddMessage, together with errorCode declared at the end of the class.
		/// </summary>
		private string errorMessage;
		private MIRORELContext operationContext;

		/// <include file='XmlDocs/S3_DeleteObjectOperation.xml' path='docs/Info/Method/*'/>
		public string Info()
		{
			return "";
		}

		/// <include file='XmlDocs/S3_DeleteObjectOperation.xml' path='docs/Exec/Method/*'/>
		public void Exec(MIRORELContext context)
		{
			operationContext = context;
			string bucket = context.GetInput("Bucket");
			string objectName = context.GetInput("Object");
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
				throw new MIRORELException("S3DeleteObject", StringUtil2.wZ(ex));
			}
			client.N((IDriverLogSink) this);
			client.o(bucket);
			S3RequestConfigurator.Configure(context, client);
			client.rx(objectName);
			// Both conditions are needed: a code with a null message does not throw. For
			// AddMessage(404, "Not Found") the exception text is "404: Not Found".
			if (errorCode != -1 && errorMessage != null)
			{
				throw new TimeParseException(errorCode + ": " + errorMessage);
			}
			context.SetOutput("Bucket", bucket);
			context.SetOutput("Object", objectName);
			context.SetOutput("success", "true");
			context.PushItem("Object Deleted", "Object " + objectName + " in bucket " + bucket + " deleted.");
		}

		public void SetBucketOutput(string a, string b, string c, string d)
		{
		}

		public void OnPhase(int phase)
		{
		}

		public void AddMessage(int code, string message)
		{
			// The latest report replaces any earlier one, so only the last code and message reach
			// Exec.
			errorCode = code;
			errorMessage = message;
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

		public void OnLogMessage(string message)
		{
		}

		public void OnProgress(int direction)
		{
			// direction 0 is labelled as request and any other value as response; the hiding
			// inputs are applied in LogMessage.
			S3RequestConfigurator.LogMessage(operationContext, direction, 1, (direction == 0 ? "S3 Request" : "S3 Response"), "Deleting object.");
		}

		public void OnDataChunk(int direction, long position, int length, byte[] data)
		{
			S3RequestConfigurator.LogBytes(operationContext, direction, 3, (direction == 0 ? "S3 Request" : "S3 Response"), data);
		}
		/// <summary>
		/// -1 means no error was reported; Exec compares against this value.
		/// </summary>
		private int errorCode = -1;
	}
}
