using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyKernel.RUI.VueModele;
using System;

/// <summary>
/// V.M de construction d'un modèle de conso
/// </summary>
internal sealed class ConstructionModeleConsoVM : ConstructionModeleVM
{
    /// <summary>
    /// The dialog view model is created once for each construction view model and is reused every
    /// time the change-source command runs.
    /// </summary>
    private readonly SelectionChampDialogVM _changerChampsSourceConsoDC;
    public SelectionChampDialogVM ChangerChampsSourceConsoDC => _changerChampsSourceConsoDC;

    /// <summary>
    /// Constructeur de la classe
    /// </summary>
    public ConstructionModeleConsoVM(ItemModeleDataVM itemModeleDataVM, Modele model, ProjetDataDC projetDataDC, MyKernel.RUI.UndoRedo.UndoRedoManager undoRedoManager) :
       base(itemModeleDataVM, model, projetDataDC, undoRedoManager)
    {
        _changerChampsSourceConsoDC = new SelectionChampDialogVM(this);
    }

    /// <summary>
    /// Retourne le champs d'index spécifié
    /// </summary>
    /// <param name="gestionnaire">Gestionnaire du champs</param>
    /// <returns>Le champs d'index spécifié</returns>
    protected override Champ CreerChamp(IGestionnaireChamp gestionnaire)
    {
        return new ChampConso(gestionnaire);
    }

    /// <summary>
    /// Crée le champs en fonction des informations source
    /// </summary>
    /// <param name="nom">Nom du champs</param>
    /// <param name="modeleDepuisId"></param>
    /// <param name="alias">Alias du champs</param>
    /// <param name="champsSource">Champs source du champs</param>
    /// <param name="qualification">Indique si la qualification du nouveau est à définir ou à prendre de la source</param>
    /// <returns>Le champs</returns>
    protected override Champ CreerChamp(string nom, string modeleDepuisId, string alias, ChampTableVM champsSource, bool qualification)
    {
        Champ champsSour = champsSource.ObjetBinded;
        // The consolidated field copies type, localisation and mask from its source. When
        // qualification is true, it also takes the source qualification and custom type. When it
        // is false, a Numeric source gets Masque, any other type gets Aucun, and the custom type
        // is cleared.
        ChampConso champ = new ChampConso(nom, modeleDepuisId, alias, champsSour.Parent, this.ObjetBinded)
        {
            ChampSource = champsSour,
            Type = champsSour.Type,
            ReferentielLocalisation = champsSour.ReferentielLocalisation,
            PaysReferenceLocalisation = champsSour.PaysReferenceLocalisation,
            Qualification = qualification ? champsSour.Qualification : champsSour.Type == MyKernel.BI.BI.MyEnum.EnumChamp.Decimal ? MyKernel.BI.BI.MyEnum.EnumQualification.Mesure : MyKernel.BI.BI.MyEnum.EnumQualification.Indicateur,
            Masque = champsSour.Masque,
            IsTypePersonnalised = qualification && champsSour.IsTypePersonnalised,
            TypePersonnalised = qualification ? champsSour.TypePersonnalised : null,
        };
        // Every destination field in any table of the model whose name matches the source name,
        // ignoring case, is recorded as a source. For example, a name found in three tables gives
        // three entries in ChampSources.
        foreach (Table tableSource in this.ObjetBinded.Tables)
        {
            foreach (Champ champSource in tableSource.EnumererChampDest<Champ>())
            {
                if (champSource.Nom.Equals(champsSour.Nom, StringComparison.OrdinalIgnoreCase))
                {
                    champ.ChampSources.Add(champSource);
                }
            }
        }
        // The formula text is set last, from the source field's interpreted text, in the language
        // currently selected.
        champ.TexteFormule.SetTexte(champsSour.InterpreterChamp(), this.SelecteurProprieteLangue.ObjetBinded, champ.Owner);
        return champ;
    }

    /// <summary>
    /// Crée le champ V.M
    /// </summary>
    /// <param name="champ">Champ</param>
    /// <param name="gestionnaire">Gestionnaire de champs</param>
    /// <param name="projet">Projet</param>
    /// <returns>Le champ V.M</returns>
    protected override ChampDestinationVM CreerChampVM(Champ champ, IGestionnaireChamp gestionnaire, Projet projet)
    {
        // Only ChampConso fields get a view model here. Any other field type throws.
        if (champ is ChampConso champConso) return new ChampDestinationVM(champConso, this, this.SelecteurChamps, gestionnaire, projet);
        throw new MyCore.FW.Classe.InterneException($@"Impossible de créer un ChampDestinationVM car {champ.Nom} n'est pas de type Champ.");
    }

    /// <summary>
    /// Vérifie si on peut changer le champ source
    /// </summary>
    /// <returns>True si possible sinon false</returns>
    protected override bool ChangerChampSourceCanExecute()
    {
        return this.BesoinChampsSelectedCanExecute(false);
    }

    /// <summary>
    /// Détail d'exécution du clic sur le bouton permattant de changer les champs source
    /// </summary>
    protected override void ChangerChampSourceExecute()
    {
        // The project prepares the dialog first, and only then is its source list reset with null
        // arguments.
        this.ProjetDataDC.ChangerChampSource(this.ChangerChampsSourceConsoDC);
        this.ChangerChampsSourceConsoDC.ModifierChampsSource(null, null);
    }
}
