/// <summary>
/// After a do or an undo, the connection's item shows the connection's restored values again and checks its rules.
/// </summary>
internal sealed partial class WebServiceConnectionEditUndo
{
	private void RefreshIHMPostUndoOuRedo() => _ConnexionPersonnalisee.RefreshState();
}
