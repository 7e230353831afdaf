namespace ODataProvider {
  internal  sealed class QueuedEvent {
      public ODataEntryDocument data;
      public string eventName = "";
      public ODataEntryDocument parameters;
      public ODataEntryDocument context;
      public IOperationListener scriptRef;
      public EventCallback callback;
      public QueuedEvent(string eventName, ODataEntryDocument data, IOperationListener scriptRef,
              ODataEntryDocument parameters, ODataEntryDocument context) {
          this.data = data;
          this.eventName = eventName;
          this.scriptRef = scriptRef;
          this.parameters = parameters;
          this.context = context;
      }

      public QueuedEvent(string eventName, ODataEntryDocument data, IOperationListener scriptRef,
              ODataEntryDocument parameters, ODataEntryDocument context, EventCallback callback) {
          this.data = data;
          this.eventName = eventName;
          this.scriptRef = scriptRef;
          this.parameters = parameters;
          this.context = context;
          this.callback = callback;
      }
  }
}
