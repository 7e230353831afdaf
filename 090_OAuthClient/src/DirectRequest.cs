/*
 * Runs an operation, either found by name or given directly, after handing a ResultSink over a
 * fresh ResultCollector to the script execution. GetRowSourceItems then returns what collector.u()
 * gives. It returns an empty list when GetRowSourceName has not run, when the key resolved to
 * nothing, or when u() returns null.
 */
using EvdeFen.Sql;
using MelmeTro;
namespace OAuthClient
{
    internal sealed class DirectRequest : RequestBase2
    {
        private ResultCollector collector;
        public DirectRequest(MetadataSource owner, MIRORELContext context, object requestKey, HeaderCollection requestOptions) : base(owner, context, requestKey, requestOptions)
        {
        }
        public override void GetRowSourceName()
        {
            OperationDefinition operation = null;
            if (this.requestKey is string)
            {
                operation = this.owner.W((string)this.requestKey);
            }
            // The collector is created and passed to the execution before the operation is called,
            // so this.context must be a ScriptContext whenever an operation is found.
            if (operation != null || this.requestKey is MIRORELOperation)
            {
                this.collector = new ResultCollector();
                ((ScriptContext)this.context).GetExecution().Eo(new ResultSink(this.collector));
            }
            if (this.requestKey is MIRORELOperation)
            {
                this.owner.j(this.context, (MIRORELOperation)this.requestKey, this.requestOptions);
                return;
            }
            if (operation != null)
            {
                this.owner.r(this.context, operation, this.requestOptions);
            }
        }
        public override ItemList<MIRORELItem> GetRowSourceItems()
        {
            ItemList<MIRORELItem> items = null;
            if (this.collector != null)
            {
                items = this.collector.u();
            }
            if (items == null)
            {
                return new ItemList<MIRORELItem>();
            }
            return items;
        }
    }
}
