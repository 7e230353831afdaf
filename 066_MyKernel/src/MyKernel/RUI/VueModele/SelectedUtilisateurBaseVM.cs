/*
 * Holds the state shared by a selected user or group in a selection view. This covers a name fixed
 * at construction, an identifier that can still be set afterwards, whether the item came from the
 * identity provider, and an enabled flag that raises a change notification. Subclasses supply
 * three steps: copy the selection onto a UtilisateurBase, look it up in a GestionUtilisateurs by
 * Identifiant, or build a new one for a Projet. For the display name, only a SelectedUtilisateurVM
 * gets a name composed from login, name and first name; any other subclass shows Nom unchanged.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.Contexte;
using MyKernel.BI.Securite.Classe;
using System.Diagnostics;
using MyIdentityProvider.Abstraction.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Helper;

namespace MyKernel.RUI.VueModele;

[DebuggerDisplay("Nom = {Nom}")]
public abstract class SelectedUtilisateurBaseVM : VueModeleBase
{
    private readonly bool _fromIdentityProvider;
    private readonly string _nom;
    private string? _identifiant;
        
    private bool _isEnabled = true;
    /// <summary>
    /// Member name computed once per closed type and kept static, so the IsEnabled setter passes it
    /// to OnPropertyChanged without rebuilding it.
    /// </summary>
    private static readonly string _isEnabledName = ReflexionHelper<SelectedUtilisateurBaseVM>.GetNomMembreAvecAjout(_ => _.IsEnabled);

    /// <summary>
    /// Public so outside code can refer to NomAffiched by the same computed name; nothing in this
    /// class raises a change for it.
    /// </summary>
    public static readonly string NomAffichedName = ReflexionHelper<SelectedUtilisateurBaseVM>.GetNomMembreAvecAjout(_ => _.NomAffiched);

    #region creation
    protected SelectedUtilisateurBaseVM(bool isFromIdentityProvider, string nom, string? identifiant)
    {
        _fromIdentityProvider = isFromIdentityProvider;
        _nom = nom;
        Identifiant = identifiant;
    }
    #endregion

    #region Propriétés
    public bool IsFromIdentityProvider => _fromIdentityProvider;

    public string Nom => _nom;

    public string? Identifiant
    {
        get => _identifiant;
        private set => _identifiant = value;
    }

    public bool IsEnabled
    { 
        get => _isEnabled;
        set
        { 
            // The notification fires on every assignment, even when the value does not change.
            _isEnabled = value;
            OnPropertyChanged(_isEnabledName);
        }
    }

    public string NomAffiched => NomAffichedHelper(true);

    /// <summary>
    /// NomAffiched calls this with isNomAAfficher true and isPrenomAAfficher left at false, so the
    /// first name is not asked for.
    /// </summary>
    private string NomAffichedHelper(bool isNomAAfficher, bool isPrenomAAfficher = false)
    {
        if (this is SelectedUtilisateurVM vm) return GestionUtilisateursHelper.GetNomAffichedModulable(vm.Login, vm.Nom, vm.Prenom, isNomAAfficher, isPrenomAAfficher);

        return Nom;
    }
    #endregion

    #region Methodes
    public void SetIdentifiant(string identifiant)
    {
        Identifiant = identifiant;
    }

    public abstract void AffecterInformationsUtilisateurIdentityProvider(UtilisateurBase utilisateurBase);
    public abstract UtilisateurBase? GetUtilisateurBaseDeGestionUtilisateurSiExiste(GestionUtilisateurs gestionUtilisateurs);
    public abstract UtilisateurBase GenererNouvelUtilisateurBaseIdentityProviderFromSelection(Projet projet);
    #endregion
}
