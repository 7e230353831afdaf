/*
 * Feeds rows to an XmlStreamAggregate that each Initialize creates anew. WriteRow passes hkd to
 * hkc.B once, sets aggregate filters and predicates, and then either initializes the stream with
 * hkc's single entry or configures it with the whole list. Finish flushes the stream, and
 * SinkContext counts a row in hki before pushing the context's item.
 */
namespace OAuthClient
{
  using EvdeFen.Sql;
  using MelmeTro;

  internal class StreamingRowOperation : CsvOperationBase2, IContextReceiver
  {
    public XmlStreamAggregate writer;

    private bool listsMerged;

    public StreamingRowOperation()
    {
    }

    public StreamingRowOperation(MIRORELContext context)
      : base(context)
    {
    }

    public override void WriteString(string value)
    {
      this.writer.Y(value);
    }

    public override void Initialize(MIRORELContext context)
    {
      this.writer = new XmlStreamAggregate(context);
      this.listsMerged = false;
      this.H(context);
    }

    public override void WriteValue(object o)
    {
      if (o != null && o is IContextReceiver)
        this.writer.SetItemSink((IContextReceiver) o);
    }

    public override void WriteRow()
    {
      // listsMerged limits the hkd-to-hkc step to one call per Initialize, since Initialize resets
      // it to false.
      if (!this.listsMerged)
      {
        this.hkc.B((System.Collections.Generic.ICollection<string>) this.hkd);
        this.listsMerged = true;
      }
      this.writer.SetAggregateFilters(this.hjz);
      this.writer.SetPredicates(this.y);
      if (this.hkc.yC() == 1)
        this.writer.Initialize(this.hkc.bf(0));
      else
        this.writer.Configure(this.hkc);
    }

    public override void WriteChars(char[] x, int offset, int count)
    {
      this.writer.WriteText(new string(x, offset, count));
    }

    public override void Finish()
    {
      if (this.writer != null)
        this.writer.FlushPending();
    }

    public void SinkContext(MIRORELContext context)
    {
      ++this.hki;
      context.PushItem();
    }
  }
}
