/*
 * Holds an account for display and editing, filled from a CompteDTO and turned back into one with
 * all six values. Persistence and copying carry less: Charger, Enregistrer and Copy handle only Id
 * and NomCompte. The licence key, edition, identity provider configuration and sync flag therefore
 * travel only through InitialiserFrom and LoadDTO. Init resets the two persisted values before
 * each load.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyAdministrator.BI.Classe;

[ClasseAutomatized(Cle = "Account")]
public sealed partial class ComptePresentation : IEnregistrable, ICopyable
{
    private int _Id;
    private string _CleLicence;
    private string _NomCompte;
    private EnumEditionProduit _Edition;
    private IConfigurationIdentityProvider _ConfigurationIdentityProvider;
    private bool _IsSynchroAuto;

    public ComptePresentation()
    {
        // Starts with ConfigurationIdentityProviderAucun so the provider property is set on a
        // fresh instance; Init does not touch it.
        _ConfigurationIdentityProvider = new ConfigurationIdentityProviderAucun();
        Init();
    }

    #region Property

    /// <summary>Identifiant du compte</summary>
    [ProprieteAutomatized(Cle = "Id", ValeurParDefaut = 0)]
    public int Id
    {
        get { return _Id; }
        set { _Id = value; }
    }

    /// <summary>Cle de licence du compte</summary>
    public string CleLicence
    {
        get { return _CleLicence; }
        set { _CleLicence = value; }
    }

    /// <summary>Nom du compte</summary>
    [ProprieteAutomatized(Cle = "AccountName")]
    public string NomCompte
    {
        get { return _NomCompte; }
        set { _NomCompte = value; }
    }

    public EnumEditionProduit Edition
    {
        get { return _Edition; }
        set { _Edition = value; }
    }

    /// <summary> configuration d'un identity provider </summary>
    public IConfigurationIdentityProvider ConfigurationIdentityProvider
    {
        get { return _ConfigurationIdentityProvider; }
        set { _ConfigurationIdentityProvider = value; }
    }

    public bool IsSynchroAuto
    {
        get { return _IsSynchroAuto; }
        set { _IsSynchroAuto = value; }
    }

    #endregion Property

    #region Init Load

    /// <summary>
    /// Takes every value from the DTO, replacing the default provider set by the constructor.
    /// </summary>
    public void InitialiserFrom(CompteDTO compteDto)
    {
        Id = compteDto.Id;
        NomCompte = compteDto.NomCompte;
        CleLicence = compteDto.CleLicence;
        Edition = compteDto.Edition;
        ConfigurationIdentityProvider = compteDto.ConfigurationIdentityProvider;
        IsSynchroAuto = compteDto.IsSynchroAuto;
    }

    /// <summary>
    /// Passes the current values in the order the CompteDTO constructor takes them: Id, licence
    /// key, name, edition, provider, sync flag.
    /// </summary>
    public CompteDTO LoadDTO()
    {
        return new CompteDTO(Id, CleLicence, NomCompte, Edition, ConfigurationIdentityProvider, IsSynchroAuto);
    }

    #endregion Init Load

    #region ICopyable

    /// <summary>
    /// Returns a blank instance with Id 0, a null name and the default provider, which Copy can
    /// then fill.
    /// </summary>
    public ICopyable CreerInstance()
    {
        return new ComptePresentation();
    }

    #endregion ICopyable

    #region IEnregistrable

    /// <summary>
    /// Resets Id and name, then reads both back from the group under the C.Id and
    /// C.ComptePresentationNom keys that Enregistrer writes. args and isChargerDepuisGray are not
    /// used, and the returned result holds no error added here.
    /// </summary>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        Init();

        var retour = new RetourAvecListErreur();

        Id = groupe.GetProprieteAndRemove<int>(C.Id);
        NomCompte = groupe.GetProprieteAndRemove<string>(C.ComptePresentationNom);

        return retour;
    }

    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        groupe.AjouterValeur(Id, C.Id);
        groupe.AjouterValeur(NomCompte, C.ComptePresentationNom);
    }

    #endregion IEnregistrable

    public string Key => C.compte;

    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // Only another ComptePresentation can be copied; any other type throws InterneException
        // naming both types.
        if (elementACopier is not ComptePresentation template)
        {
            throw new InterneException($"Tentative de copie d'un object {elementACopier.GetType()} dans un objet de type {GetType()}");
        }

        // copie
        Id = template.Id;
        NomCompte = template.NomCompte;
    }

    private void Init()
    {
        Id = 0;
        NomCompte = null;
    }
}
