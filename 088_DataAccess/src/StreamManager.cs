/*
 * Tracks the streams of one QuicConnection, held in dbm, in a Hashtable keyed by stream id, and
 * allocates new ids and enforces per-type stream limits. Removed ids are kept in closedStreamIds,
 * so HasClosedId can answer for streams that are no longer in the table.
 */
namespace DataAccess {
  internal sealed partial class StreamManager {
    private System.Collections.Hashtable streams = new System.Collections.Hashtable();
    private long nextStreamIndex;
    private long bidiLimit;
    private long uniLimit;
    private long peerBidiLimit;
    private ObjectList3 closedStreamIds = new ObjectList3();
    private long peerUniLimit;
    public StreamManager(QuicConnection connection) {
      dbm = connection;
    }

    /// <summary>
    /// The id is consumed even when CreateStream refuses it for lack of room.
    /// </summary>
    public QuicStream OpenStream(bool bidirectional, bool clientInitiated) {
      long id = NextStreamId(bidirectional, clientInitiated);
      return CreateStream(id);
    }

    /// <summary>
    /// Returns null when the id's type is already at its limit. Otherwise a new stream is built and
    /// stored under id.
    /// </summary>
    public QuicStream CreateStream(long id) {
      if (!CanCreateStream(id)) {
        return null;
      }

      QuicStream stream = new QuicStream(dbm, id);

      DictionaryUtil.h(streams, id, stream);
      return stream;
    }

    public QuicStream GetStream(long id) {
      return ((QuicStream) (DictionaryUtil.Y(streams, id)));
    }

    public ObjectList3 GetAllStreams() {
      ObjectList3 result = new ObjectList3();

      System.Collections.IEnumerator keys = DictionaryUtil.h(streams);
      while (keys.MoveNext()) {
        result.Add(DictionaryUtil.Y(streams, keys.Current));
      }
      return result;
    }

    public void RemoveStream(long id) {
      streams.Remove(id);
      closedStreamIds.Add(id);
    }

    public void CloseAllStreams() {
      System.Collections.IEnumerator keys = DictionaryUtil.h(streams);
      while (keys.MoveNext()) {
        closedStreamIds.Add(keys.Current);
      }
      streams.Clear();
    }

    /// <summary>
    /// Scans closedStreamIds linearly; an id removed twice appears there twice.
    /// </summary>
    public bool HasClosedId(long id) {
      for (int i = 0; i < closedStreamIds.Count; i++) {
        if ((long) closedStreamIds[i] == id) {
          return true;
        }
      }

      return false;
    }

    public long GetBidiLimit() {
      return bidiLimit;
    }

    public void SetBidiLimit(long value) {
      bidiLimit = value;
    }

    public long GetUniLimit() {
      return uniLimit;
    }

    public void SetUniLimit(long value) {
      uniLimit = value;
    }

    public long GetPeerBidiLimit() {
      return peerBidiLimit;
    }

    public void SetPeerBidiLimit(long value) {
      peerBidiLimit = value;
    }

    public long GetPeerUniLimit() {
      return peerUniLimit;
    }

    public void SetPeerUniLimit(long value) {
      peerUniLimit = value;
    }

    /// <summary>
    /// Counts the open streams of the id's type and compares that count with the matching limit, so
    /// a limit left at 0 refuses every stream of that type. Types 0 and 2 use the peer limits on a
    /// server and the local ones on a client; types 1 and 3 do the reverse.
    /// </summary>
    private bool CanCreateStream(long id) {
      int streamType = (int) (id & 3);
      int existingCount = CountStreamsOfType(streamType);
      long limit = 0;
      if (streamType == 0) {
        limit = dbm.IsServer() ? this.GetPeerBidiLimit() : GetBidiLimit();
      }

      if (streamType == 1) {
        limit = dbm.IsServer() ? GetBidiLimit() : this.GetPeerBidiLimit();
      }

      if (streamType == 2) {
        limit = dbm.IsServer() ? this.GetPeerUniLimit() : GetUniLimit();
      }
      if (streamType == 3) {
        limit = dbm.IsServer() ? GetUniLimit() : this.GetPeerUniLimit();
      }

      return (existingCount < limit);
    }

    private int CountStreamsOfType(int streamType) {
      int count = 0;

      System.Collections.IEnumerator keys = DictionaryUtil.h(streams);
      while (keys.MoveNext()) {
        if ((((long) keys.Current & 3)) == streamType) {
          count++;
        }
      }
      return count;
    }

    /// <summary>
    /// One counter serves all four types. The index is shifted left two bits, then 1 is added for
    /// server-initiated ids and 2 for unidirectional ones. Example: index 3, server-initiated and
    /// unidirectional gives 12 + 1 + 2 = 15, whose low bits are 3.
    /// </summary>
    private long NextStreamId(bool bidirectional, bool clientInitiated) {
      long id = (this.nextStreamIndex << 2) & long.MaxValue;
      if (!clientInitiated) {
        id++;
      }
      if (!bidirectional) {
        id += 2;
      }
      nextStreamIndex++;
      return id;
    }
  }
}
