using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using GalroVik.RUI.VueModele;
using System;
using MyBuilder.RUI.Controle.UiTraduction;
using System.Collections.Generic;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.Controle.Binding;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.RUI.VueModele.Regles;
using GalroVik.RUI;
using MyKernel.RUI.UndoRedo;
using MyBuilder.RUI.VueModele.Container;
using GalroVik.RUI.VueModele.Container;
using MyTableur.FW.FW.Classe;
using MyKernel.BI.BI.MyEnum;

/// <summary>
/// Représente la vueModele associé aux propriétes de la classe NommableValeurZone
/// </summary>
internal sealed class ValeurZoneProprietes : MyKernel.RUI.VueModele.ProprieteVueModeleDCBaseBase
{
    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="nomValeurZoneVM">Représente le nommable valeur zone VM associé à cette propriétés.</param>
    /// <param name="cel">Représente la cellule associé</param>
    /// <param name="isInvite">Représente si nous sommes dans le cas d'un invité</param>
    /// <param name="functionNamesSpace">Représente le méthode pour récupérer les nom prédéfinis</param>
    internal ValeurZoneProprietes(NommableValeurZoneVM nomValeurZoneVM, ElementsTableur cel, bool isInvite, Func<IEnumerable<string>> functionNamesSpace)
    {
        this.ValeurZoneVM = nomValeurZoneVM;
        // The rule reads ZoneExcel lazily, so it is added before ZoneExcel is assigned, and the
        // ZoneExcel setter below can call Verifier on it.
        this.Regles.Add(this.ReglesNomZone = new RegleNomZone(() => true, () => this.ZoneExcel, cel, true, functionNamesSpace, false));
        this.IsInvite = isInvite;

        this.Titre = nomValeurZoneVM.Titre;
        // ZoneExcel is assigned after the rule exists, because its setter calls
        // ReglesNomZone.Verifier.
        this.ZoneExcel = nomValeurZoneVM.ZoneExcel;
        this.ValeurParDefaut = nomValeurZoneVM.ValeurParDefaut;
        // NbValeursSelectionnable is copied before IsAfficherValeurTout. A positive count forces
        // the flag to false, and the stored flag is then written over it. Swapping these two lines
        // would change the outcome.
        this.NbValeursSelectionnable = nomValeurZoneVM.NbValeursSelectionnable;            
        this.IsAfficherValeurTout = nomValeurZoneVM.IsAfficherValeurTout;
        this.IsAfficherValeurVide = nomValeurZoneVM.IsAfficherValeurVide;
        this.IsRafraichirAutoInvite = nomValeurZoneVM.IsRafraichirAutoInvite;
    }

    /// <summary>
    /// Titre de la fenetre en fonction de si c'est une liste ou un invité
    /// </summary>
    public string TitreFenetre
    {
        get
        {
            return this.IsInvite ? MyTranslation.FW.Traduction.rs_NouvelleInvite : MyTranslation.FW.Traduction.rs_NouvelleListe;
        }
    }

    /// <summary>
    /// Représente la chaint de caractère concernant l'adresse des colonnes a récupérer
    /// </summary>
    public NommableValeurZoneVM ValeurZoneVM { get; }

    /// <summary>
    /// Référence pour savoir si cette NommableValeurZone est un invité
    /// </summary>
    public bool IsInvite { get; }

    /// <summary>
    /// Valeur de Titre
    /// </summary>
    private string? titre;

    /// <summary>
    /// Titre de la lsite. Propriétés diponible dans l'info panel
    /// </summary>
    public string? Titre
    {
        get
        {
            return this.titre;
        }
        set
        {
            this.titre = value;
            this.OnPropertyChanged("Titre");
        }
    }

    /// <summary>
    /// Valeur de ZoneExcel
    /// </summary>
    private string? zoneExcel;

    /// <summary>
    /// Liste des colonenes a récupérer. Propriétés disponible dans l'info panel
    /// </summary>
    public string? ZoneExcel
    {
        get
        {
            return this.zoneExcel;
        }
        set
        {
            this.zoneExcel = value;

            this.ReglesNomZone.Verifier();

            this.OnPropertyChanged("ZoneExcel");
        }
    }

    /// <summary>
    /// Valeur par défaut
    /// </summary>
    private string? valeurParDefaut;

    /// <summary>
    /// la valeur par défaut
    /// </summary>
    public string? ValeurParDefaut
    {
        get
        {
            return this.valeurParDefaut;
        }
        set
        {
            this.valeurParDefaut = value;
            this.OnPropertyChanged("ValeurParDefaut");
        }
    }

    /// <summary>
    /// Représente le nombre de valeur selectionnables
    /// </summary>
    private int nbValeursSelectionnable;

    /// <summary>
    /// représente le nombre de valeur selectionnable
    /// </summary>
    public int NbValeursSelectionnable
    {
        get
        {
            return nbValeursSelectionnable;
        }
        set
        {
            this.nbValeursSelectionnable = value;
            this.OnPropertyChanged("NbValeursSelectionnable");
            this.OnPropertyChanged("IsValeurToutEnabled");

            // Selecting a limited number of values, for example 3, turns off the "all" value; 0
            // means no limit and leaves the "all" value available.
            if (value > 0)
            {
                this.IsAfficherValeurTout = false; 
            }
        }
    }

    /// <summary>
    /// Représente si la valeur tout est enabled
    /// </summary>
    public bool IsValeurToutEnabled
    {
        get
        {
            return this.NbValeursSelectionnable == 0;
        }
    }

    /// <summary>
    /// Représente s'il faut afficher la valeur tout
    /// </summary>
    private bool isAfficherValeurTout;

    /// <summary>
    /// représente s'il faut afficher la valeur tout
    /// </summary>
    public bool IsAfficherValeurTout
    {
        get
        {
            return isAfficherValeurTout;
        }
        set
        {
            this.isAfficherValeurTout = value;
            this.OnPropertyChanged("IsAfficherValeurTout");
        }
    }

    /// <summary>
    /// Représente s'il faut afficher la valeur vide
    /// </summary>
    private bool isAfficherValeurVide;

    /// <summary>
    /// Représente la valeur pour savoir si il faut afficher la valeur vide
    /// </summary>
    public bool IsAfficherValeurVide
    {
        get
        {
            return this.isAfficherValeurVide;
        }
        set
        {
            this.isAfficherValeurVide = value;
            this.OnPropertyChanged("IsAfficherValeurVide");
        }
    }

    /// <summary>
    /// Représente si on rafraichit automatique les invité
    /// </summary>
    private bool isRafraichirAutoInvite;

    /// <summary>
    /// Retourne l'état de la valeur rafraichir les invités
    /// </summary>
    public bool IsRafraichirAutoInvite
    {
        get
        {
            return this.isRafraichirAutoInvite;
        }
        set
        {
            this.isRafraichirAutoInvite = value;
            this.OnPropertyChanged("IsRafraichirAutoInvite");
        }
    }

    /// <summary>
    /// Représente les regles sur le champ zoneExcel
    /// </summary>
    private RegleNomZone reglesNomZone = null!;

    /// <summary>
    /// Retourne et modifie les règles sur le champ
    /// </summary>
    public RegleNomZone ReglesNomZone
    {
        get
        {
            return this.reglesNomZone;
        }
        set
        {
            this.reglesNomZone = value;
            this.OnPropertyChanged("ReglesNomZone");
        }
    }

    /// <summary>
    /// Applique sur les valeurs sur l'objet.
    /// </summary>
    protected override void Appliquer()
    {
        // The edited copies are written back only here, so cancelling the window leaves the zone
        // untouched.
        this.ValeurZoneVM.Titre = this.Titre;
        this.ValeurZoneVM.ZoneExcel = this.ZoneExcel;
        this.ValeurZoneVM.ValeurParDefaut = this.ValeurParDefaut;
        this.ValeurZoneVM.NbValeursSelectionnable = this.NbValeursSelectionnable;
        this.ValeurZoneVM.IsAfficherValeurTout = this.IsAfficherValeurTout;
        this.ValeurZoneVM.IsAfficherValeurVide = this.IsAfficherValeurVide;
        this.ValeurZoneVM.IsRafraichirAutoInvite = this.IsRafraichirAutoInvite;

        //On met à jour le nom
        this.ValeurZoneVM.MettreAJourNom();
    }

    /// <summary>
    /// Redéfini la fermeture de la fenetre
    /// </summary>
    public override void OnFermer()
    {
        // Detaching stops the rule from listening to sheet element changes after the window
        // closes.
        this.ReglesNomZone.DetachElementsChanged();
    }
}
