using System;

namespace DataAccess {
	internal partial class FlowController {
		//
		// Attributes
		//

		protected internal long BytesSent2;
		protected internal long SendWindow2;
		protected internal long BlockedAt;
		protected internal long BytesRead2;
		protected internal long ReceiveWindow2;
		protected internal long ReceiveWindowSize;
		protected internal long MaxReceiveWindowSize; // Max receive window size (for autotune)
		protected internal long LastUpdateTime;
		protected internal long WindowUpdateBaseline;
		protected internal RttEstimator Rtt; // rtt is needed to compute WUF

		//
		// Constructors
		//

		public FlowController(QuicConnection b) {
			connection = b;

			this.Rtt = connection.GetPacketNumberSpace();
		}

		public long GetBlockedAt() {
			return BlockedAt;
		}

		public bool TryUpdateBlockedAt() {
			if ((GetAvailableWindow() == 0) && (SendWindow2 != BlockedAt)) {
				BlockedAt = SendWindow2;
				return true;
			}
			return false;
		}

		public virtual long GetAvailableWindow() {
			if (this.BytesSent2 > SendWindow2) {
				return 0;
			}
			return (SendWindow2 - this.BytesSent2);
		}

		/// <summary>
		/// Called on max_data frame from peer and updates the send window
		/// </summary>
		/// <param name="b"> the right edge of the window, i.e., the sum of the connection's cumulative
		/// bytes-consumed-by-receiver and receive window size</param>
		public void UpdateSendWindow(long b) {
			if (b > SendWindow2) {
				SendWindow2 = b;
				this.Log("On update send window");
			}
			return;
		}

		public virtual void OnBytesSent(long b) {
			this.BytesSent2 += b;
		}

		/// <summary>
		/// For receiver
		/// </summary>
		public virtual void OnBytesRead(long b) {
			if (this.BytesRead2 == 0) {
				this.ResetAutoTuneBaseline(ArrayUtil.CurrentTimeMillis());
			}
			this.BytesRead2 += b;
		}

		/// <summary>
		/// Makes receive window update (not tied to peer)
		/// </summary>
		public virtual long GetReceiveWindowUpdate() {
			if (!ShouldSendUpdate()) {
				return 0;
			}
			this.AutoTuneReceiveWindow();
			ReceiveWindow2 = this.BytesRead2 + ReceiveWindowSize;
			return ReceiveWindow2;
		}

		/// <summary>
		/// Sends a window update if the remaining receive window is at most a quarter of the window size
		/// </summary>
		protected internal virtual bool ShouldSendUpdate() {
			return ((ReceiveWindow2 - this.BytesRead2) <= ReceiveWindowSize * 0.25);
		}

		// Window size Auto tuning 
		protected internal void AutoTuneReceiveWindow() {
			long b = this.BytesRead2 - WindowUpdateBaseline;
			if (b <= ReceiveWindowSize / 2) {
				return;
			}
			int d = this.Rtt.GetSmoothedRtt();
			if (d == 0) {
				return;
			}
			float e = (float)b / (float)ReceiveWindowSize;
			long h = ArrayUtil.CurrentTimeMillis();
			if ((h - LastUpdateTime) < ((4 * e) * d)) {
				ReceiveWindowSize = System.Math.Min(2 * ReceiveWindowSize, this.MaxReceiveWindowSize);
			}
			this.ResetAutoTuneBaseline(h);
		}

		protected internal void ResetAutoTuneBaseline(long b) {
			LastUpdateTime = b;
			WindowUpdateBaseline = this.BytesRead2;
		}

		public void Log(string b) {
			if (connection.IsFlowControlLogEnabled()) {
				connection.LogDebug("[FLOW CONTROL] " + b + ", " + this.ToString());
			}
		}

		public override string ToString() {
			return "BytesSent(" + this.BytesSent2 + "), SendWindow(" + SendWindow2
				+ "), BlockedOffset(" + BlockedAt + "), BytesRead(" + this.BytesRead2
				+ "), ReceiveWindow(" + ReceiveWindow2 + "), ReceiveWindowSize(" + ReceiveWindowSize
				+ ")";
		}
	}

	internal sealed partial class CongestionController {
		//
		// Attributes
		//
		private int maxDatagramSize = 1200;
		private long bytesInFlight;
		private long congestionWindow;
		private long recoveryStartTime;
		private long slowStartThreshold = long.MaxValue;
		private long bytesAckedInAvoidance;
		private RttEstimator rtt;
		private string state = "Slow Start";

		//
		// Constructors
		//

		public CongestionController(QuicConnection a) {
			this.connection = a;

			rtt = this.connection.GetPacketNumberSpace();
			congestionWindow = GetInitialWindow();
		}

		//
		// Properties
		//

		/// <summary>
		/// Gets size of space in bytes available for additional transmission
		/// </summary>
		public long GetAvailableWindow() {
			return congestionWindow - bytesInFlight;
		}


		/// <summary>
		/// On packets sent
		/// </summary>
		public void OnPacketSent(int a) {
			if (bytesInFlight == 0) {
				Log("on congestion controller initialized");
			}
			bytesInFlight += a;
		}

		/// <summary>
		/// On packets acknowledged
		/// </summary>
		public void OnPacketsAcked(ObjectList3 a) {
			for (int i = 0; i < a.Count; i++) {
				OnPacketAcked((SentPacket)a[i]);
			}
		}

		/// <summary>
		/// On packet acknowledged
		/// </summary>
		public void OnPacketAcked(SentPacket a) {		
			if (!a.AckEliciting) {
				return;
			}
			bytesInFlight -= a.Size;
			if (this.connection.CanUseZeroRtt()) {
				return;
			}
			if (IsInRecovery(a.SendTime)) {
				return;
			}

			if (congestionWindow < slowStartThreshold) {//slow start
				state = "Slow Start";
				congestionWindow += a.Size;
			}
			else {
				state = "Congestion Avoidance";
				//congestion avoidance
				bytesAckedInAvoidance += a.Size;
				//congestion window size can only increase in unit of mss per RTT
				if (bytesAckedInAvoidance >= congestionWindow) {
					bytesAckedInAvoidance -= congestionWindow;
					congestionWindow += this.maxDatagramSize;
				}
			}
			Log("On packet acked");
		}

		/// <summary>
		/// On congestion events
		/// </summary>
		public void OnCongestionEvent(long a) {
			if (IsInRecovery(a)) {  // don't shrink window again
				return;
			}
			state = "Recovery";
			recoveryStartTime = ArrayUtil.CurrentTimeMillis();
			slowStartThreshold = congestionWindow / 2;	// sets slow start threshold
			congestionWindow = System.Math.Max(slowStartThreshold, (long)GetMinimumWindow()); // sets new congestion window
			this.connection.OnIdle();   
			Log("on congestion event");
		}

		/// <summary>
		/// On packets lost
		/// </summary>
		public void OnPacketsLost(ObjectList3 a) {
			long b = 0;

			for (int d = 0; d < a.Count; d++) {
				SentPacket g = (SentPacket)a[d];
				if (!g.AckEliciting) {
					continue;
 				}
				bytesInFlight -= g.Size;
				b = System.Math.Max(b, g.SendTime);
			}
			if (b != 0) {
				OnCongestionEvent(b);
			}

			// Persistent congestion is only checked once an RTT sample exists
			if (rtt.GetFirstSampleTime() == 0) {
				return;
			}

			ObjectList3 lostAfterFirstSample = new ObjectList3();
			for (int i = 0; i < a.Count; i++) {
       			SentPacket f = (SentPacket)a[i];
				if (f.SendTime > rtt.GetFirstSampleTime()) {
					lostAfterFirstSample.Add(f);
				}
			}
			if (IsPersistentCongestion(lostAfterFirstSample)) {
				congestionWindow = GetMinimumWindow();
				recoveryStartTime = 0;
				state = "Slow Start";
				Log("on packet lost (Persistent congestion is detected)");
			}
		}

		public void OnPacketsDiscarded(ObjectList3 a) {
			for (int b = 0; b < a.Count; b++) {
				SentPacket d = (SentPacket)a[b];
				if (!d.AckEliciting) {
					continue;
				}
				bytesInFlight -= d.Size;
			}
		}


		//
		// Private methods 
		//

		private bool IsInRecovery(long a) {
			return a <= recoveryStartTime;
		}

		private bool IsPersistentCongestion(ObjectList3 a) {
			if (rtt.GetFirstSampleTime() == 0) {
				return false;
			}
			if (a.Count < 2) {
				return false;
			}

			long b = GetPersistentCongestionDuration();
			long d = 0;
			
			SentPacket f = (SentPacket)a[a.Count - 1];

			for (int j = a.Count - 2; j >= 0; j--) {
				SentPacket k = (SentPacket)a[j];
				if (f.PacketNumber == k.PacketNumber + 1) {
					d += f.SendTime - k.SendTime;
					if (d > b) {
						return true;
					}
				}
				else {
					return false;
				}
				f = k;
			}
			return false;
		}

		private int GetInitialWindow() {
			return 10 * this.maxDatagramSize;
		}

		private int GetMinimumWindow() {
			return 2 * this.maxDatagramSize;
		}

		private long GetPersistentCongestionDuration() {
			return rtt.GetPtoDuration(this.connection.GetPeerTransportParameters().MaxAckDelay) * 3;
		}

		public void Log(string a) {
			if (this.connection.IsCongestionLogEnabled()) {
				this.connection.LogDebug("[CONGESTION CONTROL] " + a + ", " + ToString());
			}
		}

		public override string ToString() {
			return "State(" + state +
				"), BytesInFlight(" + bytesInFlight + "), CongestionWindow(" + congestionWindow +
				"), SlowStartThresh(" + slowStartThreshold + "), CongestionRecoveryStartTime(" + recoveryStartTime + ")";
		}
	}
	
	internal sealed class RttEstimator {
		//
		// Attributes
		//

		private int minRtt = 2147483647; // = int.MaxValue
		private int smoothedRtt;
		private int rttVar;
		private int latestRtt;
		private long firstSampleTime;

		//
		// Properties
		//

		/// <summary>
		/// Adds RTT sample to the estimator.
		/// </summary>
		public void UpdateRtt(int a, int b) {
			if (firstSampleTime == 0) {
				firstSampleTime = ArrayUtil.CurrentTimeMillis();
			}
			latestRtt = a; 

			if (a < minRtt) {
				minRtt = a;
			}

			if (smoothedRtt == 0) {        // First RTT measurement
				smoothedRtt = a;             // Initial RTT = RTTSample
				rttVar = a / 2;        // RTTVAR = RTTSample/2
				return;
			}

			// the ack delay is subtracted from the sample only if the result stays above min RTT
			if ((minRtt + b) < latestRtt) {
				a = latestRtt - b; 
			}
			smoothedRtt = ((7 * smoothedRtt) + a) / 8;   // RTT = 7/8*RTT + 1/8*adjustedRTTSample
			int d = System.Math.Abs(smoothedRtt - a);
			rttVar = ((3 * rttVar) + d) / 4;       // RTTVAR = 3/4*RTTVAR + 1/4*|RTT-adjustedRTTSample|
		}

		/// <summary>
		/// Gets Default PTO as per spec
		/// </summary>
		public long GetPtoDuration(long a) {
			return GetSmoothedRtt() + System.Math.Max(4 * GetRttVar(), 1) + a;
		}

		/// <summary>
		/// Gets Smoothed RTT
		/// </summary>
		public int GetSmoothedRtt() {
			if (smoothedRtt == 0) {
				return 333;
			}
			return smoothedRtt;
		}

		/// <summary>
		/// Gets RTT Variation
		/// </summary>
		public int GetRttVar() {
			if (rttVar == 0) {
				return 166;
			}
			return rttVar;
		}

		/// <summary>
		/// Gets Latest RTT 
		/// </summary>
		public int GetLatestRtt() {
			return latestRtt;
		}

		/// <summary>
		/// Gets the timestamp of the first RTT sample
		/// </summary>
		public long GetFirstSampleTime() {
			return firstSampleTime;
		}

		public override string ToString() {
			return "[RTT]: min_rtt(" + minRtt + "), smoothed_rtt(" + smoothedRtt + "), rttvar("
				+ rttVar + "), latest_rtt(" + latestRtt + ")";
		}
	}
}
