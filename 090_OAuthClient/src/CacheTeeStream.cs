/*
 * Duplicates each write to a direct output and to a CacheFileWriter, so one pass of a script both
 * emits its result and fills the cache. Close shuts both sides, while CloseCache shuts only the
 * cache side. Each side is nulled once closed, so repeated closes do nothing.
 */
using MelmeTro;
using System;

namespace OAuthClient
{
	internal sealed class CacheTeeStream : OutputStreamBase
	{
		private ExecutionContext2 context;
		private BinaryValue output;
		private CacheFileWriter cacheWriter;
		/// <summary>
		/// When true, a failing cache write is logged and dropped so the direct output keeps going;
		/// when false, the exception reaches the caller.
		/// </summary>
		public bool ContinueOnError = true;
		public CacheTeeStream(BinaryValue output, CacheFileWriter cacheWriter, ExecutionContext2 context)
		{
			this.output = output;
			this.cacheWriter = cacheWriter;
			this.context = context;
		}
		public override void Close()
		{
			if (this.output != null)
			{
				this.output.Close();
				this.output = null;
			}
			if (this.cacheWriter != null)
			{
				this.cacheWriter.Close();
				this.cacheWriter = null;
			}
		}
		public void CloseCache()
		{
			if (this.cacheWriter != null)
			{
				this.cacheWriter.Close();
				this.cacheWriter = null;
			}
		}
		public CacheFileWriter GetCacheWriter()
		{
			return this.cacheWriter;
		}
		public override void Flush()
		{
			if (this.output != null)
			{
				this.output.Flush();
			}
			if (this.cacheWriter != null)
			{
				this.cacheWriter.Flush();
			}
		}
		public override void Write(byte[] data)
		{
			// The direct output is written first, so if it throws, the cache side never sees that
			// data.
			if (this.output != null)
			{
				this.output.Write(data);
			}
			if (this.cacheWriter != null)
			{
				if (!this.ContinueOnError)
				{
					this.cacheWriter.Write(data);
					return;
				}
				try
				{
					this.cacheWriter.Write(data);
					return;
				}
				catch (Exception ex)
				{
					this.context.jrs.S("Could not write to cache stream.", ex);
					return;
				}
			}
		}
		public override void WriteByte(int value)
		{
			if (this.output != null)
			{
				this.output.WriteByte(value);
			}
			if (this.cacheWriter != null)
			{
				if (!this.ContinueOnError)
				{
					this.cacheWriter.WriteByte(value);
					return;
				}
				try
				{
					this.cacheWriter.WriteByte(value);
					return;
				}
				catch (Exception ex)
				{
					this.context.jrs.S("Could not write to cache stream.", ex);
					return;
				}
			}
		}
	}
}
