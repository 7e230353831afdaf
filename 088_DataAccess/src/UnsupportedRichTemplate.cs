/*
 * Rejects rich templates: the constructor throws a ProviderException, so no instance is obtained
 * through it. BindRecord, Fail and FailWith throw the same error, and GetRecordInfo returns null.
 */
namespace DataAccess {
  internal sealed class UnsupportedRichTemplate : IRecordSource {
    public UnsupportedRichTemplate(string name, string source) {
      throw new ProviderException("mirorel:rich_template", "Not supported in this edition.");
    }
    public ScriptElement GetRecordInfo() {
      return null;
    }
    public void BindRecord(ExecutionContext context) {
      throw new ProviderException("mirorel:rich_template", "Not supported in this edition.");
    }
    public void Fail() {
      throw new ProviderException("mirorel:rich_template", "Not supported in this edition.");
    }
    public void FailWith(StreamWrapper stream) {
      throw new ProviderException("mirorel:rich_template", "Not supported in this edition.");
    }
  }
}
