/*
 * Implements IFileAccess over HTTP. Opening a file issues an HttpWebRequest with the default
 * credentials and returns the response stream for reads or a POST upload stream for writes. Move,
 * delete, directory creation and last-modified lookups all throw NotSupportedException. The nested
 * upload stream sends its body when it is disposed.
 */
using System;
using System.IO;
using System.Net;
using System.IO.IsolatedStorage;

namespace ODataProvider {
  internal sealed class HttpFileProvider : IFileAccess {
    public Stream OpenFile(string path, string mode, bool bReadOnly) {
      // Modes are checked character by character: a mode holding both w and r, or holding +, is
      // rejected before any request is made.
      if (mode.IndexOf('w') >= 0 && mode.IndexOf('r') >= 0)
        throw new NotSupportedException("Can't read and write to HTTP files at the same time");

      if (mode.IndexOf('+') >= 0)
        throw new NotSupportedException("Appending to HTTP files not supported at this time");

      HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(path);
      req.UseDefaultCredentials = true;

      // Any other mode containing w uploads; every other mode, including an empty one, reads with
      // the request's default GET.
      if (mode.IndexOf('w') >= 0) {
        return new HttpUploadStream(req);
      } else {
        HttpWebResponse res = (HttpWebResponse)req.GetResponse();
        return res.GetResponseStream();
      }
    }

    public void MoveFile(string oldPath, string newName) {
      throw new NotSupportedException("Move() not supported for HTTP access");
    }

    public void DeleteFile(string path) {
      throw new NotSupportedException("Delete() not supported for HTTP access");
    }

    public void CreateDirectory(string path) {
      throw new NotSupportedException("CreateDir() not supported for HTTP access");
    }

    public string GetFileName(string path) {
      Uri uri = new Uri(path);
      // AbsolutePath excludes the query string, so a path ending in /docs/report.csv?v=2 yields
      // report.csv.
      return Path.GetFileName(uri.AbsolutePath);
    }

    public long GetLastModified2(string path) {
      throw new NotSupportedException("GetLastModified() not supported for HTTP access");
    }

    public Stream CreateFileStream(string path, string mode, bool bReadOnly) {
      // Appends w to the mode. A caller passing r therefore ends up with rw and is rejected, while
      // an empty mode becomes a plain upload.
      return OpenFile(path, mode + "w", bReadOnly);
    }

    private sealed class HttpUploadStream : Stream {
      private HttpWebRequest req;
      private Stream stm;

      public HttpUploadStream(HttpWebRequest req) {
        this.req = req;
        req.Method = "POST";
        // The request stream is opened here, so the connection is started as soon as the upload
        // stream is created.
        this.stm = req.GetRequestStream();
      }

      protected override void Dispose(bool disposing) {
        if (disposing) {
          if (stm != null) {
            stm.Dispose();

            // The POST completes only when the response is requested after the body stream closes,
            // and a server error status surfaces here as a WebException. Nulling stm makes a
            // second Dispose do nothing.
            HttpWebResponse res = (HttpWebResponse)req.GetResponse();

            stm = null;
          }
        }
      }

      public override int EndRead(IAsyncResult ar) {
        return stm.EndRead(ar);
      }

      public override void EndWrite(IAsyncResult ar) {
        stm.EndWrite(ar);
      }

      public override void Flush() {
        stm.Flush();
      }

      public override int Read(byte[] buffer, int offset, int count) {
        return stm.Read(buffer, offset, count);
      }

      public override int ReadByte() {
        return stm.ReadByte();
      }

      public override long Seek(long offset, System.IO.SeekOrigin origin) {
        return stm.Seek(offset, origin);
      }

      public override void SetLength(long value) {
        stm.SetLength(value);
      }

      public override void Write(byte[] buffer, int offset, int count) {
        stm.Write(buffer, offset, count);
      }

      public override void WriteByte(byte value) {
        stm.WriteByte(value);
      }

      public override bool CanRead { get { return stm.CanRead; } }
      public override bool CanSeek { get { return stm.CanSeek; } }
      public override bool CanWrite { get { return stm.CanWrite; } }
      public override long Length { get { return stm.Length; } }
      public override long Position { get { return stm.Position; } set { stm.Position = value; } }
    }
  }
}
