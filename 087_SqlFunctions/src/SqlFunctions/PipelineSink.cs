namespace SqlFunctions
{
	/// @summary
	/// Forwards GZIP compression calls to the inner pipeline.
	/// 
	internal sealed class PipelineSink
        : StreamBase
        , IPipeline
	{
        /// @summary
        /// Normal delegation.
        /// 
		public void ForwardFlush(bool l)
		{
			i.ForwardFlush(l);
		}
		
        /// @summary
        /// Normal delegation.
        /// 
		public void ForwardClose(bool l)
		{
			i.ForwardClose(l);
		}

		/// @summary
		/// Finishes this stream and the inner one.
		/// 
		public override void FinishStream()
		{
			base.FinishStream();
			
			i.FinishStream();
		}

		/// @summary
		/// Writes any pending count, then delegates.
		/// 
		public void EmitPendingRecord(IPacket l)
		{
			if (cnt != 0L)
			{
				U.i(cnt);
				H.Q(cnt);
                         
				i.WriteCount(cnt);
				i.b();
				
				cnt = 0L;
			}
			
			i.EmitPendingRecord(l);
		}
		
        /// @summary
        /// Normal delegation.
        /// 
		public void WriteBytes(byte[] l, int p, int r)
		{
			i.WriteBytes(l, p, r);
		}
		
        /// @summary
        /// Normal delegation.
        /// 
		public void WriteLength(int l)
		{
			i.WriteLength(l);
		}
		
        /// @summary
        /// Normal delegation.
        /// 
		public void WriteTag(int l)
		{
			i.WriteTag(l);
		}
		
        /// @summary
        /// Normal delegation.
        /// 
		public void BeginSection()
		{
			i.BeginSection();
		}
		
        /// @summary
        /// Normal delegation.
        /// 
		public void EndSection()
		{
			i.EndSection();
		}
		
        /// @summary
        /// Normal delegation.
        /// 
		public void WriteName(string l)
		{
			i.WriteName(l);
		}
		
        /// @summary
        /// Normal delegation.
        /// 
		public void WriteCount(long l)
		{
			i.WriteCount(l);
		}
	}
}
