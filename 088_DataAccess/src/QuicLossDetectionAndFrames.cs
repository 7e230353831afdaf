/*
 * Tracks which packet numbers a connection has received and sent in three packet-number spaces,
 * and encodes the frames carried in those packets. On the receive side, AckManager passes each
 * packet to a ReceivedPacketSpace. That space records packet numbers as merged ranges in an
 * AckRangeSet and decides when BuildAck may produce an AckFrame; ProcessSentAck later cuts ranges
 * out of that set. On the send side, LossDetector hands each tracked packet to a
 * LossDetectionSpace, which keeps SentPacket records in packet-number order. An incoming AckFrame
 * removes the acknowledged records, feeds an RTT sample and declares older records lost by a
 * packet-count or time threshold, after which a single LossDetectionTimer is re-armed from the
 * earliest loss time or a probe timeout. PacketBuffer2 adds variable-length integers with a
 * two-bit length prefix, and Frame.CreateFrame and ParseFrames map type bytes to frame classes
 * that read and write themselves through that buffer.
 */
namespace DataAccess
{
    using System;
    using System.Text;

    /// <summary>
    /// Doubly linked list of disjoint AckRange nodes in increasing order from first to last, with
    /// no two nodes touching, because AddNumber extends and merges neighbours instead of leaving
    /// adjacent ranges apart; first and last are both null when the set is empty.
    /// </summary>
    internal sealed class AckRangeSet
    {
        private AckRange first;
        private AckRange last;
        public bool IsEmpty()
        {
            // Unlink clears first and last together when the only node is removed, so checking
            // first alone is enough.
            return this.first == null;
        }
        public AckRange GetLast()
        {
            if (this.IsEmpty())
            {
                return null;
            }
            return this.last;
        }
        /// <summary>
        /// Copies node references from first to last into a new list; callers read Start and End
        /// from these live nodes, so later changes to the set are visible through them.
        /// </summary>
        public ObjectList3 ToList()
        {
            var list = new ObjectList3();
            for (var next = this.first; next != null; next = next.Next)
            {
                list.Add(next);
            }
            return list;
        }
        /// <summary>
        /// Returns true when k was newly recorded and false when it already lay inside a range. The
        /// search starts at the tail, so a number just above the largest costs one step. Example
        /// with [3,5],[9,9]: adding 8 makes [8,9]; adding 6 makes [3,6]; adding 7 then extends
        /// [8,9] down to [7,9], and Merge joins it with [3,6] into [3,9].
        /// </summary>
        public bool AddNumber(long k)
        {
            if (this.last == null)
            {
                // First number in an empty set becomes a one-number range that is both head and
                // tail.
                this.last = new AckRange(k);
                this.first = this.last;
                return true;
            }
            AckRange prev = null;
            AckRange next = null;
            var cur = this.last;
            while (cur != null)
            {
                // k lies at least two below this range's Start, so it belongs further down; move
                // to the previous node.
                if (k < cur.Start - 1)
                {
                    cur = cur.Previous;
                    continue;
                }
                else if (k == cur.Start - 1)
                {
                    // Growing downward by one can close the gap to the previous range; Merge folds
                    // this node into it.
                    cur.Start--;
                    this.Merge(cur);
                    return true;
                }
                else if ((k >= cur.Start) && (k <= cur.End))
                {
                    // A duplicate leaves the set unchanged, and the false result stops
                    // OnPacketReceived from setting AckNeeded.
                    return false;
                }
                else if (k == cur.End + 1)
                {
                    // Growing upward by one can close the gap to the next range; Adjust folds this
                    // node into the next one.
                    cur.End++;
                    this.Adjust(cur);
                    return true;
                }
                else
                {
                    // Here k > cur.End + 1. The walk only moved down past a node when k was below
                    // that node's Start - 1, so k also fits below cur.Next, and a new one-number
                    // node goes between them. It becomes the tail when cur was last.
                    prev = new AckRange(k);
                    next = cur.Next;
                    prev.Previous = cur;
                    prev.Next = next;
                    cur.Next = prev;
                    if (next != null)
                    {
                        next.Previous = prev;
                    }
                    else
                    {
                        this.last = prev;
                    }
                    return true;
                }
            }
            // The walk fell off the head: k is at least two below the first range's Start, so it
            // is prepended. first is non-null here because last was non-null.
            prev = new AckRange(k);
            next = this.first;
            prev.Next = next;
            next.Previous = prev;
            this.first = prev;
            return true;
        }
        /// <summary>
        /// Walks the ranges from first upward and rs as flat [start,end] pairs from index 0. A pair
        /// wholly below the current range is skipped, a range wholly below the pair is passed over,
        /// and overlaps are cut out by trimming, splitting or unlinking nodes. Returns a flat list
        /// of start/end values recorded for each cut, which ProcessAckedRanges logs two at a time.
        /// </summary>
        public ObjectList3 RemoveRanges(long[] rs)
        {
            var ret = new ObjectList3();
            var cur = this.first;
            var i = 0;
            // rs must hold an even count, since rs[i + 1] is read for every pair.
            while (cur != null && i < rs.Length)
            {
                var s = rs[i];
                var e = rs[i + 1];
                if (s < cur.Start)
                {
                    // The pair lies entirely below this range, so move on to the next pair and
                    // keep the range.
                    if (e < cur.Start)
                    {
                        i += 2;
                    }
                    else if (e < cur.End)
                    {
                        ret.Add(cur.Start);
                        ret.Add(e);
                        cur.Start = (e + 1);
                        i += 2;
                    }
                    else
                    {
                        // The pair covers the whole range. The node is unlinked and the same pair
                        // is kept, since it may also reach the next range.
                        ret.Add(cur.Start);
                        ret.Add(cur.End);
                        var next = cur.Next;
                        this.Unlink(cur);
                        cur = next;
                    }
                }
                else if (s <= cur.End)
                {
                    if (e < cur.End)
                    {
                        // The pair starts at Start and ends inside the range, so only the low end
                        // is trimmed.
                        if (s == cur.Start)
                        {
                            ret.Add(cur.Start);
                            ret.Add(e);
                            cur.Start = e + 1;
                            i += 2;
                        }
                        else
                        {
                            // The pair sits strictly inside the range, which is split. Example:
                            // [10,20] with pair [13,15] leaves a new node [10,12] before cur and
                            // cur as [16,20].
                            ret.Add(s);
                            ret.Add(e);
                            var r0 = new AckRange(cur.Start, s - 1);
                            cur.Start = (e + 1);
                            this.InsertBefore(cur, r0);
                            i += 2;
                        }
                    }
                    else
                    {
                        // The pair starts at Start and reaches End or beyond, so the node is
                        // removed and the pair is kept for the next range.
                        if (s == cur.Start)
                        {
                            ret.Add(cur.Start);
                            ret.Add(cur.End);
                            var next = cur.Next;
                            this.Unlink(cur);
                            cur = next;
                        }
                        else
                        {
                            // The pair starts inside and runs past End, so the top is trimmed to s
                            // - 1 and the walk moves to the next range with the same pair.
                            ret.Add(cur.Start);
                            ret.Add(s);
                            cur.End = (s - 1);
                            cur = cur.Next;
                        }
                    }
                }
                else
                {
                    // The pair starts above this range; advance the range.
                    cur = cur.Next;
                }
            }
            return ret;
        }
        /// <summary>
        /// Repairs head, tail and both neighbours, then clears the node's own links so it holds no
        /// references into the list.
        /// </summary>
        private void Unlink(AckRange r)
        {
            if (this.first == r)
            {
                this.first = r.Next;
            }
            if (this.last == r)
            {
                this.last = r.Previous;
            }
            if (r.Previous != null)
            {
                r.Previous.Next = r.Next;
            }
            if (r.Next != null)
            {
                r.Next.Previous = r.Previous;
            }
            r.Previous = r.Next = null;
        }
        /// <summary>
        /// Places s immediately before r. last is not touched because r stays after s.
        /// </summary>
        private void InsertBefore(AckRange r, AckRange s)
        {
            if (this.first == r)
            {
                this.first = s;
            }
            s.Previous = r.Previous;
            s.Next = r;
            if (r.Previous != null)
            {
                r.Previous.Next = s;
            }
            r.Previous = s;
        }
        /// <summary>
        /// Called after cur.Start was lowered by one. If cur now touches the previous range, that
        /// range takes cur's End and cur is removed. Example: [3,6] and [7,9] become [3,9].
        /// </summary>
        private void Merge(AckRange cur)
        {
            if ((cur.Previous != null) && (cur.Previous.End + 1 == cur.Start))
            {
                cur.Previous.End = cur.End;
                this.Unlink(cur);
            }
        }
        /// <summary>
        /// Mirror of Merge after cur.End was raised: the next node takes cur's Start and cur is
        /// removed, so the node that survives is the next one.
        /// </summary>
        private void Adjust(AckRange cur)
        {
            if ((cur.Next != null) && (cur.End + 1 == cur.Next.Start))
            {
                cur.Next.Start = cur.Start;
                this.Unlink(cur);
            }
        }
    }
    /// <summary>
    /// A double linked list node.
    /// </summary>
    internal sealed class AckRange
    {
        public AckRange Previous;
        public AckRange Next;
        /// <summary>
        /// Start and End are inclusive bounds, so GetLength of [7,9] is 3; both constructors
        /// overwrite the -1 defaults.
        /// </summary>
        public long Start = -1;
        public long End = -1;
        public AckRange(long v)
        {
            this.Start = v;
            this.End = v;
        }
        public AckRange(long s, long e)
        {
            this.Start = s;
            this.End = e;
        }
        public long GetLength()
        {
            return this.End - this.Start + 1;
        }
    }
    /// <summary>
    /// Send-time record of one packet: its number, its send time in milliseconds from
    /// ArrayUtil.CurrentTimeMillis, and its encoded size.
    /// </summary>
    internal sealed class SentPacket
    {
        private QuicPacket packet;
        internal long PacketNumber;
        internal long SendTime;
        internal int Size;
        internal bool InFlight;
        internal bool AckEliciting;
        public SentPacket(QuicPacket p, long time)
        {
            this.packet = p;
            this.PacketNumber = p.GetPacketNumber();
            this.SendTime = time;
            this.Size = p.GetEncodedLength();
            // AckEliciting is taken from CarriesNonStreamFrames and InFlight from
            // ContainsAckEliciting; the loss code reads these two fields, not the packet's
            // methods.
            this.AckEliciting = p.CarriesNonStreamFrames();
            this.InFlight = p.ContainsAckEliciting();
        }
        public bool IsShortHeader()
        {
            // OnAckReceived applies the peer's ack delay to the RTT sample only when this is a
            // ShortHeaderPacket.
            return this.packet is ShortHeaderPacket;
        }
        public QuicPacket GetPacket()
        {
            return this.packet;
        }
    }
    /// <summary>
    /// Send-side state for one packet-number space. It holds the records not yet acknowledged or
    /// declared lost, plus the times that LossDetector combines across spaces to arm its timer.
    /// </summary>
    internal sealed class LossDetectionSpace
    {
        /// <summary>
        /// Zero means no packet is waiting on the time threshold; DetectLostPackets resets and
        /// recomputes it.
        /// </summary>
        internal long EarliestLossTime;
        internal long LastAckElicitingSentTime;
        private LossDetector sender;
        /// <summary>
        /// The walks in CollectAckedPackets and DetectLostPackets depend on head-to-tail order by
        /// increasing packet number, which InsertSorted keeps using the number as key.
        /// </summary>
        internal OrderedNodeList SentPackets = new OrderedNodeList();
        /// <summary>
        /// -1 means nothing acknowledged or sent yet; both are raised only, never lowered.
        /// </summary>
        internal long LargestAcked = -1;
        internal long LargestSent = -1;
        // The AckedPackets and LostPackets are just used to store transient lists
        // of packet number to reduce memory allocation.  Every time we use them,
        // we need to clear them first.
        private ObjectList3 AckedPackets = new ObjectList3();
        private ObjectList3 LostPackets = new ObjectList3();
        public LossDetectionSpace(LossDetector s)
        {
            this.sender = s;
        }
        /// <summary>
        /// Records the packet with the current time and raises LargestSent.
        /// </summary>
        public void OnPacketSent(QuicPacket packet)
        {
            var pn = packet.GetPacketNumber();
            var p = new SentPacket(packet, ArrayUtil.CurrentTimeMillis());
            this.SentPackets.InsertSorted(pn, p);
            if (pn > this.LargestSent)
            {
                this.LargestSent = pn;
            }
            // LastAckElicitingSentTime, the base for this space's PTO deadline, moves only when
            // both AckEliciting and InFlight are set.
            if (p.AckEliciting)
            {
                if (p.InFlight)
                {
                    this.LastAckElicitingSentTime = p.SendTime;
                }
                this.sender.Connection.ProcessAckedPacket(p);
            }
        }
        /// <summary>
        /// Returns false, with nothing else done, when the frame acknowledged no outstanding
        /// record; LargestAcked is still raised first. The order matters: collect acked records,
        /// take an RTT sample, then detect loss with the fresh RTT and new LargestAcked. Lost
        /// records are reported before acked ones.
        /// </summary>
        public bool OnAckReceived(AckFrame ack, long receiveTime)
        {
            // Update Packet Number Spaces' LargestAcked
            var largest = ack.GetLargestAcknowledged();
            if (largest > this.LargestAcked)
            {
                this.LargestAcked = largest;
            }
            // ACK Frame is received. Remove all sent packets contained by ACK Frame.
            var ackedPkts = this.CollectAckedPackets(ack);
            if (ackedPkts.Count == 0)
            {
                return false;
            }
            // CollectAckedPackets adds records in increasing number order, so the last one is the
            // highest newly acknowledged.
            SentPacket largestAckedPacket = (SentPacket)ackedPkts[ackedPkts.Count - 1];
            // An RTT sample is taken only when the frame's largest acknowledged number was itself
            // outstanding here and at least one acked record is InFlight.
            if ((largestAckedPacket.PacketNumber == ack.GetLargestAcknowledged()) && this.AnyInFlight(ackedPkts))
            {
                // Update RTT
                int ackDelay = 0;
                if (largestAckedPacket.IsShortHeader())
                {
                    // The peer's AckDelay is converted with EncodeDelay, using the connection's
                    // GetTransportLimit value as exponent, then capped at the peer's MaxAckDelay.
                    // Example: 8000 with exponent 3 gives 64, capped to 25 if MaxAckDelay is 25.
                    ackDelay = (int)System.Math.Min(AckFrame.EncodeDelay(ack.AckDelay, this.sender.Connection.GetTransportLimit()), (long)this.sender.Connection.GetPeerTransportParameters().MaxAckDelay);
                }
                // Raw sample is receive time minus send time: sent at 1000 and acked at 1040 gives
                // 40 ms.
                this.sender.Rtt.UpdateRtt((int)(receiveTime - largestAckedPacket.SendTime), ackDelay);
                if (this.sender.Connection.IsRttLogEnabled())
                {
                    this.sender.Connection.LogDebug(this.sender.Rtt.ToString());
                }
            }
            var newlyLostPackets = this.DetectLostPackets();
            if (newlyLostPackets.Count > 0)
            {
                this.sender.Connection.ProcessLostPackets(newlyLostPackets);
            }
            this.sender.Connection.ProcessAckedPackets(ackedPkts);
            this.TracePackets("On receive ACK", ackedPkts, newlyLostPackets);
            return ackedPkts.Count > 0;
        }
        /// <summary>
        /// Removes and returns the lowest-numbered record whose InFlight flag is set, skipping
        /// others; returns null when there is none.
        /// </summary>
        public SentPacket TakeInFlightPacket()
        {
            var space = this.SentPackets.GetHead();
            while (space != null)
            {
                var p = (SentPacket)(space.value);
                if (!p.InFlight)
                {
                    space = space.next;
                    continue;
                }
                this.SentPackets.RemoveNode(space);
                return p;
            }
            return null;
        }
        /// <summary>
        /// Two-pointer walk: records upward from the head and ack ranges from the last pair, which
        /// is the lowest because AckRanges is stored highest first. Each run of records inside
        /// [m,n] is added to the shared AckedPackets list and passed to ReplaceNode. Example:
        /// records 3,4,5,7,9 with ranges [7,9,3,4] collect 3,4,7,9 and leave 5. The returned list
        /// is reused and cleared by the next call.
        /// </summary>
        public ObjectList3 CollectAckedPackets(AckFrame a)
        {
            this.AckedPackets.Clear();
            var iter = this.SentPackets.GetHead();
            if (iter == null)
            {
                return AckedPackets;
            }
            var p = (SentPacket)(iter.value);
            var i = a.AckRanges.Length - 2;
            while (iter != null && i >= 0)
            {
                var m = a.AckRanges[i];
                var n = a.AckRanges[i + 1];
                if ((p.PacketNumber <= n) && (p.PacketNumber >= m))
                {
                    var start = iter;
                    var end = iter;
                    while (iter != null && p.PacketNumber <= n)
                    {
                        this.AckedPackets.Add(p);
                        end = iter;
                        iter = iter.next;
                        if (iter != null) p = (SentPacket)(iter.value);
                    }
                    this.SentPackets.ReplaceNode(start, end);
                    i = i - 2;
                }
                else if (p.PacketNumber > n)
                {
                    i = i - 2;
                }
                else
                {
                    // The record is below this range and stays unacknowledged; skip records until
                    // one reaches m.
                    while (iter != null && p.PacketNumber < m)
                    {
                        iter = iter.next;
                        if (iter != null) p = (SentPacket)(iter.value);
                    }
                }
            }
            return AckedPackets;
        }
        /// <summary>
        /// lossDelay is 9/8 of the larger of the latest and smoothed RTT, at least 1 ms. Only
        /// records at or below LargestAcked are judged. One is lost if it was sent at or before now
        /// - lossDelay, or if LargestAcked is at least its number + 3. Example: RTTs 40 and 32 give
        /// 45; at time 1000 with LargestAcked 10, record 7 sent at 990 is lost by count, while
        /// record 8 sets EarliestLossTime to 1035.
        /// </summary>
        public ObjectList3 DetectLostPackets()
        {
            // Clear the list
            this.LostPackets.Clear();
            // Reset so that a space with no remaining candidates reports no loss time to
            // GetEarliestTimeAndSpace.
            this.EarliestLossTime = 0;
            var lossDelay = (long)(TimeThresholdFactor * System.Math.Max(this.sender.Rtt.GetLatestRtt(), this.sender.Rtt.GetSmoothedRtt()));
            lossDelay = System.Math.Max(lossDelay, 1);
            // Packets sent before this time are deemed lost.
            var lostSendTime = ArrayUtil.CurrentTimeMillis() - lossDelay;
            var iter = this.SentPackets.GetHead();
            while (iter != null)
            {
                var item = iter;
                var p = (SentPacket)(item.value);
                // Advance before the current node may be removed.
                iter = iter.next;
                if (p.PacketNumber > this.LargestAcked)
                {
                    // Records are in increasing order, so every record from here on is above
                    // LargestAcked too.
                    break;
                }
                if (p.SendTime <= lostSendTime || this.LargestAcked >= (p.PacketNumber + 3))
                {
                    this.SentPackets.RemoveNode(item);
                    this.LostPackets.Add(p);
                    if (p.SendTime <= lostSendTime)
                    {
                        if (sender.Connection.IsLossLogEnabled())
                        {
                            sender.LogSend(
                                $"Packet lost detected: PktNum({p.PacketNumber}), Reason: Time threshold exceed. SendTime({p.SendTime}), LossTime({lostSendTime})");
                        }
                    }
                    else
                    {
                        if (sender.Connection.IsLossLogEnabled())
                        {
                            sender.LogSend(
                                $"Packet lost detected: PktNum({p.PacketNumber}), Reason: Packet threshold exceed. CurrentAckedPacketNum({this.LargestAcked})");
                        }
                    }
                }
                else
                {
                    // Zero is the "unset" value, so the first candidate sets the time outright and
                    // later ones take the minimum.
                    if (this.EarliestLossTime == 0)
                    {
                        this.EarliestLossTime = p.SendTime + lossDelay;
                    }
                    else
                    {
                        this.EarliestLossTime = System.Math.Min(this.EarliestLossTime, p.SendTime + lossDelay);
                    }
                }
            }
            return this.LostPackets;
        }
        /// <summary>
        /// True while any record remains, whatever its InFlight flag.
        /// </summary>
        public bool HasInFlight()
        {
            return this.SentPackets.GetHead() != null;
        }
        /// <summary>
        /// Removes and returns each record whose packet carries at least one StreamFrame for
        /// streamId; one matching frame is enough.
        /// </summary>
        public ObjectList3 RemoveStreamPackets(long streamId)
        {
            var ret = new ObjectList3();
            var iter = this.SentPackets.GetHead();
            while (iter != null)
            {
                var item = iter;
                iter = iter.next;
                var p = (SentPacket)(item.value);
                var ef = p.GetPacket().GetFrames();
                for (var i = 0; i < ef.Count; i++)
                {
                    var f = (Frame)(ef[i]);
                    if ((f is StreamFrame) && ((StreamFrame)f).StreamId == streamId)
                    {
                        ret.Add(p);
                        this.SentPackets.RemoveNode(item);
                        break;
                    }
                }
            }
            return ret;
        }
        private bool AnyInFlight(ObjectList3 a)
        {
            for (var i = 0; i < a.Count; i++)
            {
                if (((SentPacket)(a[i])).InFlight) return true;
            }
            return false;
        }
        /// <summary>
        /// Builds the log line only when loss logging is enabled, and lists the records still
        /// outstanding after this ACK.
        /// </summary>
        private void TracePackets(string str, ObjectList3 a, ObjectList3 b)
        {
            if (!this.sender.Connection.IsLossLogEnabled())
            {
                return;
            }
            string s = str;
            s += ", Acked Packets: [" + this.FormatPacketNumbers(a) + "]";
            s += ", Loss Packets: [" + this.FormatPacketNumbers(b) + "]";
            s += ", UnAcked Packets: [" + this.FormatPacketNumbers(this.SentPackets.ToList()) + "]";
            this.sender.LogSend(s);
        }
        private string FormatPacketNumbers(ObjectList3 lst)
        {
            if (lst == null || lst.Count == 0)
            {
                return "EMPTY";
            }
            var str = "";
            for (var i = 0; i < lst.Count; i++)
            {
                var p = (SentPacket)(lst[i]);
                if (i > 0)
                {
                    str += ",";
                }
                str += p.PacketNumber;
            }
            return str;
        }
        /// <summary>
        /// Static and mutable, so one value is shared by every space of every connection.
        /// </summary>
        public static double TimeThresholdFactor = 1.125;  // 9/8
    }
    internal sealed partial class LossDetector
    {
        /// <summary>
        /// Indexed directly by QuicPacket.GetPacketSpace, so valid spaces are 0, 1 and 2.
        /// </summary>
        private LossDetectionSpace[] PktNumSpaces;
        public long SpareCounter1;
        public long SpareCounter2;
        public long SpareCounter3;
        internal RttEstimator Rtt;
        internal int PtoCount;
        /// <summary>
        /// Absolute deadline in milliseconds written by SetLossDetectionTimer; zero means disarmed.
        /// </summary>
        internal long LossDetectionTimer;
        public LossDetector(QuicConnection conn)
        {
            this.PktNumSpaces = new LossDetectionSpace[3];
            this.Connection = conn;
            this.Rtt = this.Connection.GetPacketNumberSpace();
            this.PktNumSpaces[0] = new LossDetectionSpace(this); //PKT_INITIAL;
            this.PktNumSpaces[1] = new LossDetectionSpace(this); //PKT_HANDSHAKE;
            this.PktNumSpaces[2] = new LossDetectionSpace(this); //PKT_APP_DATA;
        }
        /// <summary>
        /// Packets that are not ack-eliciting or have a negative space are not tracked. The timer
        /// is re-armed only when the packet carries non-stream frames.
        /// </summary>
        public void OnPacketSent(QuicPacket packet)
        {
            if (!packet.ContainsAckEliciting() || packet.GetPacketSpace() < 0)
            {
                return;
            }
            this.PktNumSpaces[packet.GetPacketSpace()].OnPacketSent(packet);
            if (packet.CarriesNonStreamFrames())
            {
                this.SetLossDetectionTimer();
            }
        }
        /// <summary>
        /// Does nothing more when the ACK newly acknowledged no record. Otherwise it passes the
        /// space's LargestAcked to the crypto context, resets PtoCount only once CanProcessPackets
        /// is true, and re-arms the timer.
        /// </summary>
        public void OnAckReceived(int epoch, AckFrame a, long receiveTime)
        {
            if (!this.PktNumSpaces[epoch].OnAckReceived(a, receiveTime))
            {
                return;
            }
            this.Connection.GetCryptoContext().UpdateLargestPacketNumber(epoch, true, this.PktNumSpaces[epoch].LargestAcked);
            if (this.Connection.CanProcessPackets())
            {
                this.PtoCount = 0;
            }
            this.SetLossDetectionTimer();
        }
        public SentPacket TakeInFlightPacket(int space)
        {
            var p = this.PktNumSpaces[space].TakeInFlightPacket();
            return p;
        }
        /// <summary>
        /// Priority order: a pending time-threshold loss time wins; otherwise, when nothing is
        /// outstanding and CanProcessPackets is true, the timer is disarmed; in every other case
        /// the PTO deadline is used.
        /// </summary>
        public void SetLossDetectionTimer()
        {
            var ret = this.GetEarliestTimeAndSpace();
            var time = ret[0];
            if (time != 0)
            {
                this.LossDetectionTimer = time;
                if (this.Connection.IsLossLogEnabled()) this.LogSend($"Update the LossDetectionTimer to {this.LossDetectionTimer}(Time Threshold Loss Detection)");
                return;
            }
            if (!this.HasAckElicitingInFlight() && this.Connection.CanProcessPackets())
            {
                this.LossDetectionTimer = 0;
                return;
            }
            // Calculate the PTO
            var ret1 = this.GetPTOTimeAndSpace();
            this.LossDetectionTimer = ret1[0];
            if (this.Connection.IsLossLogEnabled()) this.LogSend($"Update the LossDetectionTimer to {this.LossDetectionTimer}(PTO count({this.PtoCount}))");
        }
        /// <summary>
        /// Mirrors SetLossDetectionTimer's cases. A pending loss time declares loss in that space
        /// and re-arms without touching PtoCount. Otherwise it is a probe timeout: the sender state
        /// is set from the handshake keys or the PTO space, PtoCount grows, and the next PTO
        /// doubles.
        /// </summary>
        public void OnLossDetectionTimeout()
        {
            var ret = this.GetEarliestTimeAndSpace();
            var time = ret[0];
            var space = (int)ret[1];
            if (time != 0)
            {
                // Time threshold loss detection. Declare lost.
                var lostPkts = this.PktNumSpaces[space].DetectLostPackets();
                // A nonzero loss time means some record was waiting on the time threshold, so an
                // empty result is treated as an internal error.
                if (lostPkts.Count == 0) throw new EdiException("BUG: lossPackets.size() == 0");
                this.Connection.ProcessLostPackets(lostPkts);
                if (this.Connection.IsLossLogEnabled()) this.LogSend("Packets lost detected, Reason: Time threshold exceed.");
                this.SetLossDetectionTimer();
                return;
            }
            if (!this.HasAckElicitingInFlight())
            {
                // SetLossDetectionTimer disarms the timer when nothing is outstanding and
                // CanProcessPackets is true, so reaching here in that state throws.
                if (this.Connection.CanProcessPackets()) throw new EdiException("BUG: peerCompletedAddressValidation");
                if (this.AnyEncryptionKeysAvailable())
                {
                    this.Connection.SetSenderState(1, false);
                }
                else
                {
                    this.Connection.SetSenderState(0, false);
                }
            }
            else
            {
                if (this.Connection.IsLossLogEnabled()) this.LogSend("PTO timeout, Try to send one/two more packets");
                var ret1 = this.GetPTOTimeAndSpace();
                this.Connection.SetSenderState((int)ret1[1], true);
            }
            this.PtoCount++;
            this.SetLossDetectionTimer();
        }
        /// <summary>
        /// Only spaces 0 and 1 can be discarded. Their outstanding records are returned, the list
        /// is replaced, both times and PtoCount are reset, and the timer is recomputed without
        /// them.
        /// </summary>
        public ObjectList3 DiscardSpace(int space)
        {
            if (space == 2)
            {
                throw new EdiException("BUG: discard APP Packet Number Space");
            }
            var pNS = this.PktNumSpaces[space];
            var ef = pNS.SentPackets.ToList();
            pNS.SentPackets = new OrderedNodeList();
            pNS.LastAckElicitingSentTime = 0;
            pNS.EarliestLossTime = 0;
            this.PtoCount = 0;
            this.SetLossDetectionTimer();
            return ef;
        }
        /// <summary>
        /// Returns {time, space} for the smallest nonzero EarliestLossTime, with ties going to the
        /// lower index. Example: 0, 500, 450 gives {450, 2}. When all are zero it returns {0, 2},
        /// and callers test time only.
        /// </summary>
        private long[] GetEarliestTimeAndSpace()
        {
            long time = PktNumSpaces[0].EarliestLossTime;
            var space = 0;
            var s1 = PktNumSpaces[1];
            if (time == 0 || (s1.EarliestLossTime != 0 && s1.EarliestLossTime < time))
            {
                space = 1;
                time = s1.EarliestLossTime;
            }
            var s2 = PktNumSpaces[2];
            if (time == 0 || (s2.EarliestLossTime != 0 && s2.EarliestLossTime < time))
            {
                space = 2;
                time = s2.EarliestLossTime;
            }
            return new long[] { time, space };
        }
        private long[] GetPTOTimeAndSpace()
        {
            var s0 = PktNumSpaces[0];
            var s1 = PktNumSpaces[1];
            var s2 = PktNumSpaces[2];
            // Base PTO from the estimator, doubled for each consecutive timeout: 300 ms with
            // PtoCount 2 gives 1200.
            var pto = Rtt.GetPtoDuration(0L) * (1 << PtoCount);
            long duration = 0;
            int space = 0;
            // With nothing outstanding the deadline counts from now. The space is 1 when either
            // handshake key exists and 0 otherwise.
            if (!HasAckElicitingInFlight())
            {
                if (this.Connection.CanProcessPackets())
                {
                    throw new EdiException("BUG: peerCompletedAddressValidation");
                }
                if (AnyEncryptionKeysAvailable())
                {
                    return new long[] { ArrayUtil.CurrentTimeMillis() + pto, 1 }; // Handshake
                }
                else
                {
                    return new long[] { ArrayUtil.CurrentTimeMillis() + pto, 0 }; // Initial
                }
            }
            // Starting from duration 0, the first space with records is taken outright; later
            // spaces win only with a smaller positive deadline.
            if (s0.HasInFlight())
            {
                var t0 = s0.LastAckElicitingSentTime + pto;
                if (duration == 0 || (t0 > 0 && t0 < duration))
                {
                    duration = t0;
                    space = 0;
                }
            }
            if (s1.HasInFlight())
            {
                var t1 = s1.LastAckElicitingSentTime + pto;
                if (duration == 0 || (t1 > 0 && t1 < duration))
                {
                    duration = t1;
                    space = 1;
                }
            }
            // The application space is considered only after the handshake is confirmed, and its
            // deadline also adds the peer's MaxAckDelay, doubled the same way as pto.
            if (Connection.IsHandshakeConfirmed() && s2.HasInFlight())
            {
                var t2 = s2.LastAckElicitingSentTime + pto
                         + Connection.GetPeerTransportParameters().MaxAckDelay * (1 << PtoCount);
                if (duration == 0 || (t2 > 0 && t2 < duration))
                {
                    duration = t2;
                    space = 2;
                }

            }
            return new long[] { duration, space };
        }
        private bool AnyEncryptionKeysAvailable()
        {
            return (this.Connection.GetCryptoContext().GetHandshakeWriteKey() != null)
             || (this.Connection.GetCryptoContext().GetHandshakeReadKey() != null);
        }
        /// <summary>
        /// True when any of the three spaces still holds records.
        /// </summary>
        public bool HasAckElicitingInFlight()
        {
            return this.PktNumSpaces[0].HasInFlight() ||
                   this.PktNumSpaces[1].HasInFlight() ||
                   this.PktNumSpaces[2].HasInFlight();
        }
        /// <summary>
        /// Only the application space, index 2, is searched for stream packets.
        /// </summary>
        public ObjectList3 RemoveStreamPackets(long streamId)
        {
            return this.PktNumSpaces[2].RemoveStreamPackets(streamId);
        }
        public void LogSend(string str)
        {
            this.Connection.LogDebug("[Send Manager] " + str);
        }
    }
    /// <summary>
    /// Receive-side state for one packet-number space. AckNeeded marks new numbers to acknowledge,
    /// SendAckNow forces the next BuildAck, AckAlarm is an absolute deadline with zero meaning
    /// none, and LastSentAck stays null until the first BuildAck.
    /// </summary>
    internal sealed class ReceivedPacketSpace
    {
        // Largest Packet Number received
        internal long LargestReceived;
        // Receipt time of Largest Packet Number
        internal long LargestReceivedTime;
        /// <summary>
        /// OnPacketReceived ignores packet numbers below this.
        /// </summary>
        internal long LowestAccepted;
        // Sorted in increasing packet order
        internal AckRangeSet ReceivedRanges = new AckRangeSet();
        /// <summary>
        /// With exponent 3, DecodeDelay divides by 8.
        /// </summary>
        internal int AckDelayExponent = 3;
        // The maximum delay that endpoint MAY defer sending ACK frame
        internal long MaxAckDelay;
        internal bool AckNeeded;
        internal bool SendAckNow;      // True: means Ack must be sent
        internal int PacketsSinceAck;       /**< ack-eliciting pkts since last ACK */
        internal long AckAlarm;
        internal AckFrame LastSentAck;
        private AckManager hr;
        public ReceivedPacketSpace(AckManager hr)
        {
            this.hr = hr;
        }
        /// <summary>
        /// HasOtherAckShouldBeSent(num) is evaluated before num is recorded, because it asks
        /// whether num was missing from the last ACK sent. The largest-received time is refreshed
        /// on &gt;=, so a repeat of the largest moves it too. AckNeeded is set only for new
        /// ack-eliciting numbers, but duplicates still reach SetAckAlarm.
        /// </summary>
        public void OnPacketReceived(QuicPacket packet)
        {
            long num = packet.GetPacketNumber();
            if (num < LowestAccepted)
            {
                return;
            }
            var pre = HasOtherAckShouldBeSent(num);
            if (num >= LargestReceived)
            {
                LargestReceived = num;
                this.LargestReceivedTime = ArrayUtil.CurrentTimeMillis();
            }
            var b = this.ReceivedRanges.AddNumber(num);
            var ack = packet.ContainsAckEliciting();
            if (b && ack)
            {
                AckNeeded = true;
            }
            if (ack)
            {
                this.SetAckAlarm(this.LargestReceivedTime, pre);
            }
        }
        /// <summary>
        /// Cuts the given flat range pairs out of ReceivedRanges and, when receive logging is on,
        /// logs the recorded start/end values two at a time.
        /// </summary>
        public void ProcessAckedRanges(long[] ackRanges)
        {
            var l = this.ReceivedRanges.RemoveRanges(ackRanges);
            if (hr.Connection.IsReceivedPacketLogEnabled())
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Acked Packets: ");
                for (var i = 0; i < l.Count; i += 2)
                {
                    sb.Append("[" + l[i] + ", " + l[i + 1] + "]");
                }
                this.TraceRanges(sb.ToString());
            }
        }
        /// <summary>
        /// Before the first ACK, or once SendAckNow is set, nothing else is counted. Otherwise
        /// SendAckNow is set for a late packet missing from the last ACK, for the second
        /// ack-eliciting packet since that ACK, or for a fresh gap above it; failing those, an
        /// alarm is set once at time + MaxAckDelay. Example: last ACK up to 10, then 12 arrives:
        /// the alarm is set, then the new [12,12] range forces an immediate ACK.
        /// </summary>
        private void SetAckAlarm(long time, bool preOtherAckShouldBeSent)
        {
            // No Ack has been sent
            if (this.LastSentAck == null)
            {
                if (!this.SendAckNow)
                {
                    this.hr.LogReceive("Queueing ACK because the first packet should be acknowledged.");
                }
                this.SendAckNow = true;
                return;
            }
            if (this.SendAckNow)
            {
                return;
            }
            this.PacketsSinceAck++;
            if (preOtherAckShouldBeSent)
            {
                this.SendAckNow = true;
            }
            if (this.PacketsSinceAck >= 2)
            {
                this.hr.LogReceive("Queueing ACK because we have " + this.PacketsSinceAck + " received after the last ACK");
                this.SendAckNow = true;
            }
            else if (this.AckAlarm == 0)
            {
                // Set only when unset, so later packets do not push the deadline back.
                this.AckAlarm = time + MaxAckDelay;
                this.hr.LogReceive($"Set ACK Alarm to {this.AckAlarm}");
            }
            if (HasOtherAckShouldBeSent())
            {
                this.SendAckNow = true;
            }
            if (this.SendAckNow)
            {
                // An immediate ACK makes the alarm pointless, which also keeps GetAlarmTime from
                // reporting it.
                this.AckAlarm = 0;
            }
        }
        private bool HasOtherAckShouldBeSent(long num)
        {
            if (this.LastSentAck == null || num < LowestAccepted)
            {
                return false;
            }
            // True for a number below the largest the last ACK reported but outside all its
            // ranges. Example: last ranges [8,10],[3,5] and num 6 gives true.
            return num < this.LastSentAck.GetLargestAcknowledged() && !this.LastSentAck.ContainsPacket(num);
        }
        private bool HasOtherAckShouldBeSent()
        {
            if (this.LastSentAck == null)
            {
                return false;
            }
            var least = this.ReceivedRanges.GetLast();
            // The newest range is a single number starting at least two above the last ACK's
            // largest, so a gap has just opened after it.
            return least != null && least.Start > (LastSentAck.GetLargestAcknowledged() + 1) && least.GetLength() == 1;
        }
        /// <summary>
        /// Returns null when nothing new needs acknowledging. For 1-RTT it also waits for
        /// SendAckNow or an expired alarm; other spaces send as soon as AckNeeded is set. Building
        /// the frame clears all scheduling state and keeps the frame as LastSentAck.
        /// </summary>
        public AckFrame BuildAck(bool is1RTT)
        {
            if (!this.AckNeeded)
                return null;
            var time = ArrayUtil.CurrentTimeMillis();
            if (is1RTT)
            {
                if (!this.SendAckNow && (this.AckAlarm == 0 || this.AckAlarm > time)) return null;
                if (!this.SendAckNow && this.AckAlarm != 0)
                {
                    hr.LogReceive("Sending ACK because the ACK timer expired");
                }
            }
            AckFrame ack = new AckFrame();
            // Time since the largest packet arrived, scaled by DecodeDelay: 4 ms with exponent 3
            // gives 4000 / 8 = 500.
            ack.AckDelay = (int)AckFrame.DecodeDelay(time - this.LargestReceivedTime, this.AckDelayExponent);
            ack.AckRanges = this.GetSortedRanges(ack.AckDelay);
            this.LastSentAck = ack;
            this.AckAlarm = 0;
            this.SendAckNow = false;
            AckNeeded = false;
            PacketsSinceAck = 0;
            return ack;
        }
        /// <summary>
        /// Flattens the ranges highest first, as AckFrame expects. When CountFittingRanges says
        /// only k ranges fit, the lower ranges are cut from ReceivedRanges, so they are never
        /// reported again. Example: 5 ranges with k = 3 keep 6 values and drop 4, and the log names
        /// the end of the highest dropped range.
        /// </summary>
        private long[] GetSortedRanges(long ackDelay)
        {
            if (this.ReceivedRanges.IsEmpty())
            {
                return new long[0];
            }
            // Sorted in decreasing packet order
            var l = this.ReceivedRanges.ToList();
            var rets = new long[l.Count * 2];
            var j = 0;
            for (var i = l.Count - 1; i >= 0; i--)
            {
                var r = (AckRange)(l[i]);
                rets[j++] = r.Start;
                rets[j++] = r.End;
            }
            var k = AckFrame.CountFittingRanges(rets, ackDelay);
            if ((k * 2) == rets.Length)
            {
                return rets;
            }
            var arr1 = new long[k * 2];
            var arr2 = new long[rets.Length - 2 * k];
            ArrayUtil.Copy(rets, 0, arr1, 0, k * 2);
            ArrayUtil.Copy(rets, k * 2, arr2, 0, rets.Length - k * 2);
            this.ReceivedRanges.RemoveRanges(arr2);
            hr.LogReceive($"The number of Ack ranges are too large, drop the Ack ranges below {arr2[1]}");
            return arr1;
        }
        private void TraceRanges(string str)
        {
            if (!hr.Connection.IsReceivedPacketLogEnabled())
            {
                return;
            }
            var builder = new StringBuilder();
            if (str.Length > 0)
            {
                builder.Append(str + ", ");
            }
            builder.Append("LargestPacketNum: " + this.LargestReceived + ", ");
            builder.Append("LargestPacketRecvTime: " + this.LargestReceivedTime + ", ");
            builder.Append("Packet Num Ranges: ");
            var lst = this.ReceivedRanges.ToList();
            for (var i = 0; i < lst.Count; i++)
            {
                var r = (AckRange)(lst[i]);
                builder.Append("[" + r.Start + ", " + r.End + "]");
            }
            builder.Append(",");
            this.hr.LogReceive(builder.ToString());
        }
    }
    internal sealed partial class AckManager
    {
        /// <summary>
        /// Indexed directly by QuicPacket.GetPacketSpace, as spaces 0, 1 and 2.
        /// </summary>
        private ReceivedPacketSpace[] PktNumSpaces;
        public AckManager(QuicConnection t)
        {
            this.PktNumSpaces = new ReceivedPacketSpace[3];
            this.Connection = t;
            this.PktNumSpaces[0] = new ReceivedPacketSpace(this); //PKT_INITIAL;
            this.PktNumSpaces[1] = new ReceivedPacketSpace(this); //PKT_HANDSHAKE;
            this.PktNumSpaces[2] = new ReceivedPacketSpace(this); //PKT_APP_DATA;
        }
        /// <summary>
        /// Packets with a negative space are ignored; after recording, the crypto context is given
        /// that space's LargestReceived.
        /// </summary>
        public void OnPacketReceived(QuicPacket packet)
        {
            if (packet.GetPacketSpace() < 0)
            {
                return;
            }
            PktNumSpaces[packet.GetPacketSpace()].OnPacketReceived(packet);
            Connection.GetCryptoContext().UpdateLargestPacketNumber(packet.GetPacketSpace(), false, PktNumSpaces[packet.GetPacketSpace()].LargestReceived);
        }
        public AckFrame BuildAck(int epoch, bool is1RTT)
        {
            return this.PktNumSpaces[epoch].BuildAck(is1RTT);
        }
        /// <summary>
        /// Earliest nonzero ACK alarm across the three spaces, or 0 when none is set; long.MaxValue
        /// stands for "none found" during the scan.
        /// </summary>
        public long GetAlarmTime()
        {
            long rsp = PktNumSpaces[0].AckAlarm;
            long asp = PktNumSpaces[1].AckAlarm;
            long dsp = PktNumSpaces[2].AckAlarm;
            long ret = long.MaxValue;
            if (rsp > 0 && rsp < ret)
            {
                ret = rsp;
            }
            if (asp > 0 && asp < ret)
            {
                ret = asp;
            }
            if (dsp > 0 && dsp < ret)
            {
                ret = dsp;
            }
            if (ret != long.MaxValue)
            {
                return ret;
            }
            return 0;
        }
        /// <summary>
        /// Cuts the ranges carried by frame f out of that space's received set.
        /// </summary>
        public void ProcessSentAck(int epoch, AckFrame f)
        {
            this.PktNumSpaces[epoch].ProcessAckedRanges(f.AckRanges);
        }
        public void LogReceive(string str)
        {
            this.Connection.LogDebug("[Receive Manager] " + str);
        }
    }
    internal sealed partial class PacketBuffer2 : PacketBuffer3
    {
        /// <summary>
        /// PacketBuffer2 layers variable-length integers and length-prefixed data on PacketBuffer3;
        /// its GetDataLength and GetPosition hide the base members.
        /// </summary>
        public PacketBuffer2()
        {
        }
        public PacketBuffer2(byte[] b) : base(b)
        {
        }
        //|  2MSB |                   6--0LSB bits                   |  Length   |   Usable Bits     |Range
        //|  00   |                                                  |  1 Byte   |       6bit        |0-63
        //|  01   |                                                  |  2 Bytes  |      14bit        |0-16,383 (16 Kilobytes)
        //|  10   |                                                  |  4 Bytes  |      30bit        |0-1,073,741,823 (1 Gigabyte)
        //|  11   |                                                  |  8 Bytes  |      62bit        |0-4,611,686,018,427,387,903 (4 Exobytes)
        //
        // 计算压缩后所需字节数
        public static int GetVarIntSize(long i)
        {
            // Negative values throw. The bounds 63, 16383, 2^30-1 and 2^62-1 give 1, 2, 4 and 8
            // bytes, so 300 needs 2.
            if (i < 0)
            {
                throw new EdiException(-1, "Failed to write variable length integer: " + i);
            }
            else if (i <= 63)
            {
                return 1;
            }
            else if (i <= 16383)
            {
                return 2;
            }
            else if (i <= 1073741823)
            {
                return 4;
            }
            else if (i <= 4611686018427387903L)
            {
                return 8;
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// Writes big-endian with the length code ORed into the top two bits of the first byte
        /// (0x40, 0x80, 0xC0). Example: 300 is 0x012C and is written as 0x41 0x2C.
        /// </summary>
        public void WriteVarInt(long i)
        {
            if (i >= 0 && i <= 63)
            {
                this.WriteByte((byte)i);
            }
            else if (i >= 0 && i <= 16383)
            {
                this.WriteInt8((((int)i) >> 8) | 0x40);
                this.WriteInt8(((int)i) & 0xff);
            }
            else if (i >= 0 && i <= 1073741823)
            {
                this.WriteInt8((((int)((i >> 24) & 0xff)) | 0x80));
                this.WriteInt8(((int)((i >> 16) & 0xff)));
                this.WriteInt8(((int)((i >> 8) & 0xff)));
                this.WriteInt8(((int)(i & 0xff)));
            }
            else if (i >= 0 && i <= 4611686018427387903L)
            {
                this.WriteInt8(((int)((i >> 56) & 0xff)) | 0xc0);
                this.WriteInt8(((int)((i >> 48) & 0xff)));
                this.WriteInt8(((int)((i >> 40) & 0xff)));
                this.WriteInt8(((int)((i >> 32) & 0xff)));
                this.WriteInt8(((int)((i >> 24) & 0xff)));
                this.WriteInt8(((int)((i >> 16) & 0xff)));
                this.WriteInt8(((int)((i >> 8) & 0xff)));
                this.WriteInt8(((int)(i & 0xff)));
            }
            else
            {
                throw new EdiException(-1, "Failed to write variable length integer.");
            }
        }
        /// <summary>
        /// Writes the byte length of i's encoding as a one-byte varint, then i itself. Example: 300
        /// gives 0x02 0x41 0x2C. Values outside 0 to 2^62-1 throw before anything is written.
        /// </summary>
        public void WriteLengthPrefixedVarInt(long i)
        {
            var l = 8;
            if (i >= 0 && i <= 63)
            {
                l = 1;
            }
            else if (i >= 0 && i <= 16383)
            {
                l = 2;
            }
            else if (i >= 0 && i <= 1073741823)
            {
                l = 4;
            }
            else if (i >= 0 && i <= 4611686018427387903L)
            {
                l = 8;
            }
            else
            {
                throw new EdiException(-1, "Invalid variable length integer.");
            }
            this.WriteVarInt(l);
            this.WriteVarInt(i);
        }
        /// <summary>
        /// The top two bits of the first byte give the byte count m = 1, 2, 4 or 8, which is stored
        /// in l[0] when l has room. The remaining six bits become the high part of the value.
        /// Example: 0x41 0x2C gives m = 2 and (1 &lt;&lt; 8) | 0x2C = 300.
        /// </summary>
        public long ReadVarIntWithSize(int[] l)
        {
            long q = this.ReadByte() & 0xff;
            var m = 1 << (((int)q & 0xc0) >> 6);
            // remove 2MSB
            q = q & 0x3f;
            if (l != null && l.Length > 0)
            {
                l[0] = m;
            }
            if (m == 1)
            {
                return q;
            }
            else if (m == 2)
            {
                return (q << 8 | (this.ReadByte() & 0xff));
            }
            else if (m == 4)
            {
                // The six prefix bits go above the 24 bits returned by ReadInt24.
                return (q << 24 | (this.ReadInt24()));
            }
            else if (m == 8)
            {
                // The six prefix bits go above the 56 bits returned by ReadInteger(7).
                return (q << 56 | (this.ReadInteger(7)));
            }
            throw new EdiException(-1, "Failed to decode variable length integer.");
        }
        /// <summary>
        /// Because this hides the base member, p.GetDataLength() on a PacketBuffer2 reads one
        /// varint, which every frame's ReadFrom relies on; casting to PacketBuffer3, as
        /// GetEncodedLength and PaddingFrame do, reaches the base member.
        /// </summary>
        public new long GetDataLength()
        {
            return this.ReadVarIntWithSize(null);
        }
        /// <summary>
        /// Reads the pair written by WriteLengthPrefixedVarInt and throws when the declared length
        /// differs from the width actually decoded.
        /// </summary>
        public new long GetPosition()
        {
            var l = (int)this.GetDataLength();
            var len = new int[1];
            var v = this.ReadVarIntWithSize(len);
            if (l != len[0])
            {
                throw new EdiException(-1, "Failed to decode length and variable length integer.");
            }
            return v;
        }
        public void WriteVarIntPair(long a, long b)
        {
            this.WriteVarInt(a);
            this.WriteLengthPrefixedVarInt(b);
        }
        /// <summary>
        /// Writes a varint length and then the bytes; an empty array produces only the single
        /// length byte 0x00.
        /// </summary>
        public void WriteBytes2(byte[] s)
        {
            this.WriteVarInt(s.Length);
            if (s.Length > 0)
            {
                this.WriteBytes(s);
            }
        }
        public override void Clear()
        {
            Position = 0;
            DataLength = 0;
        }
    }
    /// <summary>
    /// Base frame. Unknown type bytes produce a plain Frame whose ReadFrom consumes nothing;
    /// frameType stays -1 until set.
    /// </summary>
    internal class Frame
    {
        public int GetFrameType()
        {
            return frameType;
        }
        public virtual bool IsAckEliciting()
        {
            return true;
        }
        public virtual void ReadFrom(PacketBuffer2 s)
        {
        }
        public virtual void WriteTo(PacketBuffer2 t)
        {
        }
        /// <summary>
        /// Encodes into a scratch buffer and reads its size through the PacketBuffer3 cast, because
        /// PacketBuffer2.GetDataLength would instead decode a varint.
        /// </summary>
        public virtual int GetEncodedLength()
        {
            var w = new PacketBuffer2();
            this.WriteTo(w);
            return ((PacketBuffer3)w).GetDataLength();
        }
        /// <summary>
        /// Several type values share a class: 2 and 3 for AckFrame, 8 to 15 for StreamFrame, and
        /// pairs for MaxStreams, StreamsBlocked and ConnectionClose. Setting frameType to t
        /// afterwards lets the subclass see the exact value, such as StreamFrame's flag bits or
        /// AckFrame's 0x03.
        /// </summary>
        public static Frame CreateFrame(int t)
        {
            Frame f = null;
            switch (t)
            {
                case 0:
                    f = new PaddingFrame();
                    break;
                case 1:
                    f = new PingFrame();
                    break;
                case 2:
                case 3:
                    f = new AckFrame();
                    break;
                case 4:
                    f = new ResetStreamFrame();
                    break;
                case 5:
                    f = new StopSendingFrame();
                    break;
                case 6:
                    f = new CryptoFrame();
                    break;
                case 7:
                    f = new NewTokenFrame();
                    break;
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    f = new StreamFrame();
                    break;
                case 16:
                    f = new MaxDataFrame();
                    break;
                case 17:
                    f = new MaxStreamDataFrame();
                    break;
                case 18:
                case 19:
                    f = new MaxStreamsFrame();
                    break;
                case 20:
                    f = new DataBlockedFrame();
                    break;
                case 21:
                    f = new StreamDataBlockedFrame();
                    break;
                case 22:
                case 23:
                    f = new StreamsBlockedFrame();
                    break;
                case 24:
                    f = new NewConnectionIdFrame();
                    break;
                case 25:
                    f = new RetireConnectionIdFrame();
                    break;
                case 26:
                    f = new PathChallengeFrame();
                    break;
                case 27:
                    f = new PathResponseFrame();
                    break;
                case 29:
                    f = new ConnectionCloseFrame(29);
                    break;
                case 28:
                    f = new ConnectionCloseFrame(28);
                    break;
                case 30:
                    f = new HandshakeDoneFrame();
                    break;
                default:
                    f = new Frame();
                    break;
            }

            f.frameType = t;
            return f;
        }
        /// <summary>
        /// Reads a type byte, builds the frame and lets it consume its own body, until no bytes
        /// remain. A plain Frame consumes nothing, so the bytes after an unknown type are read as
        /// further frame types.
        /// </summary>
        public static ObjectList3 ParseFrames(byte[] pl)
        {
            var l = new ObjectList3();
            var p = new PacketBuffer2(pl);
            while (p.GetRemaining() > 0)
            {
                var f = Frame.CreateFrame(p.ReadByte());
                f.ReadFrom(p);
                l.Add(f);
            }

            return l;
        }
        protected internal int frameType = -1;
    }
    internal sealed class PaddingFrame : Frame
    {
        public int PaddingLength;
        public PaddingFrame()
        {
            this.PaddingLength = 1;
            this.frameType = 0x00;
        }
        public PaddingFrame(int v)
        {
            this.PaddingLength = v;
            this.frameType = 0x00;
        }
        public override bool IsAckEliciting()
        {
            return false;
        }
        /// <summary>
        /// Counts zero bytes from the current position to the first nonzero byte or the end, and
        /// moves the position there. The type byte already read by ParseFrames is itself zero and
        /// is not counted.
        /// </summary>
        public override void ReadFrom(PacketBuffer2 p)
        {
            var idx = ((PacketBuffer3)p).GetPosition();
            var i = idx;
            for (; i < ((PacketBuffer3)p).GetDataLength(); i++)
            {
                if (p.GetByte(i) != 0)
                {
                    break;
                }
            }
            p.SetPosition(i);
            this.PaddingLength = i - idx;
        }
        /// <summary>
        /// Writes PaddingLength zero bytes with no separate type byte, since the padding type 0x00
        /// is itself a zero byte.
        /// </summary>
        public override void WriteTo(PacketBuffer2 p)
        {
            var payload = new byte[PaddingLength];
            for (var i = 0; i < payload.Length; i++)
            {
                payload[i] = 0x00;
            }
            p.WriteBytes(payload);
        }
        public override string ToString()
        {
            return "PADDING: (" + this.PaddingLength + ")";
        }
    }
    internal sealed class PingFrame : Frame
    {
        public PingFrame()
        {
            frameType = 0x01;
        }
        public override void WriteTo(PacketBuffer2 p)
        {
            p.WriteInt8(0x01);
        }
        public override string ToString()
        {
            return "PING:";
        }
    }

    /// <summary>
    /// AckRanges holds flat inclusive [start,end] pairs ordered highest first, so AckRanges[1] is
    /// the largest acknowledged number; AckDelay holds the scaled wire value.
    /// </summary>
    internal sealed class AckFrame : Frame
    {
        public int AckDelay;
        public long[] AckRanges;
        public AckFrame()
        {
            this.frameType = 0x02;
        }
        public override bool IsAckEliciting()
        {
            return false;
        }
        /// <summary>
        /// Reads largest acknowledged, delay, range count and first range length, then a gap and
        /// length for each further range. Example: largest 20 and first range 2 give [18,20]; gap 1
        /// and length 3 then give end 18 - 1 - 2 = 15 and [12,15], leaving 16 and 17
        /// unacknowledged.
        /// </summary>
        public override void ReadFrom(PacketBuffer2 p)
        {
            var l = p.GetDataLength();
            this.AckDelay = (int)p.GetDataLength();
            var rangeCountValue = p.GetDataLength();
            // Every additional range carries at least a gap and a length varint.
            if (rangeCountValue < 0 || rangeCountValue > p.GetRemaining() / 2)
            {
                throw new EdiException(-1, "Invalid ACK range count.");
            }
            var rangeCount = (int)rangeCountValue;
            var firstRange = (int)p.GetDataLength();
            this.AckRanges = new long[2 + rangeCount * 2];
            var s = l - firstRange;
            this.AckRanges[0] = s;
            this.AckRanges[1] = l;
            for (var i = 1; i <= rangeCount; i++)
            {
                var gap = (int)p.GetDataLength();
                var length = (int)p.GetDataLength();
                l = s - gap - 2;
                s = l - length;
                this.AckRanges[i * 2] = s;
                this.AckRanges[i * 2 + 1] = l;
            }
            // Type 0x03 carries three trailing ECN counts, which are read and discarded.
            if (this.frameType == 0x03)
            {
                // ECT0, ECT1 and ECN-CE counts
                p.GetDataLength();
                p.GetDataLength();
                p.GetDataLength();
            }
        }
        /// <summary>
        /// Inverse of ReadFrom, with type byte 0x02. Example: [18,20,12,15] writes 20, the delay,
        /// 1, 2, then gap 18 - 15 - 2 = 1 and length 3.
        /// </summary>
        public override void WriteTo(PacketBuffer2 p)
        {
            p.WriteInt8(0x02);
            p.WriteVarInt(this.AckRanges[1]);
            p.WriteVarInt(this.AckDelay);
            p.WriteVarInt(this.AckRanges.Length / 2 - 1);
            p.WriteVarInt((int)(this.AckRanges[1] - this.AckRanges[0]));
            for (var i = 2; i < this.AckRanges.Length; i += 2)
            {
                var gap = this.AckRanges[i - 2] - this.AckRanges[i + 1] - 2;
                var length = this.AckRanges[i + 1] - this.AckRanges[i];
                p.WriteVarInt(gap);
                p.WriteVarInt(length);
            }
        }
        public override string ToString()
        {
            var w = "";
            if (this.AckRanges.Length > 0)
            {
                for (var i = 0; i < this.AckRanges.Length; i += 2)
                {
                    w += "[" + this.AckRanges[i] + "," + this.AckRanges[i + 1] + "] ";
                }
            }

            return "ACK: (AckDelay: " + this.AckDelay + ", AckRangeCount:" + (this.AckRanges.Length / 2) + ", AckRanges:" + w + ")";
        }
        /// <summary>
        /// Estimates the encoded size in bytes: type, largest, delay, a fixed 8 for the range
        /// count, and the first range. Each further range adds its gap and length, and counting
        /// stops at the first range that brings the total to 1200 or more. The result counts the
        /// first range, so it is at least 1.
        /// </summary>
        public static int CountFittingRanges(long[] rs, long ack_delay)
        {
            // 1(type) + Largest Acknowledged + Ack Delay + Ack Range Count + First Ack Range
            var l = 1 + PacketBuffer2.GetVarIntSize(rs[1]) + PacketBuffer2.GetVarIntSize(ack_delay) + 8 + PacketBuffer2.GetVarIntSize((int)(rs[1] - rs[0]));
            var c = 1;
            for (var i = 2; i < rs.Length; i += 2)
            {
                var g = rs[i - 2] - rs[i + 1] - 2;
                var r = rs[i + 1] - rs[i];
                l += PacketBuffer2.GetVarIntSize(g);
                l += PacketBuffer2.GetVarIntSize(r);
                if (l >= 1200)
                {
                    break;
                }
                else
                {
                    c += 1;
                }
            }

            return c;
        }
        public long GetLargestAcknowledged()
        {
            return this.AckRanges[1];
        }
        // t * 1000 / 2^exp
        public static long DecodeDelay(long t, int _exp)
        {
            // Example: 4 ms with exponent 3 gives 4000 / 8 = 500; integer division truncates.
            return t * 1000 / (1 << _exp);
        }
        // t * (2 ^ exponent) / 1000
        public static long EncodeDelay(long t, int _exp)
        {
            // Inverse of DecodeDelay: 500 with exponent 3 gives 500 * 8 / 1000 = 4.
            return (t * (1 << _exp) / 1000);
        }
        // this frame contains this packetNumber
        public bool ContainsPacket(long num)
        {
            // The early false return once num is above a pair depends on AckRanges being ordered
            // highest first.
            for (var i = 0; i < AckRanges.Length; i += 2)
            {
                var s = AckRanges[i];
                var e = AckRanges[i + 1];
                if (num >= s && num <= e)
                {
                    return true;
                }
                else if (num > e)
                {
                    return false;
                }
            }
            return false;
        }
    }
    internal sealed class ResetStreamFrame : Frame
    {
        public long StreamId;
        public long AppErrorCode;
        public long FinalSize;
        public ResetStreamFrame()
        {
            this.frameType = 0x04;
        }
        public ResetStreamFrame(long streamId, long appErrorCode, long finalSize)
        {
            this.frameType = 0x04;
            this.StreamId = streamId;
            this.AppErrorCode = appErrorCode;
            this.FinalSize = finalSize;
        }
        /// <summary>
        /// Each field is one varint, read through PacketBuffer2.GetDataLength.
        /// </summary>
        public override void ReadFrom(PacketBuffer2 p)
        {
            this.StreamId = p.GetDataLength();
            this.AppErrorCode = p.GetDataLength();
            this.FinalSize = p.GetDataLength();
        }
        public override void WriteTo(PacketBuffer2 p)
        {
            p.WriteInt8(0x04);
            p.WriteVarInt(this.StreamId);
            p.WriteVarInt(this.AppErrorCode);
            p.WriteVarInt(this.FinalSize);
        }
        public override string ToString()
        {
            return "RESET_STREAM: (StreamId: " + this.StreamId + ", AppErrorCode: " + this.AppErrorCode + ", FinalSize: " + this.FinalSize + ")";
        }
    }

    internal sealed class StopSendingFrame : Frame
    {
        public long StreamId;
        public long AppErrorCode;
        public StopSendingFrame()
        {
            this.frameType = 0x05;
        }

        public StopSendingFrame(long streamId, long appErrorCode)
        {
            this.frameType = 0x05;
            this.StreamId = streamId;
            this.AppErrorCode = appErrorCode;
        }

        public override void ReadFrom(PacketBuffer2 p)
        {
            this.StreamId = p.GetDataLength();
            this.AppErrorCode = p.GetDataLength();
        }

        public override void WriteTo(PacketBuffer2 p)
        {
            p.WriteInt8(0x05);
            p.WriteVarInt(this.StreamId);
            p.WriteVarInt(this.AppErrorCode);
        }

        public override string ToString()
        {
            return "STOP_SENDING: (" + "StreamId: " + this.StreamId + ", AppErrorCode: " + this.AppErrorCode + ")";
        }
    }
    internal sealed class CryptoFrame : Frame
    {
        public long Offset;
        public byte[] Data;
        public CryptoFrame()
        {
            this.frameType = 0x06;
        }

        public CryptoFrame(long offset, byte[] data)
        {
            this.frameType = 0x06;
            this.Offset = offset;
            this.Data = data;
        }

        /// <summary>
        /// Offset and length are varints, followed by exactly that many data bytes.
        /// </summary>
        public override void ReadFrom(PacketBuffer2 p)
        {
            this.Offset = p.GetDataLength();
            var l = p.GetDataLength();
            this.Data = p.ReadBytes((int)l);
        }

        /// <summary>
        /// WriteBytes2 supplies the varint length in front of Data.
        /// </summary>
        public override void WriteTo(PacketBuffer2 p)
        {
            p.WriteInt8(0x06);
            p.WriteVarInt(this.Offset);
            p.WriteBytes2(this.Data);
        }

        public override string ToString()
        {
            string s = "CRYPTO: (Offset: " + this.Offset + ", Length: " + this.Data.Length + ")";
            return s;
        }
    }

    internal sealed class NewTokenFrame : Frame
    {
        public byte[] Token;
        public NewTokenFrame()
        {
            this.frameType = 0x07;
        }

        public override void ReadFrom(PacketBuffer2 p)
        {
            var l = (int)p.GetDataLength();
            this.Token = p.ReadBytes(l);
        }

        public override void WriteTo(PacketBuffer2 p)
        {
            p.WriteInt8(0x07);
            p.WriteBytes2(this.Token);
        }

        public override string ToString()
        {
            return "NEW_TOKEN: (TokenLen: " + Token.Length + ", Token: " + RandomHex.ToHex(Token) + ")";
        }
    }
    /// <summary>
    /// Type values 0x08 to 0x0F carry flags: 0x04 means an offset is present, 0x02 a length, 0x01
    /// the end of the stream.
    /// </summary>
    internal sealed class StreamFrame : Frame
    {
        public long StreamId;
        public long Offset;
        public int DataLength;
        public byte[] Data;
        public StreamFrame()
        {
            this.frameType = 0x08;
        }
        /// <summary>
        /// Flags follow the arguments. Example: offset 0, length 100 and fin give 0x08 | 0x04 |
        /// 0x02 | 0x01 = 0x0F, while a negative offset or length leaves that bit clear.
        /// </summary>
        public StreamFrame(long streamId, long offset, int length, byte[] data, bool fin)
        {
            StreamId = streamId;
            this.frameType = 0x08;
            if (offset >= 0)
                this.frameType |= 0x04;
            if (length >= 0)
                this.frameType |= 0x02;
            if (fin)
                this.frameType |= 0x01;
            Offset = offset;
            DataLength = length;
            Data = data;
        }
        public bool HasOffset()
        {
            return (this.frameType & 0x04) > 0;
        }
        public bool HasLength()
        {
            return (this.frameType & 0x02) > 0;
        }
        public bool IsFinished()
        {
            return (this.frameType & 0x01) > 0;
        }
        public void SetFinished(bool fin)
        {
            if (fin)
            {
                this.frameType |= 0x01;
            }
            else
            {
                // Clears only the fin bit and keeps the offset and length flags.
                this.frameType &= ~0x01;
            }
        }
        /// <summary>
        /// A missing offset reads as 0. A missing length sets DataLength to -1 and takes the rest
        /// of the buffer as data.
        /// </summary>
        public override void ReadFrom(PacketBuffer2 p)
        {
            this.StreamId = p.GetDataLength();
            this.Offset = HasOffset() ? p.GetDataLength() : 0;
            this.DataLength = HasLength() ? (int)p.GetDataLength() : -1;
            if (this.DataLength >= 0)
            {
                this.Data = p.ReadBytes(this.DataLength);
            }
            else
            {
                this.Data = p.ReadRemaining();
            }
        }
        /// <summary>
        /// Offset and length are written when non-negative, matching the flag bits the
        /// five-argument constructor sets from the same values.
        /// </summary>
        public override void WriteTo(PacketBuffer2 p)
        {
            p.WriteInt8(this.frameType);
            p.WriteVarInt(this.StreamId);
            if (this.Offset >= 0)
            {
                p.WriteVarInt(this.Offset);
            }
            if (this.DataLength >= 0)
            {
                p.WriteVarInt(this.DataLength);
            }
            p.WriteBytes(this.Data);
        }
        public override string ToString()
        {
            var s = "STREAM: (" + "StreamID: " + this.StreamId;
            if ((this.StreamId + this.Offset) >= 0)
            {
                s += ", Offset: " + Offset;
            }
            s += ", Length: " + Data.Length;
            if (IsFinished()) s += ", Finished";
            s += ")";
            return s;
        }
    }

    /// <summary>
    /// Carries a single varint, MaxData, after type byte 0x10.
    /// </summary>
    internal sealed class MaxDataFrame : Frame
    {
        public long MaxData;
        public MaxDataFrame()
        {
            this.frameType = 0x10;
        }
        public MaxDataFrame(long maxData)
        {
            this.frameType = 0x10;
            this.MaxData = maxData;
        }
        public override void ReadFrom(PacketBuffer2 p)
        {
            this.MaxData = p.GetDataLength();
        }
        public override void WriteTo(PacketBuffer2 p)
        {
            p.WriteInt8(0x10);
            p.WriteVarInt(this.MaxData);
        }
        public override string ToString()
        {
            return "MAX_DATA: (MaxData: " + this.MaxData + ")";
        }
    }
}
