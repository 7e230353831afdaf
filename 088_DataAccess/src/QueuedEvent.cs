/*
 * Holds one event's name, payloads, sender and optional callback while it waits in the
 * dispatcher's queue. The five-argument constructor leaves Callback null; EventName defaults to
 * empty, but each constructor overwrites it with the given name, even a null one.
 */
namespace DataAccess {
  internal sealed class QueuedEvent {
    public DataItem Data;
    public DataItem Parameters;
    public DataItem Metadata;
    public IPageHandler Sender;
    public ITypeResolver Callback;
    public string EventName = "";
    public QueuedEvent(string eventName, DataItem data, IPageHandler sender, DataItem parameters, DataItem metadata) {
      Data = data;
      EventName = eventName;
      Sender = sender;
      Parameters = parameters;
      Metadata = metadata;
    }
    public QueuedEvent(string eventName, DataItem data, IPageHandler sender, DataItem parameters, DataItem metadata, ITypeResolver callback) {
      Data = data;
      EventName = eventName;
      Sender = sender;
      Parameters = parameters;
      Metadata = metadata;
      Callback = callback;
    }
  }
}
