using System.Collections.Generic;

namespace DataAccess
{
	/// <summary>
	/// One SFTP operation of SftpChannel, its only user: CreateOperation/CreateRequest and FillOperationSettings set the
	/// fields (a copy of the channel's settings at creation), the Process* steps drive it through its states W (99: done).
	/// It keeps the ids of the packets it has sent that wait for a reply (Y adds one, f tells whether a reply id is one of
	/// them, n counts them, D is the oldest, C drops it) and the replies delivered to it (V adds one in id order, as
	/// SftpFileSystem queues its replies with FileHelpers.InsertByPriority; a counts them, b is the first, o drops it).
	/// </summary>
	internal sealed class SftpRequest
	{
		// the operation type (3 download, 4/5 upload, 17/18 buffered read/write, 19 handle close, ... as SftpChannel sets it)
		public int A;
		// the state of the operation (0 start, 11 ending, 99 done)
		public int W;
		public int F;
		public int H;
		public int I;
		public long K;
		public DataStream L;
		public byte[] M;
		public string N;
		public int O;
		public string P;
		public byte[] Q;
		// the bytes received so far (ProcessBufferedRead reads the next reply into gow at U)
		public int U;
		public string X;
		public bool c;
		public string d;
		public byte[] e;
		public bool i;
		public bool m;
		public int p;
		public bool q;
		public string s;
		public int t;
		public string w;
		public int y;
		public long gor;
		public long gos;
		public long gou;
		public long gov;
		public byte[] gow;
		// whether x() closes the local stream: true for a stream the request opens itself, else the context's cL() (SftpChannel's ProcessDownload/ProcessUpload)
		public bool gox = true;
		public bool goy;
		public bool gpa;
		public bool gpb;
		public bool gpc;
		public int gpd;
		public long gpe;
		public string gpf;
		public string gpg;
		public DataStream gph;
		public byte[] gpi;
		public DateFormatter gpj;
		public SftpFileAttributes gpk;
		// the path parts that ProcessMakeDirectory still has to create, in order (it only adds, reads [0] and removes [0])
		public ObjectList3 gpl = new ObjectList3();
		public EdiException gpm;

		private readonly List<int> sentIds = new List<int>();
		private readonly ObjectList3 replies = new ObjectList3();

		// SftpChannel: request.Y(SendPacket(packet)) after each packet it sends
		public void Y(int id)
		{
			sentIds.Add(id);
		}

		// SftpChannel.OnClosed: the reply goes to the first pending request for which f(reply id) is true
		public bool f(int id)
		{
			return sentIds.Contains(id);
		}

		// SftpChannel.OnClosed: pending.V(response) delivers the reply
		public void V(PacketBuffer3 response)
		{
			FileHelpers.InsertByPriority(response, replies);
		}

		// the number of sent packets still waiting for their reply (SftpChannel keeps at most O or 5 of them in flight)
		public int n()
		{
			return sentIds.Count;
		}

		// the oldest id waiting, passed to CheckResponse as the expected id
		public int D()
		{
			return sentIds[0];
		}

		public void C()
		{
			sentIds.RemoveAt(0);
		}

		// the number of replies delivered and not yet handled (0: "there is no response yet")
		public int a()
		{
			return replies.Count;
		}

		public PacketBuffer3 b()
		{
			return (PacketBuffer3)replies[0];
		}

		public void o()
		{
			replies.RemoveAt(0);
		}

		// "close the local file": the download's target (type 3) or the upload's source, when the request owns it (gox)
		public void x()
		{
			DataStream stream = A == 3 ? gph : L;
			if (gox && stream != null)
			{
				stream.uZ();
			}
		}
	}
}
