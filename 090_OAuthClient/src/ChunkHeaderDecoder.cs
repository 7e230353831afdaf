using System.CodeDom.Compiler;

namespace OAuthClient
{
	#pragma warning disable 109

	/**
	 * Finite state machine to read package
	 */
	internal  sealed  class ChunkHeaderDecoder : ChunkProcessor 
	{
		internal int HeaderFlags;

		internal int State = 100;

		internal ByteBuffer Tracker = new ByteBuffer();

		public ChunkHeaderDecoder() : base()
		{
			x(3);
			// State is set again after x(3), so decoding always begins at the start state.
			State = 100;
		}

		#region States

		public override void ProcessChunk(byte[] data, int offset, int length)
		{
			int d = State;

			// Sections are checked in the fixed order 4, 8, 16, 2. Each state tests only the flags
			// that come after its own, so a packet's sections are always read in that order.
			switch(d)
			{
				// _start_
			case 100:
				State = 110;
				x(1);
				return;

				// header
			case 110:
				// The header byte is kept, because every later state branches on it.
				HeaderFlags = (data[offset]);
				State = 120;
				x(6);
				return;

				// opcode mask 4 = Long
			case 120:
				if((HeaderFlags &4) != 0)
				{
					State = 130;
					x(2);
					return;
				}

				// opcode mask 8 = Auth
				if((HeaderFlags & 8) != 0)
				{
					State = 140;
					x(1);
					return;
				}

				// opcode mask 16 = ExtData
				if((HeaderFlags &16) != 0)
				{
					State = 150;
					x(1);
					return;
				}

				// opcode mask 2 = ResultData
				if((HeaderFlags &2) != 0)
				{
					State = 160;
					x(2);
					return;
				}

				x(0);
				return;

				// opcode mask 4 = Long
			case 130:
				int l1 = (data[offset]&0xff);
				int l2 = (data[offset+1]&0xff);
				// The section length is two bytes, low byte first. For example, 0x10 then 0x01
				// gives 0x10 + 256 = 272.
				int tsh = l1 + (l2 << 8);
				// A zero length skips state 131 and goes straight to the next flag check.
				if(tsh > 0)
				{
					State = 131;
					x(tsh);
					return;
				}

				// opcode mask 8 = Auth
				if((HeaderFlags &8) != 0)
				{
					State = 140;
					x(1);
					return;
				}

				// opcode mask 16 = ExtData
				if((HeaderFlags &16) != 0)
				{
					State = 150;
					x(1);
					return;
				}

				// opcode mask 2 = ResultData
				if((HeaderFlags &2) != 0)
				{
					State = 160;
					x(2);
					return;
				}

				x(0);
				return;

				// opcode mask 4 = Long
			case 131:
				// This state ignores the chunk's contents and always moves on to the remaining
				// flags.
				// opcode mask 8 = Auth
				if((HeaderFlags &8) != 0)
				{
					State = 140;
					x(1);
					return;
				}

				// opcode mask 16 = ExtData
				if((HeaderFlags &16) != 0)
				{
					State = 150;
					x(1);
					return;
				}

				// opcode mask 2 = ResultData
				if((HeaderFlags &2) != 0)
				{
					State = 160;
					x(2);
					return;
				}

				x(0);
				return;

				// opcode mask 8 = Auth
			case 140:
				byte l = (byte)(data[offset]&0xff);
				// A nonzero byte returns without changing State, so the next chunk is read in this
				// same state. The section only ends at a zero byte.
				if((byte)l != (byte)0)
				{
					return;
				}

				// opcode mask 16 = ExtData
				if((HeaderFlags &16) != 0)
				{
					State = 150;
					x(1);
					return;
				}

				// opcode mask 2 = ResultData
				if((HeaderFlags &2) != 0)
				{
					State = 160;
					x(2);
					return;
				}

				x(0);
				return;

				// opcode mask 16 = ExtData
			case 150:
				// Same rule as the Auth section: the state stays here until a zero byte arrives.
				byte l0 = (byte)(data[offset]&0xff);
				if((byte)l0 != (byte)0)
				{
					return;
				}

				// opcode mask 2 = ResultData
				if((HeaderFlags &2) != 0)
				{
					State = 160;
					x(2);
					return;
				}

				x(0);
				return;

				// opcode mask 2 = ResultData
			case 160:
				x(0);
				return;
			}
		}

		#endregion // States
	}; // ChunkHeaderDecoder
}
