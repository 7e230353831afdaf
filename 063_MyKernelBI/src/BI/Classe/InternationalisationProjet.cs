namespace MyKernel.BI.BI.Classe
{
  #region Using Directives

  using System.Collections.Generic;
  using System.Linq;
  using MyException.FW.Classe;
  using MyKernel.BI.Attribut;
  using MyKernel.BI.BI.Interface;
  using MyPersistance.FW.Persistance.Classe;
  using MyPersistance.FW.Persistance.Interface;
  using System;
  using MyKernel.BI.BI.Helper;
  using MyCore.FW.Classe;

  #endregion

  /// <summary>
  /// Internationalisation de projet.
  /// </summary>
  [ClasseAutomatized(Cle = "")]
  public sealed class InternationalisationProjet : IGenerateurIdentifiant<TraductionLangue>, ICopyable, IEnregistrable
  {
    #region CONSTANTES

    /// <summary>
    /// Prefixe pour les identifiants de bases
    /// </summary>
    public const string PREFIXE_IDENTIFIANT = "LG_";

    #endregion

    #region MEMBRES

    private List<TraductionLangue> _langues;

    #endregion

    #region CONSTRUCTEURS

    /// <summary>
    /// Initializes a new instance of the <see cref="InternationalisationProjet"/> class.
    /// </summary>
    public InternationalisationProjet()
    {
      Init();
    }

    #endregion

    #region PROPRIETES


    /// <summary>
    /// Gets or sets la liste des langues.
    /// </summary>
    /// <value>
    /// The cultures info.
    /// </value>
    [ProprieteAutomatized(Cle = "Internationalization", ValeurParDefaut = "$_ => new TraductionLangue()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
    private List<TraductionLangue> Langues
    {
      get
      {
        return _langues;
      }

      set
      {
        _langues = value;
      }
    }

    #endregion

    #region ACCESSEURS

    /// <summary>
    /// Gets les langues du projets.
    /// </summary>
    /// <returns></returns>
    public List<TraductionLangue> GetLangues()
    {
      return Langues.OrderBy(prop => prop.Identifiant, StringComparer.OrdinalIgnoreCase).ToList();
    }

    #endregion

    #region HAS

    /// <summary>
    /// Indique si il y a des langues.
    /// </summary>
    public bool HasLangue
    {
      get { return Langues.Count > 0; }
    }

    #endregion

    #region METHODES PUBLICS

    /// <summary>
    /// Gets la traduction de item.
    /// </summary>
    /// <param name="identifiantLangue">
    /// Identifiant de la langue.
    /// </param>
    /// <param name="item">
    /// Item pour laquel on veut la traduction.
    /// </param>
    /// <param name="valeurParDefaut">
    /// Valeur par defaut si non présent.
    /// </param>
    /// <returns>
    /// </returns>
    public string GetTraduction(string identifiantLangue, string item, string valeurParDefaut)
    {
      TraductionLangue laTraduction = Langues.GetByIdentifiant(identifiantLangue);
      if (laTraduction == null) return valeurParDefaut;
      return laTraduction.GetTraduction(item, valeurParDefaut);
    }

    #endregion

    #region Methodes Public

    /// <summary>
    /// Ajoute une langue.
    /// </summary>
    /// <param name="identifiantLangue">
    /// Identifiant de la langue.
    /// </param>
    /// <param name="nomLangue">
    /// Nom de la langue.
    /// </param>
    /// <param name="dictionnaire">
    /// Lang des traduction des langues
    /// key = Item, value = language value
    /// </param>
    public void AjouterLangue(string identifiantLangue, string nomLangue, Dictionary<string, string> dictionnaire)
    {
      TraductionLangue laTraduction = Langues.GetByIdentifiant(identifiantLangue);
      if (laTraduction == null)
      {
        laTraduction = new TraductionLangue(identifiantLangue, nomLangue);
        Langues.Add(laTraduction);
      }

      laTraduction.ReplaceTranslations(dictionnaire);
    }

    #endregion

    #region IGenerateurIdentifiant

    /// <summary>
    /// Gets by identifiant.
    /// </summary>
    /// <param name="id">
    /// unique.
    /// </param>
    /// <param name="type">
    /// The type permet de connaitre le type reel de l'object (necessaire pour la creation de list dans les .foo
    /// notament) .
    /// </param>
    /// <returns>
    /// </returns>
    public TraductionLangue GetByIdentifiant(string id, TraductionLangue type)
    {
      return Langues.GetByIdentifiant(id);
    }

    /// <summary>
    /// Gets by identifiant.
    /// </summary>
    /// <param name="id">
    /// unique.
    /// </param>
    /// <returns>
    /// </returns>
    public TraductionLangue GetByIdentifiant(string id)
    {
      return Langues.GetByIdentifiant(id);
    }

    /// <summary>
    /// Gets le prefixe d'un nouvel identifiant a generer.
    /// </summary>
    /// <param name="type">
    /// The type permet de connaitre le type reel de l'object (necessaire pour la creation de list dans les .foo
    /// notament) .
    /// </param>
    /// <returns>
    /// Le <see cref="string"/>.
    /// </returns>
    public string GetPrefixeIdentifiant(TraductionLangue type)
    {
      return PREFIXE_IDENTIFIANT;
    }

    #endregion IGenerateurIdentifiant

    #region ICopy

    /// <summary>
    /// The create instance.
    /// </summary>
    /// <returns>
    /// Le <see cref="ICopyable"/>.
    /// </returns>
    public ICopyable CreerInstance()
    {
      return new InternationalisationProjet();
    }

    /// <summary>
    /// The persistance charger.
    /// </summary>
    /// <param name="groupe">
    /// The groupe.
    /// </param>
    /// <param name="args">
    /// The args.
    /// </param>
    /// <param name="isChargerDepuisGray">
    /// The is Charger Depuis Gray.
    /// </param>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
      Init();

      RetourAvecListErreur retour = new RetourAvecListErreur();

      retour.AddRange(groupe.GetListAndRemove<TraductionLangue>(Langues, isChargerDepuisGray, args, "TraductionProjetLangue", null, (oGroup) => new TraductionLangue(string.Empty, string.Empty)));
      return retour;
    }

    /// <summary>
    /// Enregistrer les traductions
    /// </summary>
    /// <param name="groupe">Le groupe persistant</param>
    /// <param name="args">Les arguments d'enregistrer</param>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
      groupe.AjouterFromList(args, Langues, "TraductionProjetLangue");
    }

    /// <summary>
    /// Copies the element a copier in to the current object
    /// </summary>
    /// <param name="elementACopier">
    /// The element to copy.
    /// </param>
    /// <param name="copyArgs">La manière de copier les informations</param>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
      InternationalisationProjet projet = elementACopier as InternationalisationProjet;

      if (projet == null)
      {
        throw new InterneException(TypeCopieIncompatibleException.Message + elementACopier.GetType() + TypeCopieIncompatibleException.MessageCopieQuNotCopier + this.GetType());
      }

      Cloneur.CopyList(this.Langues, projet.Langues, copyArgs);
    }

    #endregion ICopy

    #region Methodes Privées

    /// <summary>
    /// The init.
    /// </summary>
    private void Init()
    {
      Langues = new List<TraductionLangue>();
    }

    #endregion Methodes Privées

    #region Cle

    /// <summary>
    /// Gets Cle
    /// </summary>
    public string Cle
    {
      get { return string.Empty; }
    }

    #endregion
  }
}
