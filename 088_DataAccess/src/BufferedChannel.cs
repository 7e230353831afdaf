using System;

namespace DataAccess
{
	/// <summary>
	/// Acts as an intermediate between an SSH client and channel. It is essentially
	/// the carrier of any data that is being sent both to and from the server.
	/// </summary>
	internal abstract class BufferedChannel : ChannelBase
	{
		private bool flushingOutgoing;
		private int state;

		/// <summary>
		/// Triggered when the channel needs to do underlying work when the
		/// outgoing buffer gains or loses free space.
		/// </summary>
		/// <param name="hasSpace">
		/// True when input should become enabled, or false when it should
		/// become disabled.
		/// </param>
		protected internal abstract void OnBufferSpaceChanged(bool hasSpace);

		/// <summary>
		/// Triggered when data received from the server needs to be forwarded
		/// or acted on.
		/// </summary>
		/// <param name="data">Byte array containing the incoming data.</param>
		protected internal abstract void SendData(byte[] data);

		private ByteBuilder incoming = new ByteBuilder();
		private ByteBuilder outgoing = new ByteBuilder();
		private int bufferLimit = 16777216;
		private int timeout = 60;
		private bool sendEnabled = true;
		private bool receiveEnabled = true;

		/// <summary>
		/// Constructs a new BufferedChannel object.
		/// </summary>
		/// <param name="owner">The owning object.</param>
		/// <param name="lockObject">The shared lock object.</param>
		public BufferedChannel(object owner, object lockObject) : base(owner, lockObject)
		{
		}

		/// <summary>
		/// Sets the channel state flag.
		/// </summary>
		/// <param name="value">The new state of the flag.</param>
		public void SetClosedState(bool value)
		{
			if (value)
			{
				state = 1;
			}
			else
			{
				state = 0;
			}
		}

		/// <summary>
		/// Gets the channel state flag.
		/// </summary>
		/// <returns>True when the flag is set.</returns>
		public bool IsClosed()
		{
			return state == 1;
		}

		/// <summary>
		/// Method used to set the maximum channel buffer size.
		/// </summary>
		/// <param name="limit">Integer value denoting the maximum channel buffer size.</param>
		public void SetBufferLimit(int limit)
		{
			bufferLimit = limit;
		}

		/// <summary>
		/// Gets the time out value.
		/// </summary>
		/// <returns>The time out parameter.</returns>
		public override int GetTimeout()
		{
			return timeout;
		}

		/// <summary>
		/// Sets the time out value.
		/// </summary>
		/// <param name="value">Time out parameter.</param>
		public override void SetTimeout(int value)
		{
			timeout = value;
		}

		/// <summary>
		/// Method used to enable and disable input.
		/// </summary>
		/// <param name="enabled">
		/// A boolean value, true to enable input processing, and
		/// false to disable input processing.
		/// </param>
		public void SetReceiveEnabled(bool enabled)
		{
			lock (syncRoot)
			{
				receiveEnabled = enabled;
			}
		}

		/// <summary>
		/// Method used to enable and disable output.
		/// </summary>
		/// <param name="enabled">
		/// A boolean value, true to enable output processing, and
		/// false to disable output processing.
		/// </param>
		public void SetSendEnabled(bool enabled)
		{
			sendEnabled = enabled;
		}

		/// <summary>
		/// Appends the specified bytes to the outgoing queue.
		/// </summary>
		/// <param name="data">Byte array to be queued.</param>
		private void AppendOutgoing(byte[] data)
		{
			lock (outgoing)
			{
				outgoing.C(data);
			}
		}

		/// <summary>
		/// Appends the specified bytes to the incoming queue.
		/// </summary>
		/// <param name="data">Byte array to be queued.</param>
		private void AppendIncoming(byte[] data)
		{
			lock (incoming)
			{
				incoming.C(data);
			}
		}

		/// <summary>Writes out data from the outgoing queue while the channel is writable.</summary>
		protected internal virtual void FlushOutgoing()
		{
			// Prevents a nested flush, such as one triggered by a write callback, from sending the
			// same snapshot twice.
			if (flushingOutgoing)
			{
				return;
			}
			if (Wd() && sendEnabled)
			{
				flushingOutgoing = true;
				byte[] data = null;
				int count;
				lock (outgoing)
				{
					data = outgoing.g();
					count = data.Length;
				}
				try
				{
					if (data != null && data.Length != 0)
					{
						WH(data);
					}
				}
				catch (EdiException ex)
				{
					// Error 135 means the write would block. Sending pauses until OnWriteReady,
					// and count becomes the bytes actually written, cF().
					if (ex.n() != 135)
					{
						throw ex;
					}
					sendEnabled = false;
					count = cF();
				}
				finally
				{
					flushingOutgoing = false;
				}
				lock (outgoing)
				{
					// Only the sent prefix is removed. Data appended during the write stays
					// queued.
					if (count == outgoing.U())
					{
						outgoing.x();
					}
					else
					{
						outgoing.a(0, count);
					}
				}
				OnBufferSpaceChanged(outgoing.U() < bufferLimit);
			}
		}

		/// <summary>Passes on data from the incoming queue while input is enabled.</summary>
		protected internal virtual void FlushIncoming()
		{
			if (!receiveEnabled)
			{
				return;
			}
			byte[] data = null;
			// When count is still -1 because the snapshot failed, a(0, -1) is passed on unchanged.
			int count = -1;
			try
			{
				lock (incoming)
				{
					data = incoming.g();
					count = data.Length;
				}
				if (data != null && data.Length != 0)
				{
					SendData(data);
				}
			}
			catch (EdiException ex)
			{
				// Error 135 means the forward would block, and count becomes the bytes SendData
				// delivered, cF().
				if (ex.n() != 135)
				{
					throw ex;
				}
				receiveEnabled = false;
				count = cF();
			}
			lock (incoming)
			{
				incoming.a(0, count);
			}
			// Reception resumes once the incoming backlog drops below bufferLimit. OnDataReceived
			// pauses it above the limit.
			if (incoming.U() < bufferLimit && Wd() && !Vj())
			{
				eF(true);
			}
		}

		/// <summary>
		/// Public method used to write out data associated with this channel.
		/// </summary>
		public void FlushAll()
		{
			// The larger queue is drained first.
			if (outgoing.U() > incoming.U())
			{
				FlushOutgoing();
				FlushIncoming();
			}
			else
			{
				FlushIncoming();
				FlushOutgoing();
			}
		}

		/// <summary>
		/// Method used to add outbound data to the outgoing queue.
		/// </summary>
		/// <param name="data">Byte array containing the data.</param>
		public void QueueData(byte[] data)
		{
			// Data that arrives while neither condition holds is dropped.
			if (Wd() || VN())
			{
				AppendOutgoing(data);
				OnBufferSpaceChanged(outgoing.U() < bufferLimit);
			}
		}

		/// <summary>Method used to find if the outgoing queue is empty or not.</summary>
		/// <returns>
		/// Boolean indicating whether or not the outgoing queue is empty.
		/// </returns>
		public bool IsOutgoingEmpty()
		{
			return outgoing.U() == 0;
		}

		/// <summary>Method used to find if the incoming queue is empty or not.</summary>
		/// <returns>
		/// Boolean indicating whether or not the incoming queue is empty.
		/// </returns>
		public bool IsIncomingEmpty()
		{
			return incoming.U() == 0;
		}

		/// <summary>
		/// Method used when receiving channel data and transferring it to the
		/// incoming queue and implements flow control.
		/// </summary>
		/// <param name="data">Byte array containing channel data.</param>
		public override void OnDataReceived(byte[] data, bool flag)
		{
			AppendIncoming(data);
			// Pauses reading while more than bufferLimit bytes are waiting, giving backpressure
			// toward the source.
			if (incoming.U() > bufferLimit && Wd() && Vj())
			{
				eF(false);
			}
			base.OnDataReceived(data, flag);
		}

		public override void OnWriteReady()
		{
			SetSendEnabled(true);
			base.OnWriteReady();
		}

		internal override void OnTimer(int tick)
		{
			base.OnTimer(tick);
			FlushAll();
		}
	}
}
