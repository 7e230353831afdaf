/*
 * Builds the text and commands for an "About" dialog. The constructor fills the language list,
 * selects the entry matching the language manager's current language, and assembles the product
 * and system details once. Display properties read the product name and version from Editeur on
 * every get. The server version stays empty until the host calls MettreAJourVersionServeur, which
 * runs the injected delegate. Choosing another language saves it through the manager straight
 * away, and the copy command places a text summary of the same details on the clipboard.
 */
using MyCore.FW.Attribut;
using MyCore.FW.Classe;
using MyCore.FW.Helper;

using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;


using MyIdentity.BI.MyEditeur;

using MyTranslation.FW;
using MyTranslation.FW.Classe;

using MyKernel.RUI.Commun;

using System;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Net;


namespace MyKernel.RUI.VueModele;

/// <summary>
/// Vue du contrôle "About..."
/// </summary>
public sealed class AProposDC : VueModeleBaseDC
{
  /// <summary>
  /// Called only by MettreAJourVersionServeur, so the constructor never contacts the server.
  /// </summary>
  private readonly Func<string> getVersionServeur;

  #region Propriétés

  private readonly ManagerLangue managerLangue;
  /// <summary>
  /// Optional extra line added to the product section; it is skipped when null or empty.
  /// </summary>
  private readonly string champDivers;
  private bool isBoutonOkVisible;
  private string versionServeur;
  /// <summary>
  /// The property names are computed once through the helper. OnPropertyChanged then receives the
  /// same name that bindings use.
  /// </summary>
  private static readonly string nomProprieteVersionServeur = MyCore.FW.Helper.ReflexionHelper<AProposDC>.GetNomMembreAvecAjout(x => x.VersionServeur);
  private string informationsComplementaires;
  private static readonly string nomProprieteInformationsComplementaires = MyCore.FW.Helper.ReflexionHelper<AProposDC>.GetNomMembreAvecAjout(x => x.InformationsComplementaires);
  private static readonly string nomProprieteIsModifierMotDePasseVisible = MyCore.FW.Helper.ReflexionHelper<AProposDC>.GetNomMembreAvecAjout(x => x.IsModifierMotDePasseVisible);
  private readonly ObservableCollectionAddRange<NommableValeurTraduisibleVM<LangueRUI>> langues;
  private NommableValeurTraduisibleVM<LangueRUI> selectedLangue;
  private static readonly string nomProprieteSelectedLangue = MyCore.FW.Helper.ReflexionHelper<AProposDC>.GetNomMembreAvecAjout(x => x.SelectedLangue);
  private ICommand copierCommand;
  private ICommand okCommand;
  private ICommand changerMotDePasseCommand;
  /// <summary>
  /// champDivers and isBoutonOkVisible have defaults, so callers may pass only the version delegate
  /// and the language manager.
  /// </summary>
  public AProposDC(Func<string> getVersionServeur, ManagerLangue manager, String champDivers = null, bool isBoutonOkVisible = true)
  {
    this.getVersionServeur = getVersionServeur;
    this.managerLangue = manager;
    this.champDivers = champDivers;
    this.IsBoutonOkVisible = isBoutonOkVisible;
    // One view model is created for each entry of LangueRUI.All, in that order.
    this.langues = new ObservableCollectionAddRange<NommableValeurTraduisibleVM<LangueRUI>>(LangueRUI.All.Select(x => new NommableValeurTraduisibleVM<LangueRUI>(x)));
    // Writes the field directly, so no save and no prompt happen during construction. First throws
    // if no entry in LangueRUI.All matches managerLangue.LangueEnCours.
    this.selectedLangue = this.Langues.First(x => x.Valeur.GetEnumValue() == this.managerLangue.LangueEnCours);
    // Must come after champDivers is assigned, because ChargerInformationsComplementaires reads
    // it.
    this.ChargerInformationsComplementaires();
  }

  /// <summary>
  /// Permet de savoir si le bouton OK est visible
  /// </summary>
  public bool IsBoutonOkVisible
  {
    get { return this.isBoutonOkVisible; }
    set { this.isBoutonOkVisible = value; }
  }

  /// <summary>
  /// Titre de la fenêtre
  /// </summary>
  public String TitreFenetre
  {
    // Built on each get, so a change to the translation resources appears the next time the
    // binding reads it.
    get { return Editeur.GetNomProduit(EditeurRUI.Produit, true, MyIdentity.BI.MyEditeur.MyEnum.EnumGamme.Standard) + " - " + Traduction.rs_AProposEtc; }
  }

  /// <summary>
  /// Nom du produit
  /// </summary>
  public String NomProduit
  {
    get { return Editeur.GetNomProduit(EditeurRUI.Produit, true, MyIdentity.BI.MyEditeur.MyEnum.EnumGamme.Standard) + " - " + Traduction.rs_Version.ToLower() + " " + Editeur.Version.ToString(3); }
  }

  /// <summary>
  /// Version du produit
  /// </summary>
  public String VersionProduit
  {
    get { return Traduction.rs_Version + " : " + Editeur.VersionComplete; }
  }

  public String VersionServeur
  {
    // Returns null rather than a label with an empty value. For example, "" or null yields null,
    // while "2.1" yields the service-version label, " : " and then "2.1".
    get { return string.IsNullOrEmpty(this.versionServeur) ? null : (Traduction.rs_VersionService + " : " + this.versionServeur); }
  }

  /// <summary>
  /// Edition du produit
  /// </summary>
  public String Edition
  {
    // Always empty, so CopierInformations writes a blank line where the edition would appear.
    get { return String.Empty; }
  }

  /// <summary>
  /// Contient des informations complémentaires (syteme d'exploitation, etc.)
  /// </summary>
  public String InformationsComplementaires
  {
    get { return this.informationsComplementaires; }
    private set
    {
      this.informationsComplementaires = value;
      // The setter is private and is called only from ChargerInformationsComplementaires, so the
      // text is fixed after construction.
      OnPropertyChanged(AProposDC.nomProprieteInformationsComplementaires);
    }
  }

  /// <summary>
  /// Permet de savoir si on doit afficher le bouton changer le mot de passe
  /// </summary>
  public bool IsModifierMotDePasseVisible
  {
    get { return false; } // On ne doit plus pouvoir changer le mot de passe par l'application SI
  }
  #endregion

  #region Langue

  public ObservableCollectionAddRange<NommableValeurTraduisibleVM<LangueRUI>> Langues
  {
    get
    {
      return this.langues;
    }
  }

  public NommableValeurTraduisibleVM<LangueRUI> SelectedLangue
  {
    get
    {
      return this.selectedLangue;
    }

    set
    {
      // Setting the entry that is already selected does nothing: no save and no prompt.
      if (this.selectedLangue != value)
      {
        this.selectedLangue = value;
        OnPropertyChanged(AProposDC.nomProprieteSelectedLangue);
        // value must not be null, because its Valeur is read here. The new language is saved at
        // once, while the prompt follows.
        this.managerLangue.EnregistrerLangue(value.Valeur.GetEnumValue());
        Prompt.ShowInformation(MyTranslation.FW.Traduction.rs_ChangementLangueAppliquedApresRedemarage);
      }
    }
  }
  #endregion

  #region Méthodes

  /// <summary>
  /// Récupère les informations complémentaires
  /// </summary>
  private void ChargerInformationsComplementaires()
  {
    #region Informations produit

    StringBuilder informationsComplementaires = new StringBuilder();
    // Each line is a translated label, then " : ", then the value, then a newline. The product
    // section comes first, followed by a blank line and the system section.
    informationsComplementaires.Append(MyTranslation.FW.Traduction.rs_InformationsProduit + System.Environment.NewLine);
    informationsComplementaires.Append(MyTranslation.FW.Traduction.rs_Editeur + " : " + Editeur.Company + System.Environment.NewLine);
    informationsComplementaires.Append(MyTranslation.FW.Traduction.rs_DateDeCompilation + " : " + Editeur.GetDateCompilation() + System.Environment.NewLine);
    informationsComplementaires.Append(MyTranslation.FW.Traduction.rs_NumeroBuild + " : " + Editeur.GitRevision + System.Environment.NewLine);

    informationsComplementaires.Append(MyTranslation.FW.Traduction.rs_TypeConnexionClientServeur + " : " + Editeur.TypeConnexionClientServeur + System.Environment.NewLine);

    if (!string.IsNullOrEmpty(this.champDivers))
      informationsComplementaires.Append(this.champDivers + System.Environment.NewLine);

    #endregion

    #region Informations système

    informationsComplementaires.Append(System.Environment.NewLine + MyTranslation.FW.Traduction.rs_InformationsSysteme + System.Environment.NewLine);
    informationsComplementaires.Append(MyTranslation.FW.Traduction.rs_NomUtilisateurWindows + " : " + System.Environment.UserName + System.Environment.NewLine);
    informationsComplementaires.Append(MyTranslation.FW.Traduction.rs_NomOrdinateurLocal + " : " + System.Net.Dns.GetHostName() + System.Environment.NewLine); // et non System.Environment.MachineName qui essaye de chercher un netbios
    informationsComplementaires.Append(MyTranslation.FW.Traduction.rs_NomDomaineReseau + " : " + System.Environment.UserDomainName + System.Environment.NewLine);
    informationsComplementaires.Append(MyTranslation.FW.Traduction.rs_VersionSystemeExploitation + " : " + System.Environment.OSVersion + System.Environment.NewLine);
    informationsComplementaires.Append(MyTranslation.FW.Traduction.rs_SystemeExploitation64Bits + " : " + BooleanHelper.GetLibelleOuiNon(System.Environment.Is64BitOperatingSystem) + System.Environment.NewLine);
    informationsComplementaires.Append(MyTranslation.FW.Traduction.rs_Processus64Bits + " : " + BooleanHelper.GetLibelleOuiNon(System.Environment.Is64BitProcess) + System.Environment.NewLine);
    // The last line has no trailing newline, so text built from InformationsComplementaires ends
    // directly on the CLR version.
    informationsComplementaires.Append(MyTranslation.FW.Traduction.rs_VersionCLR + " : " + System.Environment.Version);

    #endregion

    this.InformationsComplementaires = informationsComplementaires.ToString();
    OnPropertyChanged(AProposDC.nomProprieteIsModifierMotDePasseVisible);
  }
  #endregion

  #region Commandes

  public ICommand CopierCommand
  {
    get
    {
      // Created on the first get, so later reads return the same command instance.
      return this.copierCommand ?? (this.copierCommand = new DelegateCommand(this.CopierInformations));
    }
  }

  internal void CopierInformations()
  {
    String value = String.Empty;
    // Product name, version and edition lines come first, then a blank line, a heading and the
    // full InformationsComplementaires text.
    value += MyTranslation.FW.Traduction.rs_Produit + " : " + NomProduit + System.Environment.NewLine;
    value += VersionProduit + System.Environment.NewLine;
    value += Edition + System.Environment.NewLine;
    value += System.Environment.NewLine + MyTranslation.FW.Traduction.rs_InformationsComplementaires + System.Environment.NewLine;
    value += InformationsComplementaires;

    // The text goes to the clipboard before the confirmation message is shown.
    ClipboardHelper.SetText(value);
    Prompt.ShowMessage(MyTranslation.FW.Traduction.rs_InformationsSontDansPressePapier, default, default, MyTranslation.FW.Traduction.rs_Copier);
  }

  public ICommand OKCommand
  {
    get
    {
      return this.okCommand ?? (this.okCommand = new DelegateCommand(this.Fermer));
    }
  }

  private void Fermer()
  {
    WindowManager.CloseWindow(this, true, true);
  }

  public ICommand ChangerMotDePasseCommand
  {
    get
    {
      ICommand value = this.changerMotDePasseCommand;
      if (value == null)
      {
        // Created lazily and cached, like the other commands; its delegate has an empty body.
        value = this.changerMotDePasseCommand = new DelegateCommand(delegate { });
      }

      return value;
    }
  }

  public void MettreAJourVersionServeur()
  {
    // The property change is raised after the field is stored, so bindings reread VersionServeur
    // with the new value.
    this.versionServeur = this.getVersionServeur();
    base.OnPropertyChanged(AProposDC.nomProprieteVersionServeur);
  }
  #endregion
}
