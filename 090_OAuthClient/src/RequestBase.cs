/*
 * Runs one HTTP request and turns its response into pipeline items. RunInner loads a
 * WebRequestBuilder from the input item, reusing one stored under "OpSettings", creates a response
 * handler for its dialect, prepares URL, headers, authorization and body, and sends. The processor
 * calls back here during the request. Headers may switch the charset, type-1 chunks are buffered
 * for error checks and decoded into characters that WriteChars forwards to the handler, and state
 * 1 finishes the handler. Failures raised inside callbacks are kept in lastError and thrown by
 * ThrowOnError once sending ends.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;
using System.IO;
using System.Linq;

namespace OAuthClient
{
	partial class RequestBase : TransformPipelineOperation, IResponseCallback, IOutputStream, ICharWriter, IItemReceiver, IContextSink, IContextReceiver
	{
		public HttpRequestProcessor requestClient = null;
		public HttpRequestSettings settings = null;
		public CsvOperationBase2 handler = null;

		/// <summary>
		/// Holds the first failure seen while loading settings or in a callback; OnChunkReceived
		/// stops decoding once it is set.
		/// </summary>
		protected internal Exception lastError = null;

		protected internal ByteBuffer2 responseBuffer = new ByteBuffer2();
		private StreamDecoder charDecoder;

		/// <summary>
		/// The check runs before appending, so whole chunks are kept while the buffer is under the
		/// limit. At 1000 bytes a 500-byte chunk is still added, giving 1500, and later chunks are
		/// dropped.
		/// </summary>
		private int bufferLimit = 1024;

		public RequestBase() : base()
		{
			this.InitializeDecoder();
		}

		/// <summary>
		/// A new builder's dialect is Raw, so CreateTransport yields a StreamTransportBase here.
		/// </summary>
		public RequestBase(MelmeTro.MIRORELContext b)
		{
			this.context = b;
			this.settings = new WebRequestBuilder();
			this.handler = this.CreateTransport();
			this.InitializeDecoder();
		}

		public override void RunInner()
		{
			// A builder left by an earlier run is reused, and LoadFromItem fills only its fields
			// that are still empty, so earlier values win.
			if (this.context.GetObject("OpSettings") != null)
			{
				this.settings = (WebRequestBuilder)this.context.GetObject("OpSettings");
			}
			else
			{
				this.settings = new WebRequestBuilder();
			}

			try
			{
				((WebRequestBuilder)this.settings).LoadFromItem(this.context.GetInputItem());
				this.context.SetObject("OpSettings", this.settings);
			}
			catch (Exception ex)
			{
				this.lastError = ex;
			}

			// Recreated after loading so the handler matches the dialect held by the settings.
			this.handler = this.CreateTransport();

			((WebRequestBuilder)this.settings).SetDialect(this.handler.GetDialect());

			// The SetDialect call above must come first because PrepareRequest picks the content
			// type from the dialect. GetCookies returns the post data, which becomes the request
			// body.
			ConfigureRequest(((WebRequestBuilder)this.settings).GetCookies(), this.settings.GetUrl());

			if (((WebRequestBuilder)this.settings).GetInternalConfig() && this.handler != null)
			{
				this.handler.WriteValue(this);
			}

			// Rebuilt after the handler is replaced so a new FileOutputHandler gets the charset
			// encoding.
			this.InitializeDecoder();
			this.SendRequest(((WebRequestBuilder)this.settings).GetRequestType());
		}

		public virtual void ConfigureRequest(string b, string d)
		{
			this.PrepareRequest(d);
			this.InitializeClient(b);
		}

		/// <summary>
		/// A send failure goes through ThrowOnError. The finally block clears "OpSettings" and
		/// resets the client, writing any failure there only to the console.
		/// ThrowOnError(lastError) then reports a callback error or, with none, the handler's error
		/// state.
		/// </summary>
		public virtual void SendRequest(string b)
		{
			try
			{
				this.requestClient.SendRequest(b);
			}
			catch (MelmeTro.MIRORELException ex)
			{
				this.ThrowOnError(ex);
				if (this.lastError is RequestBase.SilentException)
					this.lastError = null;
			}
			finally
			{
				try
				{
					context.SetObject("OpSettings", null);
					this.requestClient.Reset();
				}
				catch (System.Exception f)
				{
					Console.Write(f.StackTrace);
				}
			}

			this.ThrowOnError(this.lastError);
		}

		public string GetText(string b)
		{
			return this.GetTextWithCharset(b, "utf-8");
		}

		/// <summary>
		/// Uses the same error path as SendRequest but leaves "OpSettings" in place; the client is
		/// reset whatever happens.
		/// </summary>
		public string GetTextWithCharset(string b, string d)
		{
			String result = null;

			try
			{
				result = new ReceiverAdapter().S(this.requestClient, b, d);
			}
			catch (MelmeTro.MIRORELException ex)
			{
				this.ThrowOnError(ex);
			}
			finally
			{
				this.requestClient.Reset();
			}

			this.ThrowOnError(this.lastError);

			return result;
		}

		public byte[] GetBytes(string b)
		{

			byte[] result = null;

			try
			{
				result = new ReceiverAdapter().D(this.requestClient, b);
			}
			catch (MelmeTro.MIRORELException ex)
			{
				this.ThrowOnError(ex);
			}
			finally
			{
				this.requestClient.Reset();
			}

			this.ThrowOnError(this.lastError);

			return result;
		}

		/// <summary>
		/// Settings are initialised from the input item before the URL is set. Content type is
		/// applied before authorization, which throws when required credentials are missing.
		/// </summary>
		public virtual void PrepareRequest(String b)
		{
			if (this.settings == null)
				this.settings = new WebRequestBuilder();

			this.settings.Initialize(this.context.GetInputItem(), ProviderUtilities.GetLogger(this.context));
			this.settings.SetUrl(b);
			this.settings.SetEncodeSensitivePostData(true);
			this.ApplyContentType();
			this.ApplyAuthorization();
		}

		public virtual void InitializeClient(String b)
		{
			// The processor is bound to the current settings, so PrepareRequest must run first.
			// Registering this object as listener routes every response callback here.
			this.requestClient = new HttpRequestProcessor(this.settings);
			this.requestClient.SetListener(this);
			this.requestClient.SetRequestBody(b);
		}

		public virtual void InitializeClient(byte[] b)
		{
			this.requestClient = new HttpRequestProcessor(this.settings);
			this.requestClient.SetListener(this);
			this.requestClient.SetBodyBytes(b);
		}

		/// <summary>
		/// Runs from a response callback, so a MIRORELException is stored rather than thrown and
		/// surfaces after sending.
		/// </summary>
		public virtual void FinishHandler()
		{
			try
			{
				this.handler.Finish();
			}
			catch (MelmeTro.MIRORELException ex)
			{
				this.lastError = ex;
			}
		}

		/// <summary>
		/// JSON dialects and Raw send and accept JSON, and XML dialects send and accept XML. Csv
		/// sets only Accept, and File or any other dialect sets neither.
		/// </summary>
		public virtual void ApplyContentType()
		{
			switch (((WebRequestBuilder)this.settings).GetDialect())
			{
				case DialectType.Json:
				case DialectType.JsonStream:
				case DialectType.JsonDocument:
				case DialectType.JsonTable:
				case DialectType.JsonFlat:
				case DialectType.JsonOther:
				case DialectType.Raw:
					this.settings.SetContentType("application/json");
					this.settings.SetAccept("application/json");
					break;
				case DialectType.XmlStream:
				case DialectType.XmlBuffered:
				case DialectType.XmlRows:
				case DialectType.XmlBufferedAlt:
				case DialectType.XmlBufferedBeta:
					this.settings.SetContentType("application/xml");
					this.settings.SetAccept("application/xml");
					break;
				case DialectType.Csv:
					this.settings.SetAccept("text/csv");
					break;
			}
		}

		public virtual CsvOperationBase2 CreateTransport()
		{
			CsvOperationBase2 result = null;

			result = CsvOperationBase2.Create(((WebRequestBuilder)this.settings).GetDialect(), this.context);
			// With usetransformsink set, the handler receives this object through WriteValue as
			// its sink.
			if (((WebRequestBuilder)this.settings).GetInternalConfig())
			{
				result.WriteValue(this);
			}

			return result;
		}

		/// <summary>
		/// FilterCondition and MIRORELException are rethrown as they are; any other exception is
		/// wrapped under "ExecuteRequest". With no exception, a handler error state comes first.
		/// </summary>
		public virtual void ThrowOnError(System.Exception b)
		{
			if (b != null)
			{
				if (b is FilterCondition)
					throw (FilterCondition)b;
				if (b is MelmeTro.MIRORELException)
					throw (MelmeTro.MIRORELException)b;
				throw new MelmeTro.MIRORELException("ExecuteRequest", StringUtil2.wZ(b));
			}

			// A null errorState means Reset was never called. A handler that leaves resultCode at
			// 0, or an HttpTransport that counted one row or none, then gets its buffered response
			// checked.
			if (this.handler.errorState != null)
			{
				Exception o = this.handler.errorState.GetException();
				if (o != null)
					throw new MelmeTro.MIRORELException("ExecuteRequest", StringUtil2.wZ(o));
			}
			else
			{
				if (this.handler.resultCode == 0 || this.handler.resultCode == 1)
				{
					ErrorHandler e2 = new ErrorHandler(this.requestClient, this.settings);
					e2.Y(true);
					// ErrorHandler reads the buffered response bytes; any F result for which
					// StringUtil2.Tk is false is thrown with code 500.
					e2.j(responseBuffer.ToArray());

					// When StringUtil2.Tk is false for the __httptestfile input, the buffer is
					// cleared after being read.
					if (!StringUtil2.Tk(context.GetInput("__httptestfile")))
						responseBuffer.Reset();

					if (!StringUtil2.Tk(e2.F()))
					{
						throw new MelmeTro.MIRORELException("500", e2.F());
					}
				}
			}
		}

		/// <summary>
		/// token wins over authtoken and is sent as Bearer. For the basic scheme, a non-null user
		/// or password is sent as Basic, so user "u" with a null password gives "u:" before
		/// StringUtil2.Ef. Otherwise it throws unless authscheme matches none under kC: the
		/// username message for basic, the access-token message for anything else.
		/// </summary>
		public virtual void ApplyAuthorization()
		{
			string accessTokenString = this.context.GetInput("token");
			if (StringUtil2.Tk(accessTokenString))
				accessTokenString = this.context.GetInput("authtoken");

			string userString = this.context.GetInput("user");
			string passwordString = this.context.GetInput("password");

			bool basicStandardAuthType = StringUtil2.kC(this.context.GetInput("authscheme"), "basic");
			if (!StringUtil2.Tk(accessTokenString))
			{
				this.settings.SetAuthorization("Bearer " + accessTokenString);
				return;
			}
			if (basicStandardAuthType)
				if (userString != null || passwordString != null)
				{ 
					this.settings.SetAuthorization("Basic " + StringUtil2.Ef(userString + ":" + passwordString));
					return;
				}

			if(!StringUtil2.kC(this.context.GetInput("authscheme"), "none"))
			{
				if(basicStandardAuthType)
				{
					throw ConnectionErrorFactory.CreateException("500", "Username and Password must be specified.");
				}
				throw ConnectionErrorFactory.CreateException("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			} 
		}

		public int GetBufferLimit()
		{
			return this.bufferLimit;
		}

		public string GetResponseText()
		{
			return this.responseBuffer.TakeUtf8Text();
		}

		/// <summary>
		/// Starts from utf-8. An MIRORELException while reading the charset input keeps that default.
		/// </summary>
		private void InitializeDecoder()
		{
			string str = "utf-8";

			if (this.context != null)
			{
				try
				{
					string charset = this.context.GetInput("charset");
					if (!StringUtil2.Tk(charset))
						str = charset;
				}
				catch (MelmeTro.MIRORELException e2)
				{
				}
			}

			// The decoder writes characters back through this object's WriteChars, which hands
			// them to the handler.
			this.charDecoder = new StreamDecoder(str, this);
			if (this.handler is FileOutputHandler)
			{
				((FileOutputHandler)this.handler).SetEncoding(str);
			}
		}

		public virtual void OnStatusLine(int b, String d)
		{
		}

		public virtual void OnStartElement(String b, int d, String e)
		{
		}

		public virtual void OnInfo(int b, String d)
		{
		}

		/// <summary>
		/// State 1 finishes the handler; its errors are stored in lastError rather than thrown
		/// here.
		/// </summary>
		public virtual void OnStateChanged(int b)
		{
			if (b == 1)
				this.FinishHandler();
		}

		public virtual void OnWarning(int b, String d)
		{
		}

		/// <summary>
		/// The full Content-Type value goes to the handler first. For a charset, +8 skips
		/// "charset=" and text from the next ";" is cut, so "text/xml; charset=utf-8; x=y" yields
		/// "utf-8". windows-31j is mapped to shift_jis before StringUtil2.jw. If the decoder cannot
		/// be built, the error is logged, any logging failure is ignored, and the decoder is
		/// rebuilt from the charset input.
		/// </summary>
		public virtual void OnHeader(string key, string value)
		{
			if (StringUtil2.kC(key, "Content-Type"))
			{
				this.handler.WriteString(value);

				if (value.ToLower().Contains("charset"))
				{
					string str = StringHelper.S(value, value.ToLower().IndexOf("charset") + 8);

					// for situations where the mime type uses the format
					// Eg. text/xml; charset=utf-8 
					// Eg. text/html; charset=UTF-8 
					if (str.Contains(";"))
					{
						str = StringHelper.S(str, 0, str.IndexOf(";"));
					}

					if (StringUtil2.kC(str, "windows-31j"))
						str = "shift_jis";

					str = StringUtil2.jw(str);

					try
					{
						this.charDecoder = new StreamDecoder(str, this);
						if (this.handler is FileOutputHandler)
						{
							((FileOutputHandler)this.handler).SetEncoding(str);
						}
					}
					catch (System.Exception e2)
					{
						try
						{
							((IDataConnection)this.context.GetObject("connection")).GetLogger().LogException(3, "300", e2);
						}
						catch (MelmeTro.MIRORELException e3)
						{
						}
						this.InitializeDecoder();
					}
				}
			}
		}

		public virtual void OnNotify(int b, String d, String e)
		{
		}

		public virtual void OnValues(String b, bool[] d)
		{
		}

		public virtual void OnFieldData(String b, String d, String e, String g, String i, bool l)
		{
		}

		public virtual void OnBinaryPart(byte[] b, String d, String e, String g, bool[] i)
		{
		}

		public virtual void OnText(String b)
		{
		}

		/// <summary>
		/// Clears the buffered bytes when the response finishes.
		/// </summary>
		public virtual void OnFinish(int b)
		{
			this.responseBuffer.Reset();
		}

		public virtual void OnProgress(String b, int d, String e)
		{
		}

		/// <summary>
		/// Only type-1 chunks are handled, and none after the first error; a decoding failure is
		/// stored and stops later chunks.
		/// </summary>
		public virtual void OnChunkReceived(int b, long d, int e, byte[] g)
		{
			if (b == 1 && this.lastError == null)
				try
				{
					if (responseBuffer.GetLength() < bufferLimit)
						responseBuffer.AppendBytes(g);

					this.charDecoder.Decode(g, 0, g.Length);
				}
				catch (System.Exception i)
				{
					this.lastError = i;
				}
		}

		public virtual void WriteChars(char[] b, int d, int e)
		{
			this.handler.WriteChars(b, d, e);
		}

		/// <summary>
		/// Forwards the given context's output item into this operation's pipeline through
		/// FireItem.
		/// </summary>
		public virtual void SinkContext(MelmeTro.MIRORELContext b)
		{
			this.FireItem(b.GetOutputItem());
		}

		/// <summary>
		/// Item lists are ignored.
		/// </summary>
		public virtual void SinkItems(ItemList<MelmeTro.MIRORELItem> b)
		{
		}
	}
}
