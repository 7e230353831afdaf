/*
 * Wraps an AS2 receiver (the AS2Receiver base) around an FtpClient held in Engine. Setters and
 * named options are sent to the base or to Engine. Events reported through the Notify and
 * ReportEvent methods go to an optional ISessionListener. Both the constructor and ResetState
 * build a new Engine with passive mode on and transfer type 2, and set the three AS3 header names
 * on the base. SetRequestSource can replace the listener later.
 */
using System;
using System.Text;
using System.Resources;
using System.Threading;
using System.Security.Cryptography.X509Certificates;

namespace DataAccess
{
	sealed internal partial class SessionConnector : AS2Receiver, ClientEventSink, ICallbackSink
	{
		/// <summary>
		/// Returned by IsAsyncMdn; ProcessAndRespond sets it to false once base processing
		/// finishes.
		/// </summary>
		private bool asyncMdn;
		/// <summary>
		/// Internal rather than private and replaced by ResetState, so a reference taken from
		/// outside points to the old client after a reset.
		/// </summary>
		internal FtpClient Engine;
		/// <summary>
		/// Null unless a source implementing ISessionListener was given; every Notify and
		/// ReportEvent method checks it.
		/// </summary>
		private ISessionListener listener;
		
		public SessionConnector(object listenerSource, object sync) : base(new NullCallbackSink(), sync)
		{
			if (listenerSource is ISessionListener)
			{
				this.listener = (ISessionListener) listenerSource;
			}
			this.Engine = new FtpClient(this, sync);
			// Only EdiException is caught here; any other exception thrown by these calls leaves
			// the constructor.
			try
			{
				this.Engine.SetPassiveMode(true);
				this.Engine.SetTransferType(2);
			}
			catch (EdiException)
			{
			}
			// These set the AS3 header names on the base after the client setup.
			base.headerAs2From = "AS3-From";
			base.headerAs2To = "AS3-To";
			base.headerAs2Version = "AS3-Version";
		}
		
		public override void SetRequestSource(object source)
		{
			// A source of another type keeps the current listener, yet the base still receives the
			// source.
			if (source is ISessionListener)
			{
				this.listener = (ISessionListener) source;
			}
			base.SetRequestSource(source);
		}
		
		protected internal override bool IsAsyncMdn()
		{
			bool result = false;
			result = this.asyncMdn;
			return result;
		}
		
		public override void SetHttpClientSetting(System.String value)
		{
			this.Engine.SetClientSetting(value);
		}
		
		public override System.String GetHttpClientSetting()
		{
			System.String result = null;
			result = this.Engine.GetClientSetting();
			return result;
		}
		
		public void  SetTargetName(System.String value)
		{
			this.targetName = value;
		}
		
		public override void  ProcessAndRespond()
		{
			base.ProcessAndRespond();
			// Cleared after the base call, so IsAsyncMdn reports false once processing returns
			// normally; if the base throws, the field keeps its value.
			this.asyncMdn = false;
		}
		
		public void  SetTimeoutText(System.String value)
		{
			// Passes the value to the base as the AS2 version.
			base.SetAs2Version(value);
		}
		
		public void  ReportEvent(System.String name, int code, System.String message)
		{
			if (this.listener != null)
			{
				this.listener.OnEvent(name, code, message);
			}
		}
		
		public override void  ReportEvent(int code, System.String message)
		{
			if (this.listener != null)
			{
				this.listener.OnEvent(code, message);
			}
		}
		
		public void  SendCommand(System.String value)
		{
			// Sets Engine's remote directory.
			this.Engine.SetRemoteDirectory(value);
		}
		
		public override void  ResetState()
		{
			// The base reset runs first. Then Engine and the header names are rebuilt as in the
			// constructor, so settings made on the previous Engine are lost.
			base.ResetState();
			Engine = new FtpClient(this, syncRoot);
			try
			{
				this.Engine.SetPassiveMode(true);
				this.Engine.SetTransferType(2);
			}
			catch (EdiException )
			{
			}
			base.headerAs2From = "AS3-From";
			base.headerAs2To = "AS3-To";
			base.headerAs2Version = "AS3-Version";
		}
		
		protected internal override System.String GetOrSetOption(SettingRequest request)
		{
			// Stays empty for set requests, including sets of SignatureType and EncryptionType,
			// which have no set branch and change nothing.
			System.String result = "";
			if (request.Matches("SignatureType"))
			{
				if (request.IsGet())
				{
					return base.GetSignatureType();
				}
			}
			else if (request.Matches("EncryptionType"))
			{
				if (request.IsGet())
				{
					return this.GetEncryptionType();
				}
			}
			else if (request.Matches("UseIPv6"))
			{
				if (request.IsGet())
				{
					// Concatenating a bool gives True or False.
					return this.Engine.GetUseIPv6() + "";
				}
				else
				{
					this.Engine.SetUseIPv6(request.GetBool());
				}
			}
			else if (request.Matches("LogFilename"))
			{
				if (request.IsGet())
				{
					return base.GetLogFilename();
				}
				else
				{
					base.SetLogFilename(request.GetString());
				}
			}
			else if (request.Matches("Timeout"))
			{
				if (request.IsGet())
				{
					return this.Engine.GetTimeout() + "";
				}
				else
				{
					this.Engine.SetTimeout(request.GetInt());
				}
			}
			else if (request.Matches("MaskSensitive"))
			{
				if (request.IsGet())
				{
					return this.Engine.GetMaskSensitive() + "";
				}
				else
				{
					this.Engine.SetMaskSensitive(request.GetBool());
				}
			}
			else if (request.Matches("LogOptions") || request.Matches("LogDebug") || request.Matches("RequireEncrypt") || request.Matches("RequireSign"))
			{
				// These four are delegated to the base, and its answer is returned.
				result = base.GetOrSetOption(request);
			}
			else
			{
				// Unmatched names go to Engine, which returns its own result.
				result = this.Engine.ApplySetting(request);
			}
			return result;
		}
		
		internal override void  Shutdown()
		{
			// Stops Engine's transfer; base state is not touched here.
			this.Engine.StopTransfer();
		}
		
		public void  SetServer(System.String value)
		{
			// Passes the value to Engine as its user name.
			this.Engine.SetUserName(value);
		}
		
		public void  SetDomain(System.String value)
		{
			// Passes the value to Engine as its password.
			this.Engine.SetPassword(value);
		}
		
		public void  SetRoot(System.String value)
		{
			this.Engine.SetUrl(value);
		}
		
		public void  SetTimeout(int value)
		{
			this.Engine.SetTimeout(value);
		}
		
		public void  NotifyTransfer(System.String name, System.String path, bool isDirectory, long  size, System.String details)
		{
			if (this.listener != null)
			{
				this.listener.OnTransfer(name, path, isDirectory, size, details);
			}
		}
		
		public void  NotifyChunk(int value)
		{
			if (this.listener != null)
			{
				this.listener.OnChunk(value);
			}
		}
		
		public override void  NotifyFile(System.String name, byte[] data)
		{
			if (this.listener != null)
			{
				this.listener.OnFile(name, data);
			}
		}
		
		public void  NotifyMessage(int code, System.String message)
		{
			if (this.listener != null)
			{
				this.listener.OnMessage(code, message);
			}
		}
		
		public void  NotifyStatus(int value)
		{
			if (this.listener != null)
			{
				this.listener.OnStatus(value);
			}
		}
		
		public void  NotifyData(int direction, long  position, int length, byte[] data)
		{
			if (this.listener != null)
			{
				this.listener.OnData(direction, position, length, data);
			}
		}
		
		/// <summary>
		/// Overload with only a name; it calls the listener's one-argument OnFile.
		/// </summary>
		public void  NotifyFile(System.String name)
		{
			if (this.listener != null)
			{
				this.listener.OnFile(name);
			}
		}
		
		public void  NotifyHash(byte[] data, System.String first, System.String second, System.String third, bool[] flags)
		{
			if (this.listener != null)
			{
				this.listener.OnHash(data, first, second, third, flags);
			}
		}
		
		public void  SetLogging(bool value)
		{
			if (this.Engine != null)
			{
				// Sets Engine's passive mode from the value.
				this.Engine.SetPassiveMode(value);
			}
		}
		
		public void  ApplyOptions(CertificateHandle certificate)
		{
			this.Engine.SetCertificate(certificate);
		}
		
		public void  SetRetries(int value)
		{
			this.Engine.SetRetries(value);
		}
	}
}
