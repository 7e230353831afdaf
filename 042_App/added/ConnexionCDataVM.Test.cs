/// <summary>
/// A change of the sign-in settings asks for a new connection test; a successful test answers it.
/// </summary>
internal sealed partial class ConnexionCDataVM
{
    internal void NotifierModification()
    {
        _IsConnexionTestee = false;
        _RegleTesterLaConnexion.Verifier();
    }

    internal void MarquerConnexionTestee()
    {
        _IsConnexionTestee = true;
        _RegleTesterLaConnexion.Verifier();
    }
}
