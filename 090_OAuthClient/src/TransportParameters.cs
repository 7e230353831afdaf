/*
 * Encodes and decodes the QUIC transport parameter list as id and value records through
 * BinaryBuffer. Encode writes a reserved parameter first, then the local limits, leaving out
 * optional ones that equal protocol defaults or are empty. Decode resets the limits, then walks
 * the records, and a repeated id overwrites the earlier value.
 */
namespace OAuthClient
{
internal sealed class TransportParameters
{
	public bool DisableActiveMigration;

	public byte[] Encode()
	{
		BinaryBuffer buf=new BinaryBuffer();
		// Ids of the form 31*N+27 are reserved in QUIC for peers to ignore. The length comes from
		// VarIntCodec.q(16) and the filler bytes from CryptoUtil.ka.
		int greaseId=27+31*VarIntCodec.q(100);int greaseLength=VarIntCodec.q(16);
		buf.M(greaseId);
		buf.M(greaseLength);
		buf.xx(CryptoUtil.ka(greaseLength));
		buf.S(5,this.InitialMaxStreamDataBidiLocal);
		buf.S(6,this.InitialMaxStreamDataBidiRemote);
		buf.S(7,this.InitialMaxStreamDataUni);
		buf.S(4,this.InitialMaxData);
		buf.S(8,this.InitialMaxStreamsBidi);
		buf.S(9,this.InitialMaxStreamsUni);
		buf.S(1,this.MaxIdleTimeout);
		buf.S(3,this.MaxUdpPayloadSize);	
		// 25 and 3 are the QUIC defaults, so they are left out when equal. With the field default
		// of 26, MaxAckDelay is written unless it is set to 25.
		if(this.MaxAckDelay!=25)
			buf.S(11,this.MaxAckDelay);
		if(this.AckDelayExponent!=3)
			buf.S(10,this.AckDelayExponent);
		if(this.DisableActiveMigration)
		{
			// disable_active_migration is a flag with a zero-length value.
			buf.M(12);
			buf.M(0);
		}
		// The token is written only when it is exactly 16 bytes; any other length leaves it out.
		if(this.StatelessResetToken.Length==16)
		{
			buf.M(2);
			buf.M(16);
			buf.xx(this.StatelessResetToken);
		}
		if(this.OriginalDestinationConnectionId.Length!=0)
		{
			buf.M(0);
			buf.i(this.OriginalDestinationConnectionId);
		}
		buf.S(14,this.ActiveConnectionIdLimit);	
		if(this.InitialSourceConnectionId.Length!=0)
		{
			buf.M(15);
			buf.i(this.InitialSourceConnectionId);
		}
		return buf.q();
	}

	public void Decode(byte[] data)
	{
		BinaryBuffer buf=new BinaryBuffer(data);
		// These limits reset before parsing, so an absent parameter reads as 0, or 65527 for
		// max_udp_payload_size, instead of the local defaults. AckDelayExponent, MaxAckDelay, the
		// connection ids, the token and DisableActiveMigration keep their earlier values.
		this.MaxIdleTimeout=0;this.MaxUdpPayloadSize=65527; this.InitialMaxData=0;this.InitialMaxStreamDataBidiLocal=0;this.InitialMaxStreamDataBidiRemote=0;this.InitialMaxStreamDataUni=0;this.InitialMaxStreamsBidi=0;this.InitialMaxStreamsUni=0;this.ActiveConnectionIdLimit=0;
		// Each pass reads one id and its value, until buf.x() is no longer positive.
		while(buf.x()>0)
		{
			switch((int)buf.S())
			{
				case 0:
					this.OriginalDestinationConnectionId=buf.xv((int)buf.S());
					break;
				case 1:
					this.MaxIdleTimeout=(int)buf.r();
					break;
				case 2:
					this.StatelessResetToken=buf.xv((int)buf.S());
					break;
				case 3:
					this.MaxUdpPayloadSize=(int)buf.r();
					break;
				case 4:
					this.InitialMaxData=(int)buf.r();
					break;
				case 5:
					this.InitialMaxStreamDataBidiLocal=(int)buf.r();
					break;
				case 6:
					this.InitialMaxStreamDataBidiRemote=(int)buf.r();
					break;
				case 7:
					this.InitialMaxStreamDataUni=(int)buf.r();
					break;
				case 8:
					this.InitialMaxStreamsBidi=(int)buf.r();
					break;
				case 9:
					this.InitialMaxStreamsUni=(int)buf.r();
					break;
				case 10:
					this.AckDelayExponent=(int)buf.r();
					break;
				case 11:
					this.MaxAckDelay=(int)buf.r();
					break;
				case 12:
					// Any nonzero length here throws CryptoException -1.
					if(buf.S()!=0)
						throw new CryptoException(-1,"wrong length for disable_active_migration");
					this.DisableActiveMigration=true;
					break;
				case 13:
					// preferred_address is read and dropped.
					buf.xv((int)buf.S());
					break;
				case 14:
					this.ActiveConnectionIdLimit=(int)buf.r();
					break;
				case 15:
					this.InitialSourceConnectionId=buf.xv((int)buf.S());
					break;
				case 16:
					this.RetrySourceConnectionId=buf.xv((int)buf.S());
					break;
				default://unknown
					// Unknown ids, including reserved ones like Encode's first record, are skipped
					// by their length so later records stay aligned.
					buf.xv((int)buf.S());
					break;
			}
		}
	}

	public override string ToString()
	{
		return "original_destination_connection_id(" + VarIntCodec.Y(this.OriginalDestinationConnectionId) +
		") max_idle_timeout(" + this.MaxIdleTimeout +
		") stateless_reset_token(" + VarIntCodec.Y(this.StatelessResetToken) +
		") max_udp_payload_size(" + this.MaxUdpPayloadSize +
		") initial_max_data(" + this.InitialMaxData +
		") initial_max_stream_data_bidi_local(" + this.InitialMaxStreamDataBidiLocal + 
		") initial_max_stream_data_bidi_remote(" + this.InitialMaxStreamDataBidiRemote +
		") initial_max_stream_data_uni(" + this.InitialMaxStreamDataUni +
		") initial_max_streams_bidi(" + this.InitialMaxStreamsBidi +
		") initial_max_streams_uni(" + this.InitialMaxStreamsUni +
		") ack_delay_exponent(" + this.AckDelayExponent +
		") max_ack_delay(" + this.MaxAckDelay +
		") disable_active_migration(" + this.DisableActiveMigration +
		") preferred_address(...)" +
		" active_connection_id_limit(" + this.ActiveConnectionIdLimit +
		") initial_source_connection_id(" + VarIntCodec.Y(this.InitialSourceConnectionId) +
		") retry_source_connection_id(" + VarIntCodec.Y(this.RetrySourceConnectionId) +
		")";
	}
	public byte[] OriginalDestinationConnectionId=ConfigBase.Q;
	public int MaxIdleTimeout=30000;
	public byte[] StatelessResetToken=ConfigBase.Q;
	public int MaxUdpPayloadSize=1252;
	public int InitialMaxData=786432;
	public int InitialMaxStreamDataBidiLocal=524288;
	public int InitialMaxStreamDataBidiRemote=524288;
	public int InitialMaxStreamDataUni=524288;
	public int InitialMaxStreamsBidi=100;
	public int InitialMaxStreamsUni=100;
	public int AckDelayExponent=3;
	public int MaxAckDelay=26; 
	public int ActiveConnectionIdLimit=0x4;
	public byte[] InitialSourceConnectionId=ConfigBase.Q;
	public byte[] RetrySourceConnectionId=ConfigBase.Q;

public TransportParameters()
{
}
}
}
