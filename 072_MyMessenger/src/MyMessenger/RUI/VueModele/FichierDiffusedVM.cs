/*
 * Wraps one file of a diffusion for display and validation, and answers IFichierVerifiable as a
 * server file rather than a Drive file. The constructor builds its rules from the owning
 * DiffusionVM, the active project's persistence and the sending service. Some rules are checked at
 * once and kept in Regles; others are only exposed as properties. Source drives both the displayed
 * server path and the file path, so setting it notifies both. Notification names come from the
 * static constructor, which runs before any instance is created.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Streaming;
using MyKernel.BI.Service.Streaming.Exceptions;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Service;
using MyMessenger.BI.Service.Exceptions;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyMessenger.RUI.VueModele.Regles;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MyMessenger.RUI.VueModele
{
  public class FichierDiffusedVM : VueModeleBase<FichierDiffused>, IFichierVerifiable
  {
    #region Fields
    /// <summary>
    /// The owning diffusion's type and unique folder name shape the destination rule and the server
    /// path.
    /// </summary>
    private readonly DiffusionVM diffusion;
    internal bool isChecked;
    private static readonly string sourceProperty;
    private static readonly string cheminSurLeServeurProperty;
    private static readonly string donneeDuFichierProperty;
    private readonly RegleClasseurContientElementObsolete regleClasseurContientElementObsolete;
    private readonly RegleFichierContientTypeGrapheIndiffusable regleFichierGraphique;
    private readonly RegleBase regleFichierExiste;
    private RegleExtensionEnErreur regleExtensionEnErreur;
    private readonly RegleClasseurContientElementInside regleClasseurContientElementInside;
    private readonly RegleBase regleErreursScanClasseur;
    /// <summary>
    /// The scan rule reads this list each time it is checked, so it has to stay non-null.
    /// </summary>
    internal List<RetourAvecErreur> erreursScan;
    private readonly RegleBase regleDestination;
    #endregion Fields

    #region Constructors
    internal FichierDiffusedVM(DiffusionVM diffusion, FichierDiffused fichierDiffused, PersistanceProjetClient persistanceProjetActif, ServiceExpeditionClient serviceExpedition) : base(fichierDiffused)
    {
      PersistanceMySystemClientLecture persistance;
      ConfigurationServeur configurationServeur;
      this.diffusion = diffusion;
      // The connection identifier is loaded into the persistence before the persistence is handed
      // to the file and path rules.
      persistance = persistanceProjetActif.GetPersistance();
      persistance.ChargerIdentifiantConnexion(persistanceProjetActif.Projet.IdentifiantConnexion);
      configurationServeur = persistanceProjetActif.Configuration;
      // The file-existence rule looks in the Messenger location under this diffusion's unique
      // folder. It is checked now and kept in Regles.
      regleFichierExiste = new RegleFichierExiste(EnumEmplacementFichier.Messenger, diffusion.ObjetBinded.GetNomDossierDiffusionUnique(), persistance, persistanceProjetActif.Projet.IdentifiantConnexion, this, configurationServeur, null);
      RegleFichierExiste.Verifier();
      Regles.Add(RegleFichierExiste);

      // The path rule reads Source through a lambda, so a later Source change is seen at the next
      // check. It is always built, but it is only checked and kept in Regles for local-network
      // diffusions, the same condition both lambdas pass.
      regleDestination = new ReglePathValide(persistance, persistanceProjetActif.Projet.IdentifiantConnexion, () => Source
      , () => diffusion.ObjetBinded.Type == EnumTypeDiffusion.ReseauLocal, () => diffusion.ObjetBinded.Type == EnumTypeDiffusion.ReseauLocal
      , Traduction.rs_LeCheminFichierDestDoitPasEtreVide, false, true);
      if (diffusion.ObjetBinded.Type == EnumTypeDiffusion.ReseauLocal)
      {
        RegleDestination.Verifier();
        Regles.Add(RegleDestination);
      }

      // The graph rule receives the diffusion, the file and the sending service. It is checked
      // once here and stays outside Regles.
      regleFichierGraphique = new RegleFichierContientTypeGrapheIndiffusable(diffusion.ObjetBinded, fichierDiffused, serviceExpedition);
      RegleFichierGraphique.Verifier();

      // The obsolete-element and extension rules are created without a check and are reached
      // through their properties.
      regleClasseurContientElementObsolete = new RegleClasseurContientElementObsolete(fichierDiffused);
      RegleExtensionEnErreur = new RegleExtensionEnErreur();
      // The inside-element rule receives this view model and joins Regles unchecked.
      regleClasseurContientElementInside = new RegleClasseurContientElementInside(this);
      Regles.Add(RegleClasseurContientElementInside);
      erreursScan = new List<RetourAvecErreur>();

      // Fails when any scan error is recorded: the message names the workbook by Source, and the
      // detail joins every error message on its own line. For example, errors 'A' and 'B' give
      // 'A', a newline, then 'B'. With no errors it returns the shared success result.
      regleErreursScanClasseur = new RegleLambda(() =>
      {
        if (erreursScan.Any())
        {
          return new RetourAvecErreur(false, string.Format(Traduction.rs_Classeur0DiffusionContientElementsEnErreur, ObjetBinded.Source), string.Join(Environment.NewLine, erreursScan.Select(x => x.MessageErreur)));
        }
        else
        {
          return RetourAvecErreur.OperationReussie;
        }
      }, EnumRegleIcone.Aucun);
      Regles.Add(RegleErreursScanClasseur);
    }
    #endregion Constructors

    #region Properties
    public string Source
    {
      get
      {
        return ObjetBinded.Source;
      }
      // Setting Source also notifies CheminSurLeServeur, because that text is derived from Source.
      internal set
      {
        ObjetBinded.Source = value;
        OnPropertyChanged(sourceProperty);
        OnPropertyChanged(cheminSurLeServeurProperty);
      }
    }

    /// <summary>
    /// An absolute Source is shown as it is. A relative one is combined under the Messenger data
    /// folder and the diffusion's unique folder, so 'rapport.xlsx' becomes data folder, diffusion
    /// folder, then rapport.xlsx. The result is placed in the translated location text.
    /// </summary>
    public string CheminSurLeServeur
    {
      get
      {
        string cheminSurLeServeur;
        if (PathHelper.IsCheminAbsolu(Source))
        {
          cheminSurLeServeur = Source;
        }
        else
        {
          var nomDossierDonneeMessenger = ConfigurationMySystemLocal.NomDossierDonneeMessenger();
          var nomDossierDiffusion1 = diffusion.ObjetBinded.GetNomDossierDiffusionUnique();
          cheminSurLeServeur = System.IO.Path.Combine(nomDossierDonneeMessenger, nomDossierDiffusion1, Source);
        }

        return string.Format(Traduction.rs_EmplacementSurServeurX, cheminSurLeServeur);
      }
    }
    public EnumDonneeFichier DonneeDuFichier
    {
      get
      {
        return ObjetBinded.DonneeDuFichier;
      }
      // Changing the data kind also changes IsDiffusionAvecDroitDestinataires, which raises no
      // notification of its own.
      internal set
      {
        ObjetBinded.DonneeDuFichier = value;
        OnPropertyChanged(donneeDuFichierProperty);
      }
    }

    /// <summary>
    /// A server file has no Drive token, so this is null. IsFichierDrive and IsFichierServeur below
    /// give the same server-only answer.
    /// </summary>
    public RetourAvecErreur<Tuple<TokenBase, Drive>> TokenOneDrive
    {
      get { return null; }
    }

    /// <summary>
    /// A new MyPath is built from Source on each read.
    /// </summary>
    public MyPath Fichier
    {
      get { return new MyPath(Source); }
    }

    public bool IsAVerifier
    {
      get { return true; }
    }

    /// <summary>
    /// The file carries each recipient's own data.
    /// </summary>
    public bool IsDiffusionAvecDroitDestinataires => ObjetBinded.DonneeDuFichier == EnumDonneeFichier.Destinataire;

    /// <summary>
    /// The file's obsolete elements are removed when it is sent.
    /// </summary>
    public bool IsFichierSuppressionPossible => ObjetBinded.IsSupprimerCommentairesTelbeZa;

    public bool IsFichierDrive
    {
      get { return false; }
    }

    public bool IsFichierServeur
    {
      get { return true; }
    }

    public RegleClasseurContientElementObsolete RegleClasseurContientElementObsolete
    {
      get
      {
        return regleClasseurContientElementObsolete;
      }
    }

    public RegleFichierContientTypeGrapheIndiffusable RegleFichierGraphique
    {
      get
      {
        return regleFichierGraphique;
      }
    }

    public RegleBase RegleFichierExiste
    {
      get
      {
        return regleFichierExiste;
      }
    }

    public RegleExtensionEnErreur RegleExtensionEnErreur
    {
      get
      {
        return regleExtensionEnErreur;
      }

      // Unlike the other rules, this one is settable, so the extension rule can be replaced after
      // construction.
      set
      {
        regleExtensionEnErreur = value;
      }
    }
    public RegleClasseurContientElementInside RegleClasseurContientElementInside
    {
      get
      {
        return regleClasseurContientElementInside;
      }
    }

    public RegleBase RegleErreursScanClasseur
    {
      get
      {
        return regleErreursScanClasseur;
      }
    }

    public RegleBase RegleDestination
    {
      get
      {
        return regleDestination;
      }
    }
    #endregion Properties

    #region Constructors
    /// <summary>
    /// Getters are found by their get_ names. If a property is renamed without updating these
    /// strings, GetMethod returns null and the type's initialisation fails.
    /// </summary>
    static FichierDiffusedVM()
    {
      ParameterExpression vParameter = Expression.Parameter(typeof(FichierDiffusedVM), "v");
      sourceProperty = MyCore.FW.Helper.ReflexionHelper<FichierDiffusedVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<FichierDiffusedVM, string>>(Expression.Property(vParameter, typeof(FichierDiffusedVM).GetMethod("get_Source")), vParameter));
      vParameter = Expression.Parameter(typeof(FichierDiffusedVM), "v");
      cheminSurLeServeurProperty = MyCore.FW.Helper.ReflexionHelper<FichierDiffusedVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<FichierDiffusedVM, string>>(Expression.Property(vParameter, typeof(FichierDiffusedVM).GetMethod("get_CheminSurLeServeur")), vParameter));
      vParameter = Expression.Parameter(typeof(FichierDiffusedVM), "v");
      donneeDuFichierProperty = MyCore.FW.Helper.ReflexionHelper<FichierDiffusedVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<FichierDiffusedVM, EnumDonneeFichier>>(Expression.Property(vParameter, typeof(FichierDiffusedVM).GetMethod("get_DonneeDuFichier")), vParameter));
    }
    #endregion Constructors
  }
}
