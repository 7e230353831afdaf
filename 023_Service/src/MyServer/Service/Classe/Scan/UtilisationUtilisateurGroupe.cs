/*
 * Mutable holder for a user or group owner: identifier, group flag, login, Nom and Prenom.
 * ScanneurProjet copies these values into audit users and filter impact items. Every string stays
 * null until it is set.
 */
namespace MyServer.Service.Classe.Scan;

public sealed class UtilisationUtilisateurGroupe
{
    private readonly GalroVik.FW.Diagnostics.EspionGC _gc;
    private string _identifiant;
    private bool _isGroupe;
    private string _login;
    private string _nom;
    private string _prenom;

    public UtilisationUtilisateurGroupe()
    {
        _gc = GalroVik.FW.Diagnostics.EspionGC.Creer(this, GalroVik.FW.Helper.EnumLogHelper.IsActived(GalroVik.FW.Helper.EnumJournalDiagnostic.Memoire));
    }

    public string Identifiant
    {
        get => _identifiant;
        set => _identifiant = value;
    }

    public bool IsGroupe
    {
        get => _isGroupe;
        set => _isGroupe = value;
    }

    public string Login
    {
        get => _login;
        set => _login = value;
    }

    public string Nom
    {
        get => _nom;
        set => _nom = value;
    }

    public string Prenom
    {
        get => _prenom;
        set => _prenom = value;
    }
}
