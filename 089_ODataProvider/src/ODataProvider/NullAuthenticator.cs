using EvdeFen.Sql;

namespace ODataProvider {
  internal class NullAuthenticator : CommandBase {
    public virtual void zr(IStreamContext context) {}
    void CommandBase.Execute(IStreamContext context) { zr(context); } string CommandBase.GetDescription() { return DM(); }
    public string DM() {
      return "";
    }
  }
}
