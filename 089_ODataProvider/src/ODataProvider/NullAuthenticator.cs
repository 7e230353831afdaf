using EvdeFen.Sql;

namespace ODataProvider {
  internal class NullAuthenticator : CommandBase {
    public virtual void zr(IStreamContext context) {}
    public string DM() {
      return "";
    }
  }
}
