/*
 * Runs one HTTP request and turns its response body into text. The constructor registers the
 * handler as the processor's output stream, so response callbacks land here. OnHeader swaps the
 * decoder when Content-Type names a charset, OnData buffers raw bytes and feeds the decoder, and
 * WriteChars forwards decoded text to textSink. Execute runs the method, closes the request, then
 * reports the outcome to responseHandler or throws it. Many interface callbacks are empty.
 */
namespace OAuthClient
{
  using System;
  using EvdeFen.Sql;
  using MelmeTro;

  internal partial class HttpRequestHandler : IResponseCallback, IOutputStream, ICharWriter
  {
    protected internal HttpRequestProcessor request;
    protected internal HttpRequestSettings connection;
    protected internal ITextWriter textSink;
    protected internal IErrorSink responseHandler;
    protected internal ByteBuffer2 responseBuffer = new ByteBuffer2();
    /// <summary>
    /// Holds an exception raised while buffering or decoding; once set, later data is still
    /// buffered but no longer decoded, and Execute reports it after the request ends.
    /// </summary>
    protected internal Exception pendingError;
    private int maxBufferedBytes = 1024;
    private StreamDecoder decoder;
    private string encoding;

    public HttpRequestHandler(HttpRequestSettings connSession, ITextWriter readable)
      : this(connSession, readable, (string) null)
    {
    }

    public HttpRequestHandler(HttpRequestSettings connSession, ITextWriter readable, string encoding)
    {
      this.textSink = readable;
      this.connection = connSession;
      this.request = new HttpRequestProcessor(connSession);
      this.request.B((IOutputStream) this);
      this.encoding = encoding;
      this.decoder = new StreamDecoder(4096, connSession.GetCharset(), this.encoding, (ICharWriter) this);
    }

    public void Get() => this.Execute("GET");

    public void Post() => this.Execute("POST");

    /// <summary>
    /// A failure from V is reported in the catch, and the request is closed in finally;
    /// ReportResult then runs again with pendingError. When V throws and a handler is set, the
    /// handler is called twice, first with that error and then with pendingError. Without a handler
    /// the first report throws, so the second is not reached.
    /// </summary>
    public virtual void Execute(string method)
    {
      try
      {
        this.request.V(method);
      }
      catch (Exception ex)
      {
        this.ReportResult(ex);
      }
      finally
      {
        this.request.Y();
      }
      this.ReportResult(this.pendingError);
    }

    /// <summary>
    /// With a handler, the status from ka, the buffered bytes and the mapped error (null when there
    /// is none) go to ReportError. Without a handler, a non-null error is thrown and a null one is
    /// ignored.
    /// </summary>
    private void ReportResult(Exception error)
    {
      if (this.responseHandler != null)
        this.responseHandler.ReportError(this.request.ka(), this.responseBuffer.ToArray(), error == null ? (MIRORELException) null : this.ToMirorelException(error));
      else if (error != null)
        throw this.ToMirorelException(error);
    }

    /// <summary>
    /// Maps errors to MIROREL exceptions. Retryable and internal errors are thrown straight away, not
    /// returned.
    /// </summary>
    private MIRORELException ToMirorelException(Exception error)
    {
      if (error is FilterCondition)
        return (FilterCondition) error;
      if (error is RetryableErrorType)
        throw (RetryableErrorType) error;
      if (error is InternalException)
        throw (InternalException) error;
      if (error is MIRORELException)
      {
        string message = StringUtil2.wZ((Exception) error);
        if (StringUtil2.En(message, "Connection reset", true))
          return (MIRORELException) new FilterCondition("", message);
        // An HTTP 401 becomes a retryable error coded "401". Other MIROREL errors pass through
        // unchanged.
        return StringUtil2.En(message, "HTTP protocol error. 401", true) ? (MIRORELException) new RetryableErrorType("401", StringUtil2.wZ((Exception) error)) : (MIRORELException) error;
      }
      // Non-MIROREL exceptions become a TimeParseException carrying the wZ message, or the Ic text
      // when Tk holds for that message.
      return (MIRORELException) new TimeParseException(!StringUtil2.Tk(StringUtil2.wZ(error)) ? StringUtil2.wZ(error) : StringUtil2.Ic(error));
    }

    public HttpRequestProcessor GetRequest() => this.request;

    public void SetBody(string body)
    {
      this.request.P(body);
    }

    public void AT(int code, string text)
    {
    }

    public void Uw(string name, int code, string text)
    {
    }

    public void AK(int code, string text)
    {
    }

    public void dL(int phase)
    {
    }

    public void Am(int code, string text)
    {
    }

    public virtual void OnHeader(string name, string value)
    {
      if (!StringUtil2.kC(name, "Content-Type"))
        return;
      if (this.responseHandler != null)
        this.responseHandler.ReportErrorText(value);
      // The index passed to StringHelper.S is the position of charset plus 8, the length of
      // "charset=". For "text/html; charset=utf-8" that is 11 + 8 = 19, where utf-8 begins. A
      // trailing ";" part is cut off, and windows-31j is renamed to shift_jis.
      if (!value.ToLower().Contains("charset"))
        return;
      string str = StringHelper.S(value, value.ToLower().IndexOf("charset") + 8);
      if (str.Contains(";"))
        str = StringHelper.S(str, 0, str.IndexOf(";"));
      if (StringUtil2.kC(str, "windows-31j"))
        str = "shift_jis";
      // If the decoder constructor throws, the assignment never happens and the previous decoder
      // stays in place.
      try
      {
        this.decoder = new StreamDecoder(4096, str, this.encoding, (ICharWriter) this);
      }
      catch (Exception ex)
      {
      }
    }

    public void Ub(int code, string name, string value)
    {
    }

    public void AR(string text, bool[] flags)
    {
    }

    public void ne(string a, string b, string c, string d, string e, bool f)
    {
    }

    public virtual void OnStatus(string version, int code, string description)
    {
    }

    public virtual void OnData(int kind, long offset, int length, byte[] data)
    {
      if (kind == 1)
      {
        try
        {
          // The cap is checked before a whole chunk is appended, so the buffer can pass
          // maxBufferedBytes. With 1000 bytes held, a 4096-byte chunk brings it to 5096, and every
          // later chunk is skipped.
          if (this.responseBuffer.GetLength() < this.maxBufferedBytes)
            this.responseBuffer.AppendBytes(data);
          if (this.pendingError == null)
            this.decoder.Decode(data, 0, data.Length);
        }
        catch (Exception ex)
        {
          this.pendingError = ex;
        }
      }
    }

    public void dK(int progress)
    {
    }

    public void dT(string message)
    {
    }

    public void mp(byte[] certificate, string subject, string issuer, string status, bool[] accept)
    {
    }

    public virtual void WriteChars(char[] buffer, int offset, int count)
    {
      if (this.textSink != null)
        this.textSink.WriteCharRange(buffer, offset, count);
    }

    public void Connect() => this.request.j();

    public void Close() => this.request.Y();
  }
}
