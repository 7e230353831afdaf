using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Moteur;
using MyTranslation.FW;

/// <summary>
///     Action pour Supprimer une requête
/// </summary>
internal sealed class RemoveRequeteUndoRedo : UndoRedoBase
{
    #region Fields

    private readonly ConstructionModeleVM _DataContextConstructionModele;
    /// <summary>
    /// The same view-model instances are kept for the whole life of the action, so undo puts back
    /// the exact query that was removed.
    /// </summary>
    private readonly RequeteVM _DataContextRequete;

    #endregion

    #region Constructeurs

    /// <summary>
    ///     Constructeur
    /// </summary>
    public RemoveRequeteUndoRedo(ConstructionModeleVM dataContextConstructionModele, RequeteVM dataContextRequete)
    {
        _DataContextConstructionModele = dataContextConstructionModele;
        _DataContextRequete = dataContextRequete;
    }

    #endregion

    #region Implémentation de UndoRedoBase

    /// <summary>
    ///     Execute un "Do"
    /// </summary>
    protected override void InternalDo()
    {
        //on force la sauvegarde pour les requetes par sécurité (l'historique de l'undo/redo peut ne pas dire la bonne chose).
        _DataContextConstructionModele.ItemModeleDataVM.IsModified = true;

        //on supprime lelement de la liste
        _DataContextConstructionModele.Requetes.Remove(_DataContextRequete);

        //on supprime lelement du modèle
        _DataContextConstructionModele.ObjetBinded.RetirerRequete(_DataContextRequete.ObjetBinded);

        // Update runs only after both the list and the model have dropped the query, so it sees
        // them in agreement.
        _DataContextConstructionModele.Update();

        // The removed query is deselected so the selection does not point at a query that is no
        // longer in Requetes.
        _DataContextRequete.IsSelected = false;
        _DataContextConstructionModele.RefreshRayons();
    }

    /// <summary>
    ///     Execute un "UnDo"
    /// </summary>
    protected override void InternalUnDo()
    {
        //on force la sauvegarde pour les requetes par sécurité (l'historique de l'undo/redo peut ne pas dire la bonne chose).
        _DataContextConstructionModele.ItemModeleDataVM.IsModified = true;

        //on ajoute lelement du modèle
        _DataContextConstructionModele.ObjetBinded.AjouterRequete(_DataContextRequete.ObjetBinded);

        //on ajoute lelement de la list
        _DataContextConstructionModele.Requetes.Add(_DataContextRequete);

        // Undo restores the model first and the list second, the reverse of the removal order in
        // InternalDo. Update runs only once both hold the query again.
        _DataContextConstructionModele.Update();

        // After undo the restored query is always selected, whether or not it was selected before
        // the removal.
        _DataContextRequete.IsSelected = true;
        _DataContextConstructionModele.RefreshRayons();
    }

    /// <summary>
    /// A query removal is always kept in the history.
    /// </summary>
    protected override bool InternalIsUtile() => true;

    #endregion

    #region Implémentation Overrides UndoRedoBase

    /// <summary>
    ///     Retourne le libellé de l'action
    /// </summary>
    /// <returns></returns>
    public override string GetLibelle() => string.Format(Traduction.rs_SupprimerLaRequeteX, _DataContextRequete.Nom);

    #endregion
}

/// <summary>
///     Action pour Supprimer une fonction du Champ de destinations
/// </summary>
internal sealed class RemoveGeolocalisationFormuleUndoRedo : UndoRedoBase
{
    #region Fields

    private readonly ChampDestinationVM _DataContextChampDestination;
    private readonly string _FormuleAvecIdentifiant;
    private readonly string _FormuleSansIdentifiant;
    private readonly EnumGeolocalisation _EnumFormuleTraitee;

    #endregion

    #region Constructeurs

    /// <summary>
    ///     Constructeur
    /// </summary>
    public RemoveGeolocalisationFormuleUndoRedo(ChampDestinationVM dataContextChampDestination, EnumGeolocalisation enumFormule, ConstructionModeleVM parent)
    {
        _DataContextChampDestination = dataContextChampDestination;

        //Formule non normalisée avec identifiant
        _EnumFormuleTraitee = enumFormule;
        _FormuleAvecIdentifiant = dataContextChampDestination.TexteFormuleAvecIdentifiant;
        // Both texts are taken when the action is built, not when it runs. The sub-action switches
        // the field between exactly this pair, so edits made between building and running the
        // action are not seen.
        _FormuleSansIdentifiant = MoteurGrammaireFormule.EnleverNormalize(_FormuleAvecIdentifiant, _EnumFormuleTraitee, dataContextChampDestination.Langue);

        //Modif du Nom
        AddSousAction(new ChampDestinationFormuleUndo(dataContextChampDestination, _FormuleAvecIdentifiant, _FormuleSansIdentifiant, string.Empty, parent));
    }

    #endregion

    #region Implémentation de UndoRedoBase

    /// <summary>
    ///     Execute un "Do"
    /// </summary>
    protected override void InternalDo()
    {
    }

    /// <summary>
    ///     Execute un "UnDo"
    /// </summary>
    protected override void InternalUnDo()
    {
    }

    /// <summary>
    /// All the work is done by the sub-action added in the constructor, which is why Do and UnDo
    /// are empty. When removing the function leaves the text unchanged, the action reports itself
    /// as not useful.
    /// </summary>
    protected override bool InternalIsUtile() => !Equals(_FormuleSansIdentifiant, _FormuleAvecIdentifiant);

    #endregion

    #region Implémentation Overrides UndoRedoBase

    /// <summary>
    ///     Retourne le libellé de l'action
    /// </summary>
    /// <returns></returns>
    public override string GetLibelle()
    {
        // A geolocation value with no matching formula gives an empty label instead of an error.
        EnumFormule? enumFormule = EnumGeolocalisationHelper.GetEnumFormule(_EnumFormuleTraitee);
        if (!enumFormule.HasValue)
        {
            return string.Empty;
        }

        return string.Format(Traduction.rs_RetirerFonctionXauChampY, FormuleBIHelper.GetNomFormule(enumFormule.Value, _DataContextChampDestination.Langue), _DataContextChampDestination.Nom);
    }

    #endregion
}

/// <summary>
///     Action pour Supprimer les champs selectionnés
/// </summary>
internal sealed class DeleteSelectedChampsUndoRedo : UndoRedoBase
{

    #region Fields

    #region UndoRedo

    /// <summary>
    ///     Action sur le IsModified
    /// </summary>
    private readonly ChangerPropriete<ConstructionModeleVM, bool> _ActionIsModified;

    /// <summary>
    ///     Action sur l'ajout et la suppression des champs
    /// </summary>
    private readonly SupprimerChampsDestination _PrincipaleAction;

    #endregion UndoRedo

    #endregion

    #region Constructeurs

    /// <summary>
    ///     Constructeur
    /// </summary>
    internal DeleteSelectedChampsUndoRedo(ConstructionModeleVM dataContextConstructionModele, IEnumerable<ChampBaseDestinationBaseVM> listeChampsAsupp)
    {

        //Action pour mettre le istModified à true
        _ActionIsModified = new ChangerPropriete<ConstructionModeleVM, bool>(dataContextConstructionModele,
            (modele, value) => modele.ItemModeleDataVM.IsModified = value,
            dataContextConstructionModele.ItemModeleDataVM.IsModified,
            true,
            string.Empty,
            false);

        //Action de supprimer et d'ajouter les champs
        _PrincipaleAction = new SupprimerChampsDestination(listeChampsAsupp, dataContextConstructionModele, dataContextConstructionModele.ProjetDataDC, string.Empty);
    }

    #endregion

    #region Implémentation de UndoRedoBase

    /// <summary>
    ///     Execute un "Do"
    /// </summary>
    protected override void InternalDo()
    {
        // The flag action captured the IsModified value current at construction, so it must be
        // built right before the deletion. It runs first so the model is marked as modified before
        // the fields go.
        UndoRedoManager.Do(_ActionIsModified);
        UndoRedoManager.Do(_PrincipaleAction);
    }

    /// <summary>
    ///     Execute un "UnDo"
    /// </summary>
    protected override void InternalUnDo()
    {
        // Undo runs in the reverse order: the fields come back first, then IsModified returns to
        // its captured value.
        UndoRedoManager.UnDo(_PrincipaleAction);
        UndoRedoManager.UnDo(_ActionIsModified);
    }

    /// <summary>
    /// The action counts as useful even when the list of fields to delete is empty.
    /// </summary>
    protected override bool InternalIsUtile() => true;

    #endregion

    #region Implémentation Overrides UndoRedoBase

    /// <summary>
    ///     Retourne le libellé de l'action
    /// </summary>
    /// <returns></returns>
    public override string GetLibelle() => Traduction.rs_SupprimerChampsSelectionnes;

    #endregion

}

/// <summary>
///     Action pour la propriété QualiteIsUnique du champ de destination
/// </summary>
internal sealed class ChampDestinationQualiteUniqueChange : DelegatePropertyModifier<bool>
{
    /// <summary>
    ///     Constructeur
    /// </summary>
    public ChampDestinationQualiteUniqueChange(ChampDestinationVM champ, Action<IChampModeleVM, bool> setter, bool nouvelleValeur, bool ancienneValeur, string newNomPropriete, ConstructionModeleVM parentChamp)
        : base(champ, setter, nouvelleValeur, ancienneValeur, newNomPropriete, parentChamp)
    {
    }

    /// <summary>
    ///     Récupère la propriété sur le champs asscicé
    /// </summary>
    /// <returns></returns>
    protected override bool GetPropriete() => _Champ.ObjetBinded.QualiteIsUnique;

    /// <summary>
    ///     Retourne une instance de la ModifierProprieteChampModele propre à la propriété à gérer.
    /// </summary>
    /// <param name="champ">Champs à modifier</param>
    /// <param name="nouvelleValeur">Nouvelle valeur de la propriete</param>
    /// <param name="ancienneValeur">Ancienne valeur de la propriété</param>
    /// <param name="newNomPropriete">Nom de la propriété à opposer</param>
    /// <param name="parentChamp">Parent du champs</param>
    /// <param name="supprimerGestionIsModified">Permet d'empecher la mise à jour du istModified et de l'UniqueSource</param>
    /// <returns></returns>
    protected override ModifierProprieteChampBase<bool> GetActionModifierProprieteChampData(IChampModeleVM champ, bool nouvelleValeur, bool ancienneValeur, string newNomPropriete, ConstructionModeleVM parentChamp, bool supprimerGestionIsModified)
    {
        // Only destination fields are accepted; any other field type raises InterneException
        // naming the field and its actual type. The new action reuses this instance's Setter.
        if (champ is ChampDestinationVM)
        {
            return new ChampDestinationQualiteUniqueChange((ChampDestinationVM)champ, Setter, nouvelleValeur, ancienneValeur, newNomPropriete, parentChamp);
        }

        throw new MyCore.FW.Classe.InterneException($"{champ.Nom} doit être un {typeof(ChampDestinationVM)}, actuellement c'est un {champ.GetType()}");
    }
}

/// <summary>
///     Action pour modifier le zoom du mapping
/// </summary>
internal sealed class ZoomMappingChangeUndoRedo : UndoRedoBase
{
    #region Fields

    /// <summary>
    /// Not readonly because merging replaces it with the target zoom of a later action.
    /// </summary>
    private double _NouveauZoom;
    private readonly double _AncienZoom;
    private readonly ConstructionModeleVM _DataContextConstructionModele;

    #endregion

    #region Constructeurs

    /// <summary>
    ///     Constructeur
    /// </summary>
    public ZoomMappingChangeUndoRedo(ConstructionModeleVM dataContextConstructionModele, double ancienZoom, double nouveauZoom)
    {
        _NouveauZoom = nouveauZoom;
        _DataContextConstructionModele = dataContextConstructionModele;
        _AncienZoom = ancienZoom;
    }

    #endregion

    #region Implémentation de UndoRedoBase

    /// <summary>
    ///     Execute un "Do"
    /// </summary>
    protected override void InternalDo()
    {
        _DataContextConstructionModele.ChangerZoom(_NouveauZoom);
    }

    /// <summary>
    ///     Execute un "UnDo"
    /// </summary>
    protected override void InternalUnDo()
    {
        _DataContextConstructionModele.ChangerZoom(_AncienZoom);
    }

    /// <summary>
    /// Kept even when the old and new zoom are equal.
    /// </summary>
    protected override bool InternalIsUtile() => true;

    #endregion

    #region Implémentation Overrides UndoRedoBase

    /// <summary>
    ///     Indique si l'action peut être fusionnée avec une autre action de zoom du même modèle
    /// </summary>
    public override bool IsFusionnable(UndoRedoBase action)
    {
        // Actions are matched by NomComplet, not by reference, so every zoom step on a model with
        // the same full name merges into one history entry.
        if (action is ZoomMappingChangeUndoRedo autre && autre._DataContextConstructionModele.NomComplet == _DataContextConstructionModele.NomComplet)
        {
            return true;
        }

        return base.IsFusionnable(action);
    }

    /// <summary>
    ///     Fusionne l'action en reprenant le nouveau zoom
    /// </summary>
    public override void Fusionner(UndoRedoBase action)
    {
        if (action is ZoomMappingChangeUndoRedo autre)
        {
            // Only the target zoom is taken over; this action's old zoom stays. For example,
            // 1.0→1.2 followed by 1.2→1.5 merges into 1.0→1.5, and undo returns straight to 1.0.
            _NouveauZoom = autre._NouveauZoom;
        }

        base.Fusionner(action);
    }

    /// <summary>
    ///     Retourne le libellé de l'action
    /// </summary>
    /// <returns></returns>
    public override string GetLibelle() => string.Format(Traduction.rs_ModifierLeZoomMapping, _DataContextConstructionModele.NomComplet);

    #endregion
}
