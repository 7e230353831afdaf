/*
 * Exposes a shared static Empty instance holding SentinelPayload.None; construction is private.
 */
namespace DataAccess {
	internal partial class SentinelHolder {
		 public static SentinelHolder Empty = new SentinelHolder(SentinelPayload.None);

		 private SentinelPayload payload;

		 private SentinelHolder(SentinelPayload payload) {
			 this.payload = payload;
		 }
	}
}
