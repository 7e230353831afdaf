namespace MyKernel.BI.BI.Classe
{
  #region Using Directives

  using MyCore.FW.Classe;
  using MyCore.FW.Helper;
  using MyCore.FW.Interface;
  using MyKernel.BI.Attribut;
  using MyKernel.BI.BI.Interface;
  using MyKernel.BI.BI.MyEnum;
  using MyKernel.BI.Securite.Classe;
  using MyPersistance.FW.Persistance.Classe;
  using MyPersistance.FW.Persistance.Interface;
  using MyException.FW.Classe;

  #endregion

  /// <summary>
  /// Classe qui permet de définir un droit sur un diagramme, une dll, une base de donnée ou un vecteur pour un utilisateur donné, groupe ou tout le monde
  /// </summary>
  [ClasseAutomatized(Cle = "UserRight")]
  public sealed class ItemDroitUtilisateurBase : IMyKeyedItem<string>, IHeritable, ICopyable, IEnregistrable
  {
    #region Fields

    private string _sidOuIdUtilisateurBase;
    private bool _isGroupe;
    private EnumDroit _droit;
    private Heritage _heritage;

    #endregion

    #region Constructeur

    /// <summary>
    ///  Initialisation des valeurs par défaut des attributs
    /// </summary>
    internal ItemDroitUtilisateurBase()
    {
      InitialiserValeurParDefautPersonnalise();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ItemDroitUtilisateurBase"/> class.
    /// </summary>
    /// <param name="utilisateurBase">
    /// The utilisateur base.
    /// </param>
    /// <param name="droit">
    /// The droit.
    /// </param>
    public ItemDroitUtilisateurBase(UtilisateurBase utilisateurBase, EnumDroit droit) : this()
    {
      SidOuIdUtilisateurBase = utilisateurBase.Identifiant;
      
      // Il est mieux de travailler avec la classe voulut et non avec un enum
      // L'enum est une version "simplifié voir simplifié à l'extrême" de la classe de base
      IsGroupe = utilisateurBase is UtilisateurGroupe;
      Droit = droit;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ItemDroitUtilisateurBase"/> class.
    /// </summary>
    /// <param name="utilisateurBase">
    /// The utilisateur base.
    /// </param>
    /// <param name="droit">
    /// The droit.
    /// </param>
    /// <param name="heritage">
    /// The heritage.
    /// </param>
    public ItemDroitUtilisateurBase(UtilisateurBase utilisateurBase, EnumDroit droit, Heritage heritage) : this(utilisateurBase, droit)
    {
      Heritage = heritage;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets ou sets l'identifiant de l'utilisateur / groupe
    /// </summary>
    [ProprieteAutomatized(Cle = "UserId", ValeurParDefaut = "")]
    public string SidOuIdUtilisateurBase
    {
      get { return _sidOuIdUtilisateurBase; }
      private set { _sidOuIdUtilisateurBase = value; }
    }

    /// <summary>
    /// Gets ou sets if the item corresponds to a group
    /// </summary>
    [ProprieteAutomatized(Cle = "IsGroup", ValeurParDefaut = false)]
    public bool IsGroupe
    {
      get { return _isGroupe; }
      private set { _isGroupe = value; }
    }

    /// <summary>
    /// Gets ou sets drois de l'utilisateur / groupe
    /// (vue resume, edition, execution, gestion ) 
    /// </summary>
    [ProprieteAutomatized(Cle = "Authorization", ValeurParDefaut = EnumDroit.Aucun)]
    public EnumDroit Droit
    {
      get { return _droit; }
      private set { _droit = value; }
    }

    /// <summary>
    /// Gets or sets heritage de la classe (chemin, nom du fichier, Commentaire, version, date, user)
    /// <remarks>Est indiqué comme sensible à la copie car il peut arriver (en théorie) que quelqu'un nous transmette un username afin d'être dans ses droits via une messagerie sécurisé.
    ///
    /// Autrement dit cela permet de lire le nom user de celui qui a créer l'item</remarks>
    /// </summary>
    [ProprieteAutomatized(ValeurParDefaut = "$new Heritage()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ConditionEnregistrer = "args.IsIn(EnumEnregistrerArgs.CopierColler, EnumEnregistrerArgs.ExecutionTCPIP)", ConditionCharger = "args.IsIn(EnumEnregistrerArgs.CopierColler, EnumEnregistrerArgs.ExecutionTCPIP)")]
    public Heritage Heritage
    {
      get { return _heritage; }
      set { _heritage = value; }
    }

    #endregion

    #region IMyKey members

    public string GetKey()
    {
      return SidOuIdUtilisateurBase;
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
      return new ItemDroitUtilisateurBase();
    }

    #endregion

    #region iEnregistrable

    /// <summary>
    /// Charger la personne
    /// </summary>
    /// <param name="groupe">
    /// Le groupe a charger
    /// </param>
    /// <param name="args">
    /// L'enregistrer argument
    /// </param>
    /// <param name="isChargerDepuisGray">Indique si le chargement se fait depuis Gray
    /// Il est possible qu'il soit "null" si l'information ne passe pas par Gray
    /// </param>
    /// <returns>
    /// The <see cref="RetourAvecListErreur"/>.
    /// </returns>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
      InitialiserValeurParDefautPersonnalise();

      RetourAvecListErreur listeRetour = new RetourAvecListErreur();

      SidOuIdUtilisateurBase = groupe.GetProprieteAndRemove("UserId", defaut: string.Empty);
      IsGroupe = groupe.GetProprieteAndRemove("IsGroup", defaut: false);
      Droit = groupe.GetProprieteAndRemove("Authorization", defaut: EnumDroit.Aucun);

      if (args.IsIn(EnumEnregistrerArgs.CopierColler, EnumEnregistrerArgs.ExecutionTCPIP))
      {
        groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Heritage);
      }

      return listeRetour;
    }

    /// <summary>
    /// Enregistre l'item dans un groupe
    /// </summary>
    /// <param name="groupe">
    /// The groupe.
    /// </param>
    /// <param name="args">
    /// The args.
    /// </param>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
      groupe.AjouterValeur(SidOuIdUtilisateurBase, "UserId", string.Empty);
      groupe.AjouterValeur(IsGroupe, "IsGroup", false);
      groupe.AjouterValeur(Droit, "Authorization", EnumDroit.Aucun);

      if (args.IsIn(EnumEnregistrerArgs.CopierColler, EnumEnregistrerArgs.ExecutionTCPIP))
      {
        groupe.AjouterIEnregistrable(args, Heritage);
      }
    }

    #endregion

    #region ICopyable membres

    /// <summary>
    /// Copy l'information d'un ElementACopier dans l'objet
    /// </summary>
    /// <param name="elementACopier">
    /// The element a copier.
    /// </param>
    /// <param name="copyArgs">La manière de copier les informations</param>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
      ItemDroitUtilisateurBase itemACopier = elementACopier as ItemDroitUtilisateurBase;

      if (itemACopier == null)
      {
        throw new InterneException(TypeCopieIncompatibleException.Message + elementACopier.GetType() + TypeCopieIncompatibleException.MessageCopieQuNotCopier + this.GetType());
      }

      SidOuIdUtilisateurBase = itemACopier.SidOuIdUtilisateurBase;
      IsGroupe = itemACopier.IsGroupe;
      Droit = itemACopier.Droit;
      Heritage.Copy(itemACopier.Heritage, copyArgs);
    }

    #endregion

    #region Interface iActualization

    /// <summary>
    /// Initialisations la valeur par défaut
    /// </summary>
    private void InitialiserValeurParDefautPersonnalise()
    {
      SidOuIdUtilisateurBase = string.Empty;
      IsGroupe = false;
      Droit = EnumDroit.Aucun;
      Heritage = new Heritage();
    }

    #endregion

    #region Cle

    /// <summary>
    /// Gets Cle
    /// </summary>
    public string Cle
    {
      get { return "UtilisateurDroit"; }
    }

    #endregion
  }
}
