/*
 * Routes CSV-style operation output into an XmlStream. Initialize runs H, passes hkd to hkc.B, and
 * creates the stream if none is set. WriteRow hands the column list and predicates to the stream,
 * and Finish flushes whatever it still holds.
 */
#nullable disable
namespace OAuthClient
{
  using MelmeTro;

  internal class BufferedOperation : CsvOperationBase2
  {
    public XmlStream writer;

    public BufferedOperation()
    {
    }

    public BufferedOperation(MIRORELContext context)
      : base(context)
    {
    }

    public override void Reset()
    {
      base.Reset();
    }

    public override void WriteString(string value)
    {
      this.writer.Y(value);
    }

    public override void Initialize(MIRORELContext context)
    {
      this.H(context);
      this.hkc.B((System.Collections.Generic.ICollection<string>) this.hkd);
      // Creating the stream only when the field is null lets a subclass assign its own stream type
      // before calling this.
      if (this.writer == null)
        this.writer = new XmlStream(context);
    }

    public override void WriteValue(object o)
    {
      if (o != null && o is IContextReceiver)
        this.writer.SetItemSink((IContextReceiver) o);
    }

    public override void WriteRow()
    {
      this.writer.Configure(this.hkc);
      this.writer.SetPredicates(this.y);
    }

    public override void WriteChars(char[] x, int offset, int count)
    {
      this.writer.WriteChars(x, offset, count);
    }

    public override void Finish()
    {
      if (this.writer != null)
        this.writer.FlushPending();
    }
  }
}
