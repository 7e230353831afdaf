/*
 * Passes reads through to a wrapped stream and reports progress to
 * MultipartMessage.NotifyProgress. It maps bytes read onto the range from offHigh to offLow,
 * scaled by fileLen.
 */
#nullable disable
namespace DataAccess
{
	internal sealed class ProgressStream : DataStream
	{
		internal ProgressStream(DataStream str, long fileLen, int offHigh, int offLow, MultipartMessage cls, object wObj)
		{
			_Stm = str;
			_fileLen = fileLen;
			_offHigh = offHigh;
			_offLow = offLow;
			_Cls = cls;
			_Obj = wObj;
			// _incStep is the number of bytes per progress point: 5000 bytes over 0..100 gives 50,
			// so a report follows each run of more than 50 new bytes. An empty or inverted range
			// uses 1000000.
			_incStep = (offLow > offHigh) ? (_fileLen / (offLow - offHigh)) : 1000000;
		}

		private void Advance(int a)
		{
			_bytesRead += a;
			if (_bytesRead - _lastBytes > _incStep)
			{
				lock (_Obj)
				{
					// A zero length skips the report so the division cannot fail.
					if (_fileLen != 0)
						_Cls.NotifyProgress((int)(_offHigh+_bytesRead*(_offLow-_offHigh)/_fileLen));
					_lastBytes = _bytesRead;
				}
			}
		}

		public override int ReadByte()
		{
			int ret = _Stm.ReadByte();
			Advance(1);
			return ret;
		}

		public override int Read(byte[] buf)
		{
			int ret = _Stm.Read(buf);
			Advance(ret);
			return ret;
		}

		public override int ReadRange(byte[] buf, int offset, int count)
		{
			int ret = _Stm.ReadRange(buf, offset, count);
			Advance(ret);
			return ret;
		}

		public override long Seek(long off)
		{
			long pos = _Stm.Seek(off);
			// A seek shifts the count by its offset, so a negative offset lowers the reported
			// progress.
			_bytesRead += off;

			return pos;
		}

		public override void Close()
		{
			_Stm.Close();
		}

		private DataStream _Stm;
		private long _fileLen;
		private int _offHigh;
		private int _offLow;
		private MultipartMessage _Cls;
		private object _Obj;
		private long _incStep;
		private long _bytesRead;
		private long _lastBytes;
	}

}
