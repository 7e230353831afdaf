/*
 * Undoable change of a report filter's settings for its two conditions. Each setting is held as a
 * new value and an old value in readonly fields; InternalDo writes the new set onto the
 * FiltreReport bound to _filtreVM and InternalUnDo writes the old set, using the same steps for
 * condition 1 and condition 2. Plain values are copied as they are, while the condition-creation
 * type and the zone type are assigned only when their flags are true, so a false flag leaves the
 * filter's current value in place. _isModifierFolder chooses which zone-type rule applies in both
 * directions.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.RPC.Client.Interface;
using MyKernel.BI.BI.MyClasse.RequeteSimpleFiltre;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using EnumZone = MyKernel.BI.BI.MyEnum.EnumZone;


internal sealed partial class FilterSettingsUndoRedo : UndoRedoBase
{
    #region Private Fields

    private readonly FiltreVM _filtreVM;

    /// <summary>
    /// Values InternalDo writes for condition 1; each one mirrors the filter property with the
    /// matching name.
    /// </summary>
    private readonly bool _isNouvelleCondition1Execution;
    private readonly string _titreNouvelleCondition1Execution;
    private readonly string _valeur1ParDefaut;
    private readonly bool _isCreationDossierPourNouvelleCondition1Execution;
    private readonly bool _isCreationAnnuaireTouteListeLieeV2_Client_Pour_NouvelleCondition1Execution;
    private readonly int _valeursSelectionnableNouvelleInvite1;
    private readonly bool _isModifierTypeZone1;
    private readonly bool _isZone1Vide;
    private readonly bool _isZone1Tout;
    private readonly bool _isZone1Total;
    private readonly string _newZone1;
    private readonly bool _isAfficherValeurTout1;
    private readonly bool _isAfficherValeurVide1;
    private readonly bool _isRafraichirAutoInvite1;

    /// <summary>
    /// Same set of values for condition 2.
    /// </summary>
    private readonly bool _isNouvelleCondition2Execution;
    private readonly string _titreNouvelleCondition2Execution;
    private readonly string _valeur2ParDefaut;
    private readonly bool _isCreationDossierPourNouvelleCondition2Execution;
    private readonly bool _isCreationAnnuaireTouteListeLieeV2_Client_Pour_NouvelleCondition2Execution;
    private readonly int _valeursSelectionnableNouvelleInvite2;
    private readonly bool _isModifierTypeZone2;
    private readonly bool _isZone2Vide;
    private readonly bool _isZone2Tout;
    private readonly bool _isZone2Total;
    private readonly string _newZone2;
    private readonly bool _isAfficherValeurTout2;
    private readonly bool _isAfficherValeurVide2;
    private readonly bool _isRafraichirAutoInvite2;

    /// <summary>
    /// Values InternalUnDo restores, paired one to one with the new-value fields above.
    /// </summary>
    private readonly bool _oldIsNouvelleCondition1Execution;
    private readonly string _oldTitreNouvelleCondition1Execution;
    private readonly string _oldValeur1ParDefaut;
    private readonly bool _oldIsCreationDossierPourNouvelleCondition1Execution;
    private readonly bool _oldIsCreationAnnuaireTouteListeLieeV2_Client_Pour_NouvelleCondition1Execution;
    private readonly int _oldValeursSelectionnableNouvelleInvite1;
    private readonly bool _oldIsModifierTypeZone1;
    private readonly bool _oldIsZone1Vide;
    private readonly bool _oldIsZone1Tout;
    private readonly bool _oldIsZone1Total;
    private readonly string _oldZone1;
    private readonly bool _oldIsAfficherValeurTout1;
    private readonly bool _oldIsAfficherValeurVide1;
    private readonly bool _oldIsRafraichirAutoInvite1;

    private readonly bool _oldIsNouvelleCondition2Execution;
    private readonly string _oldTitreNouvelleCondition2Execution;
    private readonly string _oldValeur2ParDefaut;
    private readonly bool _oldIsCreationDossierPourNouvelleCondition2Execution;
    private readonly bool _oldIsCreationAnnuaireTouteListeLieeV2_Client_Pour_NouvelleCondition2Execution;
    private readonly int _oldValeursSelectionnableNouvelleInvite2;
    private readonly bool _oldIsModifierTypeZone2;
    private readonly bool _oldIsZone2Vide;
    private readonly bool _oldIsZone2Tout;
    private readonly bool _oldIsZone2Total;
    private readonly string _oldZone2;
    private readonly bool _oldIsAfficherValeurTout2;
    private readonly bool _oldIsAfficherValeurVide2;
    private readonly bool _oldIsRafraichirAutoInvite2;

    /// <summary>
    /// _isModifierFolder has no old counterpart: the one flag drives both Do and UnDo, so both take
    /// the same zone-type branch.
    /// </summary>
    private readonly bool _isModifierFolder;
    private readonly EnumZone _newZoneFolderFiltreBase1;
    private readonly EnumZone _newZoneFolderFiltreBase2;
    private readonly EnumZone _oldZoneFolderFiltreBase1;
    private readonly EnumZone _oldZoneFolderFiltreBase2;

    #endregion

    #region Protected Methods

    protected override void InternalDo()
    {
        // The cast expects the bound object to be a FiltreReport; any other type throws
        // InvalidCastException.
        var filtre = ((FiltreReport)this._filtreVM.ObjetBinded);

        filtre.Zone1 = _newZone1;
        filtre.Zone2 = _newZone2;

        filtre.IsNouvelleCondition1Execution = _isNouvelleCondition1Execution;
        filtre.TitreNouvelleCondition1Execution = _titreNouvelleCondition1Execution;
        filtre.Valeur1ParDefaut = _valeur1ParDefaut;
        filtre.IsAfficherValeurTout1 = _isAfficherValeurTout1;
        filtre.IsAfficherValeurVide1 = _isAfficherValeurVide1;
        filtre.IsRafraichirAutoInvite1 = _isRafraichirAutoInvite1;

        // Both checks run in turn, so when both flags are true the
        // CreationAnnuaireTouteListeLieeV2_Client type wins because it is assigned last; when
        // neither is true TypeNouvelleCondition1Execution keeps its prior value.
        if (_isCreationDossierPourNouvelleCondition1Execution)
            filtre.TypeNouvelleCondition1Execution = EnumCreationNouvelleConditionFiltre.CreationDossier;

        if (_isCreationAnnuaireTouteListeLieeV2_Client_Pour_NouvelleCondition1Execution)
            filtre.TypeNouvelleCondition1Execution = EnumCreationNouvelleConditionFiltre.CreationAnnuaireTouteListeLieeV2_Client;

        filtre.ValeursSelectionnableNouvelleInvite1 = _valeursSelectionnableNouvelleInvite1;

        // Folder mode: the zone type is copied from the stored EnumZone, and only when
        // _isModifierTypeZone1 is set.
        if (this._isModifierFolder)
        {
            if (this._isModifierTypeZone1)
                filtre.TypeZone1 = _newZoneFolderFiltreBase1;
        }
        else
        {
            // Otherwise the flags are checked in the order Vide, Tout, Total, so the last true one
            // wins; for example, Vide and Total both true gives ZoneTotal, and all false leaves
            // TypeZone1 unchanged.
            if (this._isZone1Vide)
                filtre.TypeZone1 = EnumZone.ZoneVide;

            if (this._isZone1Tout)
                filtre.TypeZone1 = EnumZone.ZoneTout;

            if (this._isZone1Total)
                filtre.TypeZone1 = EnumZone.ZoneTotal;
        }
        
        // Condition 2 repeats the condition 1 steps with the second set of fields.
        filtre.IsNouvelleCondition2Execution = _isNouvelleCondition2Execution;
        filtre.TitreNouvelleCondition2Execution = _titreNouvelleCondition2Execution;
        filtre.Valeur2ParDefaut = _valeur2ParDefaut;
        filtre.IsAfficherValeurTout2 = _isAfficherValeurTout2;
        filtre.IsAfficherValeurVide2 = _isAfficherValeurVide2;
        filtre.IsRafraichirAutoInvite2 = _isRafraichirAutoInvite2;

        if (_isCreationDossierPourNouvelleCondition2Execution)
            filtre.TypeNouvelleCondition2Execution = EnumCreationNouvelleConditionFiltre.CreationDossier;

        if (_isCreationAnnuaireTouteListeLieeV2_Client_Pour_NouvelleCondition2Execution)
            filtre.TypeNouvelleCondition2Execution = EnumCreationNouvelleConditionFiltre.CreationAnnuaireTouteListeLieeV2_Client;

        filtre.ValeursSelectionnableNouvelleInvite2 = _valeursSelectionnableNouvelleInvite2;

        if (this._isModifierFolder)
        {
            if (this._isModifierTypeZone2)
                filtre.TypeZone2 = _newZoneFolderFiltreBase2;
        }
        else
        {
            if (this._isZone2Vide)
                filtre.TypeZone2 = EnumZone.ZoneVide;

            if (this._isZone2Tout)
                filtre.TypeZone2 = EnumZone.ZoneTout;

            if (this._isZone2Total)
                filtre.TypeZone2 = EnumZone.ZoneTotal;
        }
    }

    protected override void InternalUnDo()
    {
        // Same cast as in InternalDo.
        var filtre = ((FiltreReport)this._filtreVM.ObjetBinded);

        filtre.Zone1 = _oldZone1;
        filtre.Zone2 = _oldZone2;

        filtre.IsNouvelleCondition1Execution = _oldIsNouvelleCondition1Execution;
        filtre.TitreNouvelleCondition1Execution = _oldTitreNouvelleCondition1Execution;
        filtre.Valeur1ParDefaut = _oldValeur1ParDefaut;
        filtre.IsAfficherValeurTout1 = _oldIsAfficherValeurTout1;
        filtre.IsAfficherValeurVide1 = _oldIsAfficherValeurVide1;
        filtre.IsRafraichirAutoInvite1 = _oldIsRafraichirAutoInvite1;

        // As in Do, the type is assigned only when a flag is true; with both old flags false,
        // TypeNouvelleCondition1Execution keeps whatever value it has when undo runs.
        if (_oldIsCreationDossierPourNouvelleCondition1Execution)
            filtre.TypeNouvelleCondition1Execution = EnumCreationNouvelleConditionFiltre.CreationDossier;

        if (_oldIsCreationAnnuaireTouteListeLieeV2_Client_Pour_NouvelleCondition1Execution)
            filtre.TypeNouvelleCondition1Execution = EnumCreationNouvelleConditionFiltre.CreationAnnuaireTouteListeLieeV2_Client;

        filtre.ValeursSelectionnableNouvelleInvite1 = _oldValeursSelectionnableNouvelleInvite1;

        // Combines the shared _isModifierFolder with the old per-zone flag and the old folder
        // zone, so undo takes the same branch that Do took.
        if (this._isModifierFolder)
        {
            if (this._oldIsModifierTypeZone1)
                filtre.TypeZone1 = _oldZoneFolderFiltreBase1;
        }
        else
        {
            // The last true old flag wins here too; if all are false, TypeZone1 stays as Do left
            // it.
            if (this._oldIsZone1Vide)
                filtre.TypeZone1 = EnumZone.ZoneVide;

            if (this._oldIsZone1Tout)
                filtre.TypeZone1 = EnumZone.ZoneTout;

            if (this._oldIsZone1Total)
                filtre.TypeZone1 = EnumZone.ZoneTotal;
        }

        filtre.IsNouvelleCondition2Execution = _oldIsNouvelleCondition2Execution;
        filtre.TitreNouvelleCondition2Execution = _oldTitreNouvelleCondition2Execution;
        filtre.Valeur2ParDefaut = _oldValeur2ParDefaut;
        filtre.IsAfficherValeurTout2 = _oldIsAfficherValeurTout2;
        filtre.IsAfficherValeurVide2 = _oldIsAfficherValeurVide2;
        filtre.IsRafraichirAutoInvite2 = _oldIsRafraichirAutoInvite2;

        if (_oldIsCreationDossierPourNouvelleCondition2Execution)
            filtre.TypeNouvelleCondition2Execution = EnumCreationNouvelleConditionFiltre.CreationDossier;

        if (_oldIsCreationAnnuaireTouteListeLieeV2_Client_Pour_NouvelleCondition2Execution)
            filtre.TypeNouvelleCondition2Execution = EnumCreationNouvelleConditionFiltre.CreationAnnuaireTouteListeLieeV2_Client;

        filtre.ValeursSelectionnableNouvelleInvite2 = _oldValeursSelectionnableNouvelleInvite2;

        if (this._isModifierFolder)
        {
            if (this._oldIsModifierTypeZone2)
                filtre.TypeZone2 = _oldZoneFolderFiltreBase2;
        }
        else
        {
            if (this._oldIsZone2Vide)
                filtre.TypeZone2 = EnumZone.ZoneVide;

            if (this._oldIsZone2Tout)
                filtre.TypeZone2 = EnumZone.ZoneTout;

            if (this._oldIsZone2Total)
                filtre.TypeZone2 = EnumZone.ZoneTotal;
        }
    }

    /// <summary>
    /// Returns true whether or not the new values differ from the old ones.
    /// </summary>
    protected override bool InternalIsUtile() => true;

    #endregion

    #region Public Methods

    public override string GetLibelle()
    {
        // This change has an empty label.
        return string.Empty;
    }

    #endregion
}
