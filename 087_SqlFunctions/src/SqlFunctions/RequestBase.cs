/*
 * Base for requests that run in a fixed order: the subclass prepares the executor, the executor
 * sends, the subclass completes, and the buffered output is read back as text. Incoming chunks
 * reach the shared buffer through WriteRange. WriteIndexed and WriteRange can record a
 * ProviderException, and ReadResult then throws it instead of returning output.
 */
using System;

namespace SqlFunctions {
  internal abstract class RequestBase {
    protected internal ByteWriter Buffer = new ByteWriter();
    /// <summary>
    /// Holds the first error recorded; later nonzero codes and buffer failures leave it unchanged.
    /// </summary>
    protected internal ProviderException Error;
  
    public RequestBase() {
    }
  
    public string Execute(RequestExecutor a, string b) {
      return ExecuteWithBody(a, b, null);
    }
    
    /// <summary>
    /// ReadResult runs only after CompleteRequest, so it sees whatever the buffer and Error hold
    /// once the subclass has finished.
    /// </summary>
    public string ExecuteWithBody(RequestExecutor a, string b, string c) {
      PrepareRequest(a);

      a.Send(b);

      CompleteRequest(a);

      return ReadResult(c);
    }
    
    public string Get(RequestExecutor a) {
      return ExecuteWithBody(a, "GET", null);
    }
    
    public string ReadResponse() {
      return ReadResult(null);
    }
    
    /// <summary>
    /// A stored error takes priority over buffered data. When ge reports the argument, n() gives
    /// the result; otherwise the argument goes to G first and u() gives the result.
    /// </summary>
    public string ReadResult(string a) {
      if (this.Error != null) 
        throw this.Error;
    
      if (StringUtil2.ge(a)) 
        return this.Buffer.n();

      this.Buffer.G(a);
      
      return this.Buffer.u();
    }

    public void WriteNamedInt(int a, string b) {
    }
    
    public void WriteTriple(string a, int b, string c) {
    }
    
    /// <summary>
    /// A zero code is ignored; a nonzero one becomes the error, with the code as its first
    /// argument.
    /// </summary>
    public void WriteIndexed(int a, string b) {
      if (a == 0) return;
      if (Error != null) return;
      
      this.Error = new ProviderException(""+a, b);
    }
    
    public void WriteSlot(int a) {
    }
    
    public void WriteKeyed(int a, string b) {
    }
    
    public void WriteStrings(string a, string b) {
    }
    
    public void WriteTagged(int a, string b, string c) {
    }
    
    public void WriteFlags(string a, bool[] b) {
    } 
    
    public void WriteFullRecord(string a, string b, string c, string e, string f, bool g) {
    }
    
    public void WriteBlob(byte[] a, string b, string c, string e, bool[] f) {
    }
  
    public void WriteText(string a) {
    }
    
    public void WriteSmallInt(int a) {
    }
    
    public void WriteHeader(string a, int b, string c) {
    }
    
    protected internal abstract void PrepareRequest(RequestExecutor a);
    
    protected internal abstract void CompleteRequest(RequestExecutor a);

    /// <summary>
    /// Only chunks tagged 1 are appended, and nothing more is written once an error exists.
    /// </summary>
    public virtual void WriteRange(int a, byte[] b, int c, int e) {
      if (a == 1 && this.Error == null) {
        try {
          this.Buffer.w(b, c, e);
        }
        catch (ProviderException f) {
          this.Error = f;
        }
      }
    }
  }
}
