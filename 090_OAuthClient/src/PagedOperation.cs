/*
 * Base for operations that page another operation's output. Exec resolves the table name, reads
 * PageSize through bb with 100, and calls the operation from CreateOperation with itself as the
 * callback. FireItem holds items until a page fills; then columns are inferred from the held
 * items, they are pushed, and later items go straight out. When Tk holds for the rows@next input,
 * held items are flushed after the call.
 */
#nullable disable
namespace OAuthClient
{
  using EvdeFen.Sql;
  using MelmeTro;

  internal abstract class PagedOperation : MIRORELOperation, MIRORELCallback
  {
    private ItemList<MIRORELItem> pendingItems;
    private int pageSize;
    private int itemCount;
    private MIRORELContext context = null;
    private bool columnsReported = false;
    private string tableName;

    public abstract MIRORELOperation CreateOperation();

    public void Exec(MIRORELContext context)
    {
      SqlParser sqlParser = (SqlParser) context.GetObject("query");
      IConnection connection = (IConnection) context.GetObject("connection");
      this.tableName = sqlParser == null ? context.GetInput("TableName") : sqlParser.GetStatement().GetTableName();
      this.columnsReported = false;
      this.context = context;
      this.pendingItems = new ItemList<MIRORELItem>();
      this.pageSize = connection.bb("PageSize", 100);
      // Starting at pageSize + 1 makes the first FireItem flush an empty list. That marks columns
      // as reported without describing any, and every item is pushed at once.
      if (!StringUtil2.Tk(context.GetInput("rows@next")))
      {
        this.itemCount = this.pageSize + 1;
        context.Call(this.CreateOperation(), context.GetInputItem(), (MIRORELCallback) this, (MIRORELItem) null);
      }
      else
      {
        this.itemCount = 0;
        context.Call(this.CreateOperation(), context.GetInputItem(), (MIRORELCallback) this, (MIRORELItem) null);
        this.FlushPending();
      }
    }

    public string Info() => (string) null;

    public void FireItem(MIRORELItem item)
    {
      // With pageSize 100, the first 100 items are held (itemCount 0 to 99). The 101st finds
      // itemCount 100, so columns are reported and the held 100 are pushed before it, and later
      // items pass straight through.
      if (this.itemCount >= this.pageSize)
      {
        this.FlushPending();
        this.PushItem(item);
      }
      else
        this.pendingItems.Add(item);
      ++this.itemCount;
    }

    private void ReportColumns()
    {
      if (!this.columnsReported)
      {
        TypeDetectionCache cache = new TypeDetectionCache();
        using (ItemEnumerator<MIRORELItem> enumerator = this.pendingItems.a())
        {
          while (enumerator.MoveNext())
          {
            MIRORELItem current = enumerator.Current;
            foreach (string name in current.ListAttrs())
              cache.DetectType(name, current.GetAttr(name));
          }
        }
        int num = 0;
        using (ItemEnumerator<string> enumerator = cache.GetKeys().a())
        {
          while (enumerator.MoveNext())
          {
            string current = enumerator.Current;
            // rows@next is left out, and the remaining names are numbered from 0 in the order
            // GetKeys returns them, with type and size from the detection cache.
            if (!StringUtil2.kC(current, "rows@next"))
              PipelineHelpers.S(this.context, new ColumnInfo(num++, this.tableName, this.tableName, current, current, TimeConstants.nbU(cache.GetTypeName(current)), cache.GetSize(current)));
          }
        }
      }
      // The flag is set even when no items were held, so columns are reported at most once per
      // Exec.
      this.columnsReported = true;
    }

    private void FlushPending()
    {
      this.ReportColumns();
      this.PushPending();
    }

    private void PushPending()
    {
      using (ItemEnumerator<MIRORELItem> enumerator = this.pendingItems.a())
      {
        while (enumerator.MoveNext())
        {
          MIRORELItem current = enumerator.Current;
          this.PushItem(current);
        }
      }
      this.pendingItems.Clear();
    }

    private void PushItem(MIRORELItem a)
    {
      // A single shared output item is cleared and refilled from the source item's key index and
      // values before each push.
      this.context.GetOutputItem().ClearAttrs((string) null);
      this.context.GetOutputItem().UseVectorItem(true);
      this.context.GetOutputItem().SetKeyIndex(a.GetKeyIndex());
      this.context.GetOutputItem().SetValues(a.GetValues());
      this.context.PushItem();
    }
  }
}
