namespace MyKernel.BI.BI.Classe
{
  #region Using Directives

  using KernelGlobal = GalroVik.FW.Cryptage.MyDES;
  using System;
  using MyCore.FW.Helper;
  using MyKernel.BI.Attribut;
  using MyKernel.BI.BI.Interface;
  using MyPersistance.FW.Persistance.Classe;
  using MyPersistance.FW.Persistance.Interface;
  using MyException.FW.Classe;
  using MyIdentity.BI;
  using MyIdentity.BI.DTO;
  using System.Collections.Generic;

  #endregion

  /// <summary>
  /// Information d'une extension 
  /// </summary>
  [ClasseAutomatized(Cle = "InfoExtension", HasPreCharger = true, HasPostCharger = true, InitialiserAuCharger = false, HasPostEnregistrer = true)]
  public sealed class InfoExtension : IHeritable, ICopyable, IEnregistrable
  {
    #region Fields

    private Heritage _heritage;
    private string _cleProduit;
    private string _version;
    private bool _isLicenceCommerciale;
    private string _cleProduitCommericalCrypted;
    private string _nomExtension;
    private string _nom;
    private string _coordonneesContactExtension;
    private bool _isCreeParClient;
    private bool _isInside;
    private string _cleEditeurInside;
    private string _nomEditeurInside;
    private bool _isVerrouilled;

    #endregion

    #region Constructeur

    /// <summary>
    /// Initializes a new instance of the <see cref="InfoExtension"/> class.
    /// </summary>
    public InfoExtension()
    {
      InitialiserValeurDefaut();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets ou sets l'héritage
    /// </summary>
    [ProprieteAutomatized(ValeurParDefaut = "$new Heritage()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
    public Heritage Heritage
    {
      get { return _heritage; }
      set { _heritage = value; }
    }

    /// <summary>
    /// Identifiant de l'extension concaténé à sa version
    /// </summary>
    public string IdExtension
    {
      get { return ExtensionDTO.GetIdExtension(CleProduit, Version); }
    }

    /// <summary>
    /// Gets ou sets la clé du produit
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "")]
    public string CleProduit
    {
      get { return _cleProduit; }
      set { _cleProduit = value; }
    }

    /// <summary>
    /// Version de l'extension
    /// </summary>
    [ProprieteAutomatized(Cle = "Version", ValeurParDefaut = "")]
    public string Version
    {
      get { return _version; }
      set { _version = value; }
    }

    /// <summary>
    /// Gets ou sets is licence commerciale
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = false)]
    public bool IsLicenceCommerciale
    {
      get { return _isLicenceCommerciale; }
      set { _isLicenceCommerciale = value; }
    }

    /// <summary>
    /// Gets ou sets la clé du produit commerciale, crypté
    /// </summary>
    [ProprieteAutomatized(Cle = "CommercialProductKey", IsPersistant = true, ValeurParDefaut = "$MyDES.Crypter(String.Empty, null)$")]
    public string CleProduitCommericalCrypted
    {
      get { return _cleProduitCommericalCrypted; }
      set { _cleProduitCommericalCrypted = value; }
    }

    /// <summary>
    /// Gets ou sets le nom de l'extension
    /// </summary>
    [ProprieteAutomatized(Cle = "ExtensionName", ValeurParDefaut = "")]
    public string NomExtension
    {
      get { return _nomExtension; }
      set { _nomExtension = value; }
    }

    /// <summary>
    /// Nom pour l'utilisateur
    /// </summary>
    public string Nom
    {
      get { return _nom; }
    }

    internal void SetNom(string nom)
    {
      _nom = nom;
    }

    /// <summary>
    /// Gets ou sets les coordonnees de contact de l'extension
    /// </summary>
    [ProprieteAutomatized(Cle = "ExtensionCoordonneesContact", ValeurParDefaut = "")]
    public string CoordonneesContactExtension
    {
      get { return _coordonneesContactExtension; }
      set { _coordonneesContactExtension = value; }
    }

    /// <summary>
    /// Gets ou sets is extension cree par client
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = false)]
    public bool IsCreeParClient
    {
      get { return _isCreeParClient; }
      set { _isCreeParClient = value; }
    }

    /// <summary>
    /// Gets ou sets is extension inside
    /// </summary>
    [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = false)]
    public bool IsInside
    {
      get { return _isInside; }
      internal set { _isInside = value; }
    }

    /// <summary>
    /// Licence (ProLicenseId de l'extension) sous laquelle l'élément inside a été créé
    /// </summary>
    public string IdLicence { get; internal set; } = string.Empty;

    /// <summary>
    /// Gets la clé de l'editeur de l'extension si l'extension est inside
    /// </summary>
    [ProprieteAutomatized(Cle = "CleEditeurInside", IsPersistant = false, ValeurParDefaut = "")]
    public string CleEditeurInside
    {
      get { return _cleEditeurInside; }
      internal set { _cleEditeurInside = value; }
    }

    /// <summary>
    /// Gets le nom de l'editeur de l'extension si l'extension est inside
    /// </summary>
    [ProprieteAutomatized(Cle = "NomEditeurInside", IsPersistant = false, ValeurParDefaut = "")]
    public string NomEditeurInside
    {
      get { return _nomEditeurInside; }
      internal set { _nomEditeurInside = value; }
    }

    /// <summary>
    /// Gets ou sets is verrouillée
    /// Cela permet au créateur de l'extension si il ne veut pas qu'elle soit modifiée
    /// Par les utilisateurs/Groupes
    /// Concrétement cela permet d'avoir une version gratuite ou non
    /// </summary>
    [ProprieteAutomatized(IsPersistant = true, Cle = "IsVerrouilled", ValeurParDefaut = false)]
    public bool IsVerrouilled
    {
      get { return _isVerrouilled; }
      set { _isVerrouilled = value; }
    }

    /// <summary>An item that an extension brings: under a commercial licence or locked, itself or by inheritance.</summary>
    public bool IsExtension => IsLicenceCommerciale || IsVerrouilled || Heritage.IsItemVerrouilled;

    #endregion

    #region Methodes Publiques

    /// <summary>
    /// Sets the proprietes inside
    /// </summary>
    /// <param name="isInside">
    /// La valeur d'isInside 
    /// </param>
    /// <param name="cleEditeurInside">
    /// La clé de l'éditeur de l'extension si l'extension est inside
    /// </param>
    /// <param name="nomEditeurInside">
    /// Le nom de l'éditeur de l'extension si l'extension est inside
    /// </param>
    public void SetProprietesInside(bool isInside, string cleEditeurInside, string nomEditeurInside)
    {
      _isInside = isInside;
      _cleEditeurInside = cleEditeurInside ?? string.Empty;
      _nomEditeurInside = nomEditeurInside ?? string.Empty;
    }

    /// <summary>
    /// Sets the proprietes inside cree par client
    /// </summary>
    /// <param name="extension">
    /// The extension
    /// </param>
    public void SetProprietesInsideCreeParClient(ExtensionDTO extension)
    {
      SetProprietesInside(extension.IsInside, extension.CleEditeurInside, extension.NomEditeurInside);
      _nomExtension = extension.Nom;
      _isLicenceCommerciale = true;
      _isCreeParClient = true;
      IdLicence = extension.ProLicenseId ?? string.Empty;
      _cleProduitCommericalCrypted = KernelGlobal.Crypter(extension.CleProduit);
    }

    #endregion

    #region Methodes privees


    private RetourAvecErreur PreCharger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool chargerDepuisGray)
    {
      if (groupe.Contains("CommercialProductKey"))
      {
        IsLicenceCommerciale = true;
      }

      return RetourAvecErreur.OperationReussie;
    }

    private RetourAvecListErreur PostCharger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool chargerDepuisGray)
    {
      var retour = new RetourAvecListErreur();
      if (IsLicenceCommerciale)
      {
        CleProduit = KernelGlobal.DeCrypter(CleProduitCommericalCrypted);
      }

      #region Clé éditeur pour Inside

      if (args == EnumEnregistrerArgs.CopierColler)
      {
        _cleEditeurInside = groupe.GetProprieteAndRemove("CleEditeurInside", defaut: string.Empty);
        _nomEditeurInside = groupe.GetProprieteAndRemove("NomEditeurInside", defaut: string.Empty);
      }

      #endregion


      return retour;
    }

    private void PostEnregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
      if (args == EnumEnregistrerArgs.CopierColler)
      {
        groupe.AjouterValeur(_cleEditeurInside, "CleEditeurInside", string.Empty);
        groupe.AjouterValeur(_nomEditeurInside, "NomEditeurInside", string.Empty);
      }
    }

    #endregion

    #region ICopyable members

    /// <summary>
    /// Creers the instance
    /// </summary>
    /// <returns>
    /// An ICopyable
    /// </returns>
    public ICopyable CreerInstance()
    {
      return new InfoExtension();
    }

    #endregion

    #region iEnregistrable

    /// <summary>
    /// Charger la classe
    /// </summary>
    /// <param name="groupe">
    /// Le groupe a charger
    /// </param>
    /// <param name="args">
    /// L'enregistrer argument
    /// </param>
    /// <returns>
    /// Le <see cref="RetourAvecListErreur"/>.
    /// </returns>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
      var listeRetour = new RetourAvecListErreur();

      RetourAvecErreur retourPreCharger = PreCharger(groupe, args, isChargerDepuisGray);
      if (!retourPreCharger.IsOperationReussie)
      {
        listeRetour.Add(retourPreCharger);
        return listeRetour;
      }

      groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Heritage);

      Version = groupe.GetProprieteAndRemove("Version", defaut: string.Empty);
      CleProduitCommericalCrypted = groupe.GetProprieteAndRemove("CommercialProductKey", defaut: KernelGlobal.Crypter(string.Empty));
      NomExtension = groupe.GetProprieteAndRemove("ExtensionName", defaut: string.Empty);
      CoordonneesContactExtension = groupe.GetProprieteAndRemove("ExtensionCoordonneesContact", defaut: string.Empty);

      IsVerrouilled = groupe.GetProprieteAndRemove("IsVerrouilled", defaut: false);

      RetourAvecListErreur retour = PostCharger(groupe, args, isChargerDepuisGray);
      if (!retour.IsOperationReussie)
      {
        listeRetour.AddRange(retour);
      }

      return listeRetour;
    }

    /// <summary>
    /// Enregistre la classe
    /// </summary>
    /// <param name="groupe">
    /// Le groupe a enregistrer
    /// </param>
    /// <param name="args">
    /// L'enregistrement argument
    /// </param>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
      groupe.AjouterIEnregistrable(args, Heritage);

      groupe.AjouterValeur(Version, "Version", string.Empty);
      groupe.AjouterValeur(CleProduitCommericalCrypted, "CommercialProductKey", KernelGlobal.Crypter(string.Empty));
      groupe.AjouterValeur(NomExtension, "ExtensionName", string.Empty);
      groupe.AjouterValeur(CoordonneesContactExtension, "ExtensionCoordonneesContact", string.Empty);

      groupe.AjouterValeur(_isVerrouilled, "IsVerrouilled", false);

      PostEnregistrer(groupe, args);
    }

    #endregion

    #region ICopyable membres

    /// <summary>
    /// Copy l'information d'un ElementACopier dans l'objet
    /// </summary>
    /// <param name="elementACopier">
    /// The element a copier.
    /// </param>
    /// <param name="copyArgs">
    /// The copy Args.
    /// </param>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
      var extensionInfo = elementACopier as InfoExtension;

      if (extensionInfo == null)
      {
        throw new MyCore.FW.Classe.InterneException(TypeCopieIncompatibleException.Message + elementACopier.GetType() + TypeCopieIncompatibleException.MessageCopieQuNotCopier + GetType());
      }

      Heritage.Copy(extensionInfo.Heritage, copyArgs);

      Version = extensionInfo.Version;
      IsLicenceCommerciale = extensionInfo.IsLicenceCommerciale;
      CleProduitCommericalCrypted = extensionInfo.CleProduitCommericalCrypted;
      CleProduit = extensionInfo.CleProduit;
      NomExtension = extensionInfo.NomExtension;
      CoordonneesContactExtension = extensionInfo.CoordonneesContactExtension;
      IsCreeParClient = extensionInfo.IsCreeParClient;
      _isInside = extensionInfo._isInside;
      IdLicence = extensionInfo.IdLicence;
      _cleEditeurInside = extensionInfo._cleEditeurInside;
      _nomEditeurInside = extensionInfo._nomEditeurInside;
      _isVerrouilled = extensionInfo._isVerrouilled;
    }

    #endregion

    #region Interface iActualization

    /// <summary>
    /// Initialises the value par defaut
    /// </summary>
    private void InitialiserValeurDefaut()
    {
      _heritage = new Heritage();

      Version = string.Empty;
      IsLicenceCommerciale = false;
      CleProduitCommericalCrypted = KernelGlobal.Crypter(string.Empty);
      CleProduit = string.Empty;
      NomExtension = string.Empty;
      CoordonneesContactExtension = string.Empty;
      IsCreeParClient = false;
      _isInside = false;
      _cleEditeurInside = string.Empty;
      _nomEditeurInside = string.Empty;
      _isVerrouilled = false;
    }

    #endregion
    #region Cle

    /// <summary>La clé du groupe d'une extension, sous laquelle son héritage est transmis.</summary>
    public const string BalisePourIdentifiant = "Prod";

    /// <summary>
    /// Gets Cle
    /// </summary>
    public string Cle
    {
      get { return BalisePourIdentifiant; }
    }

    #endregion
  }
}
