/*
 * Buffers every written byte in memory and, on Finish, writes the whole buffer to filePath through
 * the context's file service opened with mode "wf" and truncation. Provider failures are rethrown
 * as IOException. With no filePath the buffer is dropped.
 */
using System;
using System.IO;

namespace SqlFunctions {
internal sealed class FileCacheStream: DataStream {
 private ByteBuilder buffer;
 private string cacheName;
 private RequestContext context;
 private String filePath;
 private bool deferWrite=true;

 public FileCacheStream(string b, RequestContext c):base() {
  // Clearing this here means Finish never takes the deferred early return for objects built by
  // this constructor.
  deferWrite=false;
  buffer=new ByteBuilder();
  context=c;
  filePath=b;
 }

 public string GetFilePath() {
 return filePath;
 }

 public string GetCacheName() {
 return cacheName;
 }

 public void SetFilePath(string b) {
  filePath=b;
 }

 public void SetCacheName(string b) {
  cacheName=b;
 }

 public override void Finish() {
  byte[] bytes=buffer.e();
  if (deferWrite) 
{
   return;
  }
;
  if (filePath!=null) 
{
   IFileService service=((IFileService)this.context.GetService("file.service"));
   try {
    DataStream stream=((DataStream)service.OpenStreamWithMode(filePath,"wf",true));
    stream.e(bytes,0,bytes.Length);
    stream.Finish();
   }  catch (ProviderException c) {
    throw new IOException(c.P());
   } 
  }
 }

 public override void WriteBytes(byte[] b) {
  buffer.c(b);
 }

 public override void WriteByte(int b) {
  buffer.u(b);
 }

}
}
