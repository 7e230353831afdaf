/*
 * Local file-access settings: a file path, a server-side path, regional options, a drive flag and
 * identifier, and a file-consolidation flag and mask. Initialiser creates the path and option
 * objects and sets the scalar defaults. Charger and Copy fill those existing objects instead of
 * replacing them, so they depend on Initialiser having run. Charger and Enregistrer use the same
 * keys and defaults, and the server path is written only for ExecutionTCPIP. GetTokenOneDrive
 * resolves the configured drive and its token from a supplied list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Classe;
[ClasseAutomatized(Cle = "LocalAccess", HasPostCharger = true)]
public sealed class AccesLocal : AccesFichierBase, IDriveOwner, ICopyable, IEnregistrable
{
    /// <summary>
    /// Set only in Initialiser, which the base constructor runs, so this and the other object
    /// fields exist from construction on.
    /// </summary>
    private MyPath _cheminFichier;

    private MyPath _cheminFichierServeur;

    private OptionRegionale _optionRegionale;

    private bool _isDrive;

    private bool _isConsoFichiers;

    private string _masqueConsoFichiers;

    private string _idOneDrive;

    [ProprieteAutomatized(Cle = "MyFilePath", ValeurParDefaut = "$new MyPath()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, OrdreEnregistrer = -4)]
    public MyPath CheminFichier
    {
        get
        {
            return _cheminFichier;
        }
        private set
        {
            _cheminFichier = value;
        }
    }

    /// <summary>
    /// The save condition matches the ExecutionTCPIP test in Enregistrer.
    /// </summary>
    [ProprieteAutomatized(Cle = "MyFilePathServer", ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP", ValeurParDefaut = "$new MyPath()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, OrdreEnregistrer = -3)]
    public MyPath CheminFichierServeur
    {
        get
        {
            return _cheminFichierServeur;
        }
        private set
        {
            _cheminFichierServeur = value;
        }
    }

    /// <summary>
    /// CleGray gives the second key name that Charger also accepts for these options.
    /// </summary>
    [ProprieteAutomatized(Cle = "CultureOption", CleGray = "OptionRegionale", ValeurParDefaut = "$new OptionRegionale()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, OrdreEnregistrer = -1)]
    public OptionRegionale OptionRegionale
    {
        get
        {
            return _optionRegionale;
        }
        private set
        {
            _optionRegionale = value;
        }
    }

    [ProprieteAutomatized(Cle = "IsOneDrive", ValeurParDefaut = false)]
    public bool IsDrive
    {
        get
        {
            return _isDrive;
        }
        set
        {
            _isDrive = value;
        }
    }

    [ProprieteAutomatized(Cle = "IsFilesConso", ValeurParDefaut = false)]
    public bool IsConsoFichiers
    {
        get
        {
            return _isConsoFichiers;
        }
        set
        {
            _isConsoFichiers = value;
        }
    }

    [ProprieteAutomatized(Cle = "MaskFilesConso", ValeurParDefaut = "*.*")]
    public string MasqueConsoFichiers
    {
        get
        {
            return _masqueConsoFichiers;
        }
        set
        {
            _masqueConsoFichiers = value;
        }
    }

    [ProprieteAutomatized(Cle = "IdOneDrive", ValeurParDefaut = "")]
    public string IdentifiantDrive
    {
        get
        {
            return _idOneDrive;
        }
        set
        {
            _idOneDrive = value;
        }
    }

    /// <summary>
    /// Nothing to do here, because the base constructor has already run the Initialiser override.
    /// </summary>
    public AccesLocal()
    {
    }

    internal override RetourAvecErreur ValiderCheminFichier(bool isUriRelatifVerif)
    {
        // In relative-check mode an empty path is accepted; otherwise an empty CheminFichier fails
        // with a "path empty" error.
        if (!isUriRelatifVerif && CheminFichier.IsVide())
        {
            return new RetourAvecErreur(isOperationReussie: false, Traduction.rs_CheminRenseignerVide);
        }
        return RetourAvecErreur.OperationReussie;
    }

    internal override bool EstEquivalent(AccesFichierBase objet)
    {
        // An object of any other access type is never equivalent.
        if (objet is AccesLocal objetAComparer)
        {
            return CheminFichierIdentique(objetAComparer);
        }
        return false;
    }

    private bool CheminFichierIdentique(AccesLocal objetAComparer)
    {
        // All seven settings must match. The two strings are compared case-sensitively with
        // invariant culture.
        if (CheminFichier.IsEquivalentTo(objetAComparer.CheminFichier) && CheminFichierServeur.IsEquivalentTo(objetAComparer.CheminFichierServeur) && OptionRegionale.IsEquivalentTo(objetAComparer.OptionRegionale) && IsDrive == objetAComparer.IsDrive && IsConsoFichiers == objetAComparer.IsConsoFichiers && string.Equals(MasqueConsoFichiers, objetAComparer.MasqueConsoFichiers, System.StringComparison.InvariantCulture) && string.Equals(IdentifiantDrive, objetAComparer.IdentifiantDrive, System.StringComparison.InvariantCulture))
        {
            return true;
        }
        return false;
    }

    public bool IsCheminFichierRelatif()
    {
        return CheminFichier.HasNonEmptyPath();
    }

    public RetourAvecErreur<Tuple<TokenBase, Drive>> GetTokenOneDrive(List<Drive> drives, string idModele)
    {
        Drive drive = null;
        TokenBase token = null;
        // With IsDrive false, success is returned with a null token and a null drive.
        if (IsDrive)
        {
            drive = drives.GetByIdentifiant(IdentifiantDrive);
            if (drive == null)
            {
                // If the identifier is not in the list, both tuple items are null.
                return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<TokenBase, Drive>(null, null), Traduction.rs_LeCompteOneDrivePasRetrouve);
            }
            token = drive.GetToken(idModele, true);
            if (token == null)
            {
                // If no token is found, the drive found is still returned with the error, so the
                // caller can see which account matched.
                return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<TokenBase, Drive>(null, drive), Traduction.rs_LeCompteOneDrivePasRetrouve);
            }
        }
        return RetourAvecErreurHelper.Create(Tuple.Create(token, drive));
    }

    public bool IsUploadedDansProjet => IsUploadDansProjet(CheminFichier);

    public static bool IsUploadDansProjet(MyPath path)
    {
        // An empty path is never counted as uploaded.
        if (path.IsVide())
        {
            return false;
        }
        // Any non-empty path that is not absolute counts as stored inside the project.
        return !PathHelper.IsCheminAbsolu(path.GetPath(false));
    }

    /// <summary>
    /// Runs after the ChargerIEnregistrable calls and acts only if "MyFilePath" or the older
    /// "MyFilePathString" is still in the group. It parses that string into the existing
    /// CheminFichier. The result is always empty.
    /// </summary>
    private RetourAvecListErreur InitialiserAvecCheminFichier(GroupePersistantDico groupe)
    {
        RetourAvecListErreur result = new RetourAvecListErreur();
        if (groupe.Contains("MyFilePath") || groupe.Contains("MyFilePathString"))
        {
            string pathString = groupe.GetProprieteAndRemove("MyFilePath", "MyFilePathString", string.Empty);
            CheminFichier.StringToPath(pathString);
        }
        return result;
    }

    public override ICopyable CreerInstance()
    {
        return new AccesLocal();
    }

    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        RetourAvecListErreur ret = new RetourAvecListErreur();
        // The base Charger calls Initialiser first, so every field is back at its default before
        // reading. The shown base never returns a failure.
        RetourAvecListErreur retourAvecListErreur = base.Charger(groupe, args, isChargerDepuisGray);
        if (!retourAvecListErreur.IsOperationReussie)
        {
            return retourAvecListErreur;
        }
        // Each call loads into an object that Initialiser just created.
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, CheminFichier, "MyFilePath");
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, CheminFichierServeur, "MyFilePathServer");
        // The options load from "CultureOption" or the older "OptionRegionale" key.
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, OptionRegionale, "CultureOption", "OptionRegionale");
        IsDrive = groupe.GetProprieteAndRemove("IsOneDrive", null, defaut: false);
        IsConsoFichiers = groupe.GetProprieteAndRemove("IsFilesConso", null, defaut: false);
        // The defaults here match Initialiser and Enregistrer, so a missing key gives the same
        // value as a new object.
        MasqueConsoFichiers = groupe.GetProprieteAndRemove("MaskFilesConso", null, "*.*");
        IdentifiantDrive = groupe.GetProprieteAndRemove("IdOneDrive", null, string.Empty);
        RetourAvecListErreur retourAvecListErreur2 = InitialiserAvecCheminFichier(groupe);
        if (!retourAvecListErreur2.IsOperationReussie)
        {
            ret.AddRange(retourAvecListErreur2);
        }
        return ret;
    }

    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        // Saving follows the same order as loading: the object parts first, then the scalars.
        groupe.AjouterIEnregistrable(args, CheminFichier, isNewGroupe: false, "MyFilePath");
        // The server path is saved only for TCP/IP execution, so in other modes it reloads as an
        // empty MyPath.
        if (args == EnumEnregistrerArgs.ExecutionTCPIP)
        {
            groupe.AjouterIEnregistrable(args, CheminFichierServeur, isNewGroupe: false, "MyFilePathServer");
        }
        groupe.AjouterIEnregistrable(args, OptionRegionale, isNewGroupe: false, "CultureOption");
        base.Enregistrer(groupe, args);
        groupe.AjouterValeur(IsDrive, "IsOneDrive", defaut: false);
        groupe.AjouterValeur(IsConsoFichiers, "IsFilesConso", defaut: false);
        groupe.AjouterValeur(MasqueConsoFichiers, "MaskFilesConso", "*.*");
        groupe.AjouterValeur(IdentifiantDrive, "IdOneDrive", string.Empty);
    }

    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        base.Copy(elementACopier, copyArgs);
        // A non-AccesLocal source throws InterneException after the base copy has already run.
        if (!(elementACopier is AccesLocal accesFichierLocal))
        {
            throw new MyCore.FW.Classe.InterneException("type different, à copier: " + elementACopier.GetType() + " à " + GetType());
        }
        // Values are copied into this instance's own objects, so the two instances never share a
        // MyPath or an OptionRegionale.
        CheminFichier.Copy(accesFichierLocal.CheminFichier, copyArgs);
        CheminFichierServeur.Copy(accesFichierLocal.CheminFichierServeur, copyArgs);
        OptionRegionale.Copy(accesFichierLocal.OptionRegionale, copyArgs);
        IsDrive = accesFichierLocal.IsDrive;
        IsConsoFichiers = accesFichierLocal.IsConsoFichiers;
        MasqueConsoFichiers = accesFichierLocal.MasqueConsoFichiers;
        IdentifiantDrive = accesFichierLocal.IdentifiantDrive;
    }

    /// <summary>
    /// The "*.*" mask and the empty identifier are the same defaults Charger and Enregistrer use.
    /// </summary>
    protected override void Initialiser()
    {
        base.Initialiser();
        CheminFichier = new MyPath();
        CheminFichierServeur = new MyPath();
        OptionRegionale = new OptionRegionale();
        IsDrive = false;
        IsConsoFichiers = false;
        MasqueConsoFichiers = "*.*";
        IdentifiantDrive = string.Empty;
    }

    public override string Cle => "Access";
}
