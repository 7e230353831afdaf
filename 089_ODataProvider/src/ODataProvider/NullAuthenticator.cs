/*
 * Satisfies CommandBase with a no-op: Execute calls zr, which is empty unless a subclass overrides
 * it.
 */
using EvdeFen.Sql;

namespace ODataProvider {
  internal class NullAuthenticator : CommandBase {
    public virtual void zr(IStreamContext context) {}
    void CommandBase.Execute(IStreamContext context) { zr(context); }
    public string DM() {
      return "";
    }
  }
}
