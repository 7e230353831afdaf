/*
 * Copies every write to an output stream and a FileCacheStream, skipping either one once it is
 * null. While SuppressCacheErrors is true, cache write failures are logged through the context and
 * swallowed; output failures are never caught. Finish ends both streams and CloseCacheStream ends
 * only the cache.
 */
using System;

namespace SqlFunctions {
internal sealed class CacheTeeStream: DataStream {
 private DataStream output;
 private FileCacheStream cacheStream;
 /// <summary>
 /// Defaults to true, so cache failures are logged unless a caller clears this flag.
 /// </summary>
 public bool SuppressCacheErrors= true;
 private RequestContext context;

 public CacheTeeStream(DataStream b, FileCacheStream c, RequestContext d):base() {
  output=b;
  cacheStream=c;
  context=d;
 }

 public override void Finish() {
  if (output!=null) 
{
   output.Finish();
   // Setting the field to null makes later writes and a second Finish skip this stream.
   output=null;
  }
;
  if (cacheStream!=null) 
{
   cacheStream.Finish();
   cacheStream=null;
  }
 }

 /// <summary>
 /// Output keeps receiving writes after this call; only the cache side stops.
 /// </summary>
 public void CloseCacheStream() {
  if (cacheStream!=null) 
{
   cacheStream.Finish();
   cacheStream=null;
  }
 }

 public FileCacheStream GetCacheStream() {
 return cacheStream;
 }

 public override void FlushStreams() {
  if (output!=null) 
output.FlushStreams();
  if (cacheStream!=null) 
cacheStream.FlushStreams();
 }

 public override void WriteBytes(byte[] b) {
  // Output is written first, so an output exception also stops the cache write for that chunk.
  if (output!=null) 
output.WriteBytes(b);
  if (cacheStream!=null) 
{
   if (!SuppressCacheErrors) 
{
    cacheStream.WriteBytes(b);
    return;
   }
;
   try {
    cacheStream.WriteBytes(b);
   }  catch (Exception c) {
    context.contextCache.i("Could not write to cache stream.", c);
   } 
  }
 }

 public override void WriteByte(int b) {
  if (output!=null) 
output.WriteByte(b);
  if (cacheStream!=null) 
{
   if (!SuppressCacheErrors) 
{
    cacheStream.WriteByte(b);
    return;
   }
;
   try {
    cacheStream.WriteByte(b);
   }  catch (Exception c) {
    context.contextCache.i("Could not write to cache stream.", c);
   } 
  }
 }

}
}
