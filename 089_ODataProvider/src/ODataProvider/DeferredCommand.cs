/*
 * Holds one pending call to the owning channel. Each Stage method records its arguments along with
 * a stage number. Flush later makes the matching channel call under the channel's lock and resets
 * the stage. Only the most recent staging takes effect, because every Stage method overwrites the
 * stage number.
 */
namespace ODataProvider
{
	internal sealed class DeferredCommand
{
		private Channel channel;

		private object syncRoot;

		/// <summary>
		/// 0 means nothing is pending; 1 to 5 select which channel call Flush makes.
		/// </summary>
		private int pendingStage;

		private int targetId;

		private int notifyCode;

		private int notifyValue;

		internal string textValue;

		internal int priority;

		internal byte[] payloadBytes;

		internal bool isEnabled;

		internal bool isSecure;

		internal string keyName;

		internal int timeout;

		/// <summary>
		/// Shared by stages 1, 3 and 4, so staging any of them replaces the value another left.
		/// </summary>
		internal int extra;

		internal string path;

		internal static char[] Separators;

		internal DeferredCommand(Channel owner)
		{
			channel = owner;
			// The lock object comes from the owner, so Flush serializes with any other code that
			// locks the same object.
			syncRoot = ((Buffers)owner).s;
		}

		internal void StageNotify(int target, int code, int value, int extraValue)
		{
			pendingStage = 1;
			targetId = target;
			notifyCode = code;
			notifyValue = value;
			extra = extraValue;
		}

		internal void StageSend(int target, string text, int priorityValue, byte[] payload, bool enabled, bool secure)
		{
			pendingStage = 2;
			targetId = target;
			textValue = text;
			priority = priorityValue;
			payloadBytes = payload;
			isEnabled = enabled;
			isSecure = secure;
		}

		internal void StageAssign(string key, int timeoutValue, int extraValue)
		{
			pendingStage = 3;
			keyName = key;
			timeout = timeoutValue;
			extra = extraValue;
		}

		internal void StageInit(string pathValue, int extraValue)
		{
			pendingStage = 4;
			path = pathValue;
			extra = extraValue;
		}

		internal void StageUpdate(int target, string text, int priorityValue, byte[] payload, bool enabled, bool secure)
		{
			pendingStage = 5;
			targetId = target;
			textValue = text;
			priority = priorityValue;
			payloadBytes = payload;
			isEnabled = enabled;
			isSecure = secure;
		}

		internal void Flush()
		{
			lock (syncRoot)
			{
				int stage = pendingStage;
				// The stage is cleared before the call, so it stays cleared even if the call
				// throws; the argument fields are not cleared and keep their last staged values.
				pendingStage = 0;
				switch (stage)
				{
				case 1:
					channel.N(targetId, notifyCode, notifyValue, extra);
					break;
				case 2:
					channel.S(targetId, textValue, priority, payloadBytes, isEnabled, isSecure);
					break;
				case 3:
					channel.A(keyName, timeout, extra);
					break;
				case 4:
					channel.i(path, extra);
					break;
				case 5:
					channel.u(targetId, textValue, priority, payloadBytes, isEnabled, isSecure);
					break;
				}
				CollectionHelper.W(syncRoot);
			}
		}

		internal bool IsIdle()
		{
			// Reads the stage without taking the lock.
			return pendingStage == 0;
		}
	}
}
