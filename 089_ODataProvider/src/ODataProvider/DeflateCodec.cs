/*
 * Wraps a DeflateStream whose output lands in a DeflateOutputBuffer: Compress writes the input
 * into the stream, calls hV() when complete is true or IJ() otherwise, and returns what ToArray
 * yields from the buffer. A codec keeps its stream across Compress calls, so state carries over
 * until the caller drops the codec. StripTrailer and AppendTrailer adjust a four-byte marker at
 * the end of a payload, before sending and before inflating.
 */
using System.IO;


namespace ODataProvider{
	using System;

	internal sealed class DeflateCodec {
		private static byte[] SyncFlushMarker = new byte[] { 0x0, 0x0, 0xFF, 0xFF };

		private DeflateOutputBuffer _output;

		private DeflateStream _gzip;

		public DeflateCodec() 
		{
			this._output = new DeflateOutputBuffer();
			// _output must exist first because the stream is built around it and writes its bytes
			// there.
			this._gzip = new DeflateStream(this._output);
		}

		public byte[] Compress(byte[] buffer, int offset, int count, bool complete) {
			try {
				this._gzip.rL(buffer, offset, count);
				
				if(complete) {
					this._gzip.hV();
				} else { 
					this._gzip.IJ();
				}

				return this._output.ToArray();
			}
			catch (Exception e)	{
				// Any failure, whatever its type, is rethrown as ProtocolException code 0 with the
				// inner message appended.
				throw new ProtocolException(0, "Failed to compress the data: " + ProtocolException.K(e));
			}
		}

		public static byte[] StripTrailer(byte[] data) {
			// Null or empty input comes back unchanged.
			if(data == null || data.Length == 0)
				return data;

			// When ByteBuffer.A matches the data against the marker, StringHelper.FD gets length
			// minus 4 (10 bytes in, 6 out). Otherwise one 0x00 byte is appended (10 in, 11 out).
			if (ByteBuffer.A(data, SyncFlushMarker)) {
			   data = StringHelper.FD(data, 0, data.Length - 4);
		   } else {
			   byte[] output = new byte[data.Length + 1];
				Array.Copy(data, 0, output, 0, data.Length);		      
		      output[data.Length] = 0x00;
		      data = output;
		   }

		   return data;
		}

		public static byte[] AppendTrailer(byte[] data) {
			// Null is returned as is. Data not matching the marker gets all four marker bytes
			// added (6 bytes become 10), and matching data is left alone.
			if(data != null && !ByteBuffer.A(data, SyncFlushMarker)) {
				byte[] output = new byte[data.Length + 4];
				Array.Copy(data, 0, output, 0, data.Length);
				Array.Copy(SyncFlushMarker, 0, output, data.Length, 4);
				data = output;
			}

			return data;
		}

	}


	internal sealed class DeflateOutputBuffer : ByteSink {
		private ByteBuffer _data = new ByteBuffer();
		private bool _closed;

		public DeflateOutputBuffer()
		{
		}

		public override void Write(byte[] buffer, int offset, int count) {
			// After Close, every Write throws IOException instead of passing bytes to _data.
			if (_closed)
				throw new IOException("Output stream was already closed.");

			_data.Ma(buffer, offset, count);
		}

		public override void Close() {
			_closed = true;
		}

		public byte[] ToArray() {
			byte[] b = _data.K();
			_data.i();
			return b;
		}
	}
}
