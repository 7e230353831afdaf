/*
 * Wraps an AS2 sender (the As2Sender base) around an FtpClient. Configuration calls and named
 * settings are routed either to the base or to the client. Events reported through the Forward
 * methods are passed to an optional IAsyncSessionListener. The base receives a NullCallbackSink
 * rather than this object. ResetConnection builds a new client, so any setting applied to the old
 * client has to be applied again after a reset.
 */
using System;
using System.Text;
using System.Resources;
using System.Security;
using System.Threading;
using System.Security.Cryptography.X509Certificates;

namespace DataAccess
{
	sealed internal partial class AsyncSessionConnector : As2Sender, ClientEventSink, ICallbackSink
	{
		/// <summary>
		/// Replaced by ResetConnection; every setting aimed at the FTP side lives on this object
		/// and not on the base.
		/// </summary>
		private FtpClient ftpClient;
		/// <summary>
		/// Stays null when the constructor's source is not an IAsyncSessionListener, and every
		/// Forward method then does nothing.
		/// </summary>
		private IAsyncSessionListener listener;
		/// <summary>
		/// Read and written only through the CalculateProcessingPercentDone setting.
		/// </summary>
		private bool calculatePercentDone;
		private bool loggedOn;
		/// <summary>
		/// Read and written only through the LogonAfterProcessing setting.
		/// </summary>
		private bool logonAfterProcessing;
		
		public AsyncSessionConnector(object listenerSource, object sync) : base(new NullCallbackSink(), sync)
		{
			base.SetAs2Version("1.0");
			// Created before the try block so that the SetTimeout call inside it finds a non-null
			// client.
			this.ftpClient = new FtpClient(this, sync);
			
			// Any exception from the initial transfer type, retry count or timeout is discarded,
			// so construction completes; values applied before the failing call stay in place.
			try
			{
				this.ftpClient.SetTransferType(2);
				this.ftpClient.SetRetries(3);
				SetTimeout(((ConnectionBase) this).DefaultTimeout);
			}
			catch (System.Exception )
			{
			}
			// A source of any other type, or null, leaves listener null.
			if (listenerSource is IAsyncSessionListener)
			{
				this.listener = (IAsyncSessionListener) listenerSource;
			}
		}
		
		/// <summary>
		/// Unmatched option names fall through to the FTP client. LogOptions and LogDebug go to the
		/// base, whose result is returned.
		/// </summary>
		protected internal override System.String ProcessSetting(SettingRequest request)
		{
			// Set requests leave this empty, so a successful set returns an empty string.
			System.String result = "";
			if (request.Matches("LogFilename"))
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
			else if (request.Matches("CalculateProcessingPercentDone"))
			{
				if (request.IsGet())
				{
					// Concatenating a bool gives its ToString text, True or False, the same text
					// the LogonAfterProcessing branch returns explicitly.
					return this.calculatePercentDone + "";
				}
				else
				{
					this.calculatePercentDone = request.GetBool();
				}
			}
			else if (request.Matches("LogonAfterProcessing"))
			{
				if (request.IsGet())
				{
					if (this.logonAfterProcessing)
						return "True";
					else
						return "False";
				}
				else
				{
					this.logonAfterProcessing = request.GetBool();
				}
			}
			else if (request.Matches("Timeout"))
			{
				if (request.IsGet())
				{
					// Read from the client, so this also reflects values passed to SetTimeout.
					return this.ftpClient.GetTimeout() + "";
				}
				else
				{
					this.ftpClient.SetTimeout(request.GetInt());
				}
			}
			else if (request.Matches("MaskSensitive"))
			{
				if (request.IsGet())
				{
					return this.ftpClient.GetMaskSensitive() + "";
				}
				else
				{
					this.ftpClient.SetMaskSensitive(request.GetBool());
				}
			}
			else if (request.Matches("LogOptions") || request.Matches("LogDebug"))
			{
				result = base.ProcessSetting(request);
			}
			else
			{
				result = this.ftpClient.ApplySetting(request);
			}
			return result;
		}
		
		protected internal override void  InitReservedHeaders()
		{
			// Assigned before base.InitReservedHeaders runs, so the base call already has the AS3
			// names in place.
			base.As2FromHeaderName = "AS3-From";
			base.As2ToHeaderName = "AS3-To";
			base.As2VersionHeaderName = "AS3-Version";
			base.InitReservedHeaders();
		}
		
		public void  SetVersion(System.String value)
		{
			this.SetAs2Version(value);
		}
		
		public void  SetLogOptions(System.String value)
		{
			// Stores the value as the base's AS2 From value.
			base.SetAs2From(value);
		}
		
		public void  SetRootPath(System.String value)
		{
			// Stores the value as the AS2 To value.
			this.SetAs2To(value);
		}
		
		public void  ForwardEvent(System.String name, int code, System.String message)
		{
			if (this.listener != null)
			{
				this.listener.OnEvent(name, code, message);
			}
		}
		
		public override void  ForwardWarning(int code, System.String message)
		{
			if (this.listener != null)
			{
				this.listener.OnWarning(code, message);
			}
		}
		
		public void  SendCommandText(System.String value)
		{
			// Sets the client's remote directory.
			this.ftpClient.SetRemoteDirectory(value);
		}
		
		public override void  ResetConnection()
		{
			// The base is reset first. Then the version returns to 1.0 and a new client replaces
			// the old one, so user name, password, URL, certificate and retries set earlier must
			// be applied again.
			base.ResetConnection();
			SetAs2Version("1.0");
			loggedOn = false;
			this.ftpClient = new FtpClient(this, syncRoot);
			// Same setup as the constructor, with failures discarded the same way.
			try
			{
				this.ftpClient.SetTransferType(2);
				this.ftpClient.SetRetries(3);
				SetTimeout(((ConnectionBase) this).DefaultTimeout);
			}
			catch (System.Exception )
			{
			}
		}
		
		public void  SetUsername(System.String value)
		{
			this.ftpClient.SetUserName(value);
		}
		
		public void  SetDomainName(System.String value)
		{
			// Passes the value to the client as its password.
			this.ftpClient.SetPassword(value);
		}
		
		public override System.String GetNameText()
		{
			System.String result = null;
			result = this.ftpClient.GetNameText();
			return result;
		}
		
		public override void  SetRoot(System.String value)
		{
			this.ftpClient.SetUrl(value);
		}
		
		public override void  SetTimeout(int value)
		{
			// Without a client the call is ignored rather than throwing.
			if (this.ftpClient != null)
			{
				this.ftpClient.SetTimeout(value);
			}
		}
		
		public override void  SetCalculateFlag(bool value)
		{
			// Applied to both the base and the client, so both use the same flag.
			base.SetCalculateFlag(value);
			if (this.ftpClient != null)
			{
				this.ftpClient.SetCalculateFlag(value);
			}
		}
		
		public void  ForwardTransfer(System.String name, System.String path, bool isDirectory, long  size, System.String details)
		{
			if (this.listener != null)
			{
				this.listener.OnTransfer(name, path, isDirectory, size, details);
			}
		}
		
		public void  ForwardProgressEnd(int value)
		{
			if (this.listener != null)
			{
				this.listener.OnProgressEnd(value);
			}
		}
		
		public void  ForwardMessage(int code, System.String message)
		{
			if (this.listener != null)
			{
				this.listener.OnMessage(code, message);
			}
		}
		
		public void  ForwardProgressStart(int value)
		{
			if (this.listener != null)
			{
				this.listener.OnProgressStart(value);
			}
		}
		
		public void  ForwardBlockRead(int direction, long  position, int length, byte[] data)
		{
			if (this.listener != null)
			{
				this.listener.OnBlockRead(direction, position, length, data);
			}
		}
		
		public void  LogSslParameters(System.String value)
		{
			if (this.listener != null)
			{
				this.listener.OnSslParameters(value);
			}
		}
		
		public void  ForwardHash(byte[] data, System.String first, System.String second, System.String third, bool[] flags)
		{
			if (this.listener != null)
			{
				this.listener.OnHash(data, first, second, third, flags);
			}
		}
		
		public override void  ForwardPayloadLog(System.String name, byte[] data)
		{
			if (this.listener != null)
			{
				this.listener.OnPayloadLog(name, data);
			}
		}
		
		public void  SetLogging(bool value)
		{
			if (this.ftpClient != null)
			{
				// Sets the client's passive mode from the value.
				this.ftpClient.SetPassiveMode(value);
			}
		}
		
		public void  ApplyOptions(CertificateHandle certificate)
		{
			this.ftpClient.SetCertificate(certificate);
		}
		
		public void  SetRetries(int value)
		{
			this.ftpClient.SetRetries(value);
		}
	}
}
