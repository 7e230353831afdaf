/*
 * Holds the buffers, two key states, an optional output sink and progress counters for a
 * transform, and exposes its settings by name. Reset clears the buffers and key states, closes an
 * owned sink and restores defaults. ReadSetting reads or writes one named setting and passes
 * unknown names to the base class. Progress and status go to a ProgressListener2 when the
 * constructor received one.
 */
using System.IO;

namespace DataAccess
{
	internal sealed partial class SecurityConfiguration : EmptyBytes
	{
        private CryptoService cryptoService;
		private int cipherMode;
		private bool leaveOpen;
		private ProgressListener2 progressListener;
		protected internal DataStream OutputSink;
		private KeyState primaryKeyState = new KeyState();
		private KeyState secondaryKeyState = new KeyState();
		private ByteBuffer2 inputBuffer = new ByteBuffer2();
		private ByteBuffer2 dataBuffer = new ByteBuffer2();
		protected internal ByteBuffer2 TextBuffer = new ByteBuffer2();
		protected internal DigestState OutputByteStore = new DigestState();
		private long progressTotal;
		private long progressCurrent;
		private int keySize;
		private int hashSignatureFormat;
		private bool ownsOutputSink;
		private bool closeInputAfterProcessing;

		/// <summary>
		/// A listener that isn't a ProgressListener2 is ignored; cryptoService must exist before
		/// Reset, which calls its FinishOperation.
		/// </summary>
		public SecurityConfiguration(object listener, object owner) : base(owner)
		{
			if (listener is ProgressListener2)
			{
				progressListener = (ProgressListener2) listener;
			}

			keySize = 1024;
			hashSignatureFormat = 0;
			closeInputAfterProcessing = true;
			cryptoService = new CryptoService();
			Reset();
		}

		/// <summary>
		/// Drops the sink reference without closing it and clears the output store and text before
		/// adding data.
		/// </summary>
		public void StartTransform(byte[] data)
		{
			OutputSink = null;
			OutputByteStore.o();
			TextBuffer.l();
			dataBuffer.b(data);
		}

		public void AppendInput(byte[] data)
		{
			inputBuffer.b(data);
		}

		public void SetCipherMode(int mode)
		{
			cipherMode = mode;
		}

		public void SetByteStore(byte[] data)
		{
			dataBuffer.l();
			OutputByteStore.PQ(data);
		}

		public void SetText(string text)
		{
			dataBuffer.l();
			TextBuffer.M(text);
		}

		public void SetLeaveOpen(bool value)
		{
			leaveOpen = value;
		}

		/// <summary>
		/// For each known name a true request.S() returns the current value as a string, otherwise
		/// the new value is stored and "" returned; ExchangeAlgorithm always yields "" and stores
		/// nothing.
		/// </summary>
		protected internal string ReadSetting(SettingRequest request)
		{
			if (request.a("ExchangeAlgorithm"))
			{
				request.S();

				return "";
			}

			if (request.a("KeySize"))
			{
				if (request.S())
				{
					return keySize.ToString();
				}

				keySize = request.J();
			}
			else if (request.a("SignatureAlgorithm"))
			{
				if (request.S())
				{
					return "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
				}
			}
			else if (request.a("CloseInputStreamAfterProcessing"))
			{
				if (request.S())
				{
					return closeInputAfterProcessing + "";
				}

				closeInputAfterProcessing = request.b();
			}
			else if (request.a("KeyFormat"))
			{
				if (request.S())
				{
					return primaryKeyState.GetKeyFormat() + "";
				}
				
				// Both key states get the same format; reads report the primary one.
				primaryKeyState.SetKeyFormat(request.J());
				secondaryKeyState.SetKeyFormat(request.J());
			}
			else if (request.a("UseFIPSCompliantAPI"))
			{
				if (request.S())
				{   
					return base.Qj(request);
				}
				
				// The crypto service is recreated only when the requested value differs from
				// EmptyBytes.hmp.
				if (EmptyBytes.hmp != request.b())
				{
					base.Qj(request);
					cryptoService = new CryptoService();
				}
			}
			else if (request.a("HashSignatureFormat"))
			{
				if (request.S())
				{   
					return hashSignatureFormat.ToString();
				}
				
				hashSignatureFormat = request.J();
			}
			else
			{
				return base.Qj(request);
			}

			return "";
		}

		/// <summary>
		/// Clears every buffer and key state, then restores cipher mode 2, zero progress and
		/// leaveOpen false.
		/// </summary>
		protected internal void Reset()
		{
			cryptoService.FinishOperation();
			primaryKeyState.ResetBuffers();
			secondaryKeyState.ResetBuffers();
			dataBuffer.l();
			inputBuffer.l();
			OutputByteStore.o();
			TextBuffer.l();
			CloseOutputSink();
			cipherMode = 2;
			progressTotal = 0L;
			progressCurrent = 0L;
			leaveOpen = false;
		}

		/// <summary>
		/// Closes the sink only when ownsOutputSink is set; an IOException becomes EdiException
		/// 304.
		/// </summary>
		private void CloseOutputSink()
		{
			try
			{
				if (ownsOutputSink && OutputSink != null)
				{
					OutputSink.uZ();
					OutputSink = null;
				}
			}
			catch (IOException)
			{
				throw new EdiException(304, "Error writing data.");
			}
		}

		/// <summary>
		/// Adds to the number of bytes processed and reports the progress via NotifyProgress(long, int).
		/// </summary>
		/// <param name="off">Number of bytes processed in this increment.</param>
		public void AddProgress(long off)    
		{
            // Percent is -1 with no known total; with total 200, adding 150 reports 75, and a
            // running 250 is capped at 100. Non-positive increments report nothing.
            if (off <= 0) return;

            progressCurrent += off;

            var percent = -1;

			if (progressTotal > 0)
			{
                percent = (int) ((progressCurrent*100)/progressTotal);
                if (percent > 100)
                    percent = 100;
            }

            NotifyProgress(progressCurrent, percent);
		}

		public void OnStatusChanged(int code, string message)
		{
			if (progressListener != null)
			{
                progressListener.vK(code, message);
            }
		}

		/// <summary>
		/// Protocol progress event.
		/// </summary>
		/// <param name="total">Total amount of bytes sent/received</param>
		/// <param name="percent">Percentage progress relative to total filesize.</param>    		
		public void NotifyProgress(long total, int percent)
		{
			if (progressListener != null)
			{
				progressListener.vQ(total, percent);
            }
		}
	}
}
