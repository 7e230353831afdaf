/*
 * An update command that binds only when QR() is false and never uses the insert-from-select path.
 */
using EvdeFen.Sql;

namespace ODataProvider {
internal sealed class NoOpSelectHandler : UpdateCommand {

  protected internal override void BindAndResolve() {
    if (!ParentConnection.QR()) {
      RebindIfNeeded();
      if(ApplyRewrites()) {
        Table = this.GetSourceTable();
      }
    }
  }

  protected internal override bool IsInsertFromSelect() {
    return false;
  }
}
}
