/*
 * Variant of BufferedOperation that installs an XmlStreamIndexed before the base initialization
 * and whose WriteRow configures columns without setting predicates.
 */
#nullable disable
namespace OAuthClient
{
  using MelmeTro;

  internal class BufferedOperationBeta : BufferedOperation
  {
    public override void Initialize(MIRORELContext context)
    {
      if (this.writer == null)
        this.writer = new XmlStreamIndexed(context);
      base.Initialize(context);
    }

    public override void WriteRow()
    {
      this.writer.Configure(this.hkc);
    }
  }
}
