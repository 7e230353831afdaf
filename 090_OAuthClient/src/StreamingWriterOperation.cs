/*
 * Writes rows through an IContentSink that Initialize creates and configures from hkd, hjz and
 * hka. WriteRow hands y with hkc, or with its single entry, to the sink; strings and characters go
 * through W and P, and Finish stores E's result in hki before calling c.
 */
#nullable disable
namespace OAuthClient
{
  using EvdeFen.Sql;
  using MelmeTro;

  internal class StreamingWriterOperation : CsvOperationBase2
  {
    public IContentSink writer;

    public StreamingWriterOperation()
    {
    }

    public StreamingWriterOperation(MIRORELContext context)
      : base(context)
    {
    }

    public override void Initialize(MIRORELContext context)
    {
      this.writer = new IContentSink(context);
      this.writer.t(true);
      this.writer.PP(false);
      this.H(context);
      // A one-entry hkd is handed over as its single element through q; any other size goes to H
      // as a whole.
      if (this.hkd.yC() == 1)
        this.writer.q(this.hkd.bf(0));
      else
        this.writer.H(this.hkd);
      this.writer.o(this.hjz);
      this.writer.c(this.hka);
    }

    public override void WriteValue(object o)
    {
      if (o != null && o is IContextSink)
        this.writer.Pt((IContextSink) o);
    }

    public override void WriteString(string s)
    {
      this.writer.W(s);
    }

    public override void WriteRow()
    {
      if (this.hkc.yC() == 1)
        this.writer.W(this.y, this.hkc.bf(0), true);
      else
        this.writer.P(this.y, this.hkc, true);
    }

    public override void WriteChars(char[] x, int offset, int count)
    {
      this.writer.P(new string(x, offset, count));
    }

    public override void Finish()
    {
      this.hki = this.writer.E();
      if (this.writer != null)
        this.writer.c();
    }
  }
}
