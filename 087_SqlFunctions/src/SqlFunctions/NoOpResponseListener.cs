/*
 * Implements every callback of IDataListener and ResultListener with an empty body, so any event
 * passed to it is discarded. OAuthSession2 gives one to the request executor when it requests
 * access or request tokens.
 */
using System.Diagnostics.CodeAnalysis;

namespace SqlFunctions {
	sealed class NoOpResponseListener : IDataListener, ResultListener {
		public void OnWarning(int code, string message) {

		}

		public void OnError(string source, int code, string message) {

		}

		public void OnInfo(int code, string message) {

		}

		public void OnProgress(int value) {
		}

		public void OnDebug(int code, string message) {
		}

		public void OnNotice(string name, string value) {
		}

		public void OnTrace(int code, string name, string value) {

		}

		/// <summary>
		/// Leaves the result array untouched, so whatever values the caller put there before the
		/// call stay as they were.
		/// </summary>
		public void OnProbe(string value, bool[] result) {

		}

		public void OnRecord(string p0, string p1, string p2, string p3, string p4, bool p5) {

		}

		public void OnVerify(byte[] data, string p1, string p2, string p3, bool[] accept) {
		}

		public void OnMessageText(string message) {
		}

		public void OnCount(int count) {
		}

		public void OnDetail(string source, int code, string message) {
		}

		public void OnBlock(int index, long offset, int length, byte[] data) {
		}
	}
}
