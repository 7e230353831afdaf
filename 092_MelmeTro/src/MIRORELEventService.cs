/*
 * Fires a named event with an item, either asynchronously with a completion callback or
 * synchronously returning result items.
 */
using System;
namespace MelmeTro {
	public interface MIRORELEventService {
		void FireEventAsync(String eventName, MIRORELItem item, MIRORELEventCallback callback);
		MIRORELItem[] FireEventSync(String eventName, MIRORELItem item);
	}
}
