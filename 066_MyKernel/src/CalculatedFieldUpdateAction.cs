/*
 * Records the before and after state of a calculated field's view model in the constructor: type,
 * display mask, formula text and language, source field and calculation mode. InternalDo writes
 * the new values and InternalUnDo writes the old ones, in the same order. Each ends with
 * MettreAJourTexteFormuleAvecNomChamp after the bound object is updated. The old values are read
 * from the view model at construction, so the action must be built before that view model changes;
 * the new values come from the parsed formula and the interpreter.
 */
using System;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

internal sealed class CalculatedFieldUpdateAction : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    private readonly MyKernel.RUI.VueModele.Interface.IProprieteChampCalculedVM<MyKernel.BI.BI.Classe.Champ> champVM;

    private readonly MyKernel.BI.BI.MyEnum.EnumChamp ancienType;

    private readonly MyKernel.BI.BI.MyEnum.EnumChamp nouveauType;

    private readonly MyKernel.BI.BI.Classe.MasqueAffichage ancienMasque;

    private readonly MyKernel.BI.BI.Classe.MasqueAffichage nouveauMasque;

    private readonly string ancienneFormule;

    private readonly string nouvelleFormule;

    private readonly MyTranslation.FW.MyEnum.EnumLangue ancienneLangue;

    private readonly MyTranslation.FW.MyEnum.EnumLangue nouvelleLangue;

    private readonly MyKernel.BI.BI.Classe.Champ ancienChampSource;

    private readonly MyKernel.BI.BI.Classe.Champ nouveauChampSource;

    private readonly MyKernel.BI.BI.MyEnum.EnumCalcul ancienCalcul;

    private readonly MyKernel.BI.BI.MyEnum.EnumCalcul nouveauCalcul;

    public CalculatedFieldUpdateAction(MyKernel.RUI.VueModele.Interface.IProprieteChampCalculedVM<MyKernel.BI.BI.Classe.Champ> _champVM, MyKernel.RUI.VueModele.InterpreteurFormuleChampBaseDC _interpreteurSimpleChampDC, MyKernel.BI.Execution.Formule.FormuleBase _formuleChamp, MyKernel.BI.BI.Interface.IModeleSource _sourcePourExecution, MyKernel.BI.Moteur.MyEnum.EnumTypeExecution _enumTypeExecution)
    {
        this.champVM = _champVM;

        // The old type is read from the view model and converted to the business enum so it can be
        // compared with the formula's return type.
        this.ancienType = MyKernel.RUI.VueModele.Helper.TypeComposeChampVMHelper.ConvertTypeToBI(_champVM.Type);
        this.nouveauType = _formuleChamp.TypeRetour;

        this.ancienMasque = _champVM.Masque;
        // A default mask for the new type is made only when the type changes. With equal types
        // nouveauMasque stays null, and Do and UnDo skip the mask under the same test.
        if (this.ancienType != this.nouveauType)
        {
            this.nouveauMasque = MyKernel.BI.BI.Classe.FabriqueMasqueAffichage.ParDefaut(this.nouveauType);
        }

        this.ancienneFormule = _champVM.TexteFormuleAvecNomChamp;
        // The new formula text comes from the interpreter's colorised formula, while the old one
        // is the view model's text with field names.
        this.nouvelleFormule = _interpreteurSimpleChampDC.FormuleColorised.Formule;

        this.ancienneLangue = _champVM.Langue;
        this.nouvelleLangue = _interpreteurSimpleChampDC.Langue;

        this.ancienChampSource = _champVM.ObjetBinded.ChampSource;
        this.ancienCalcul = _champVM.ObjetBinded.Calcul;

        // A formula that is only a field reference keeps that field as its source and uses the
        // NonCalcule mode. Any other formula has no source, and its mode is worked out from the
        // execution context.
        if (_formuleChamp is MyKernel.BI.Execution.Formule.FormuleChamp formuleChamp)
        {
            this.nouveauChampSource = formuleChamp.Champ;
            this.nouveauCalcul = MyKernel.BI.BI.MyEnum.EnumCalcul.NonCalcule;
        }
        else
        {
            this.nouveauChampSource = null;
            // The mode depends on the bound field, the parsed formula, whether spreadsheet
            // calculation is allowed for that field, the execution source, whether that source can
            // translate to SQL for the given execution type, and the type itself.
            this.nouveauCalcul = MyKernel.BI.Execution.Helper.ExecutionHelper.DetermineTypeCalcul(this.champVM.ObjetBinded, _formuleChamp, this.champVM.ObjetBinded.IsCalculTableurAutorised, true, _sourcePourExecution, _sourcePourExecution.IsTraductionSQLPossible(_enumTypeExecution), _enumTypeExecution);
        }
    }

    protected override void InternalDo()
    {
        // Geolocation comes from the source field, or none when there is no source.
        this.champVM.Type = MyKernel.RUI.VueModele.Helper.TypeComposeChampVMHelper.ConvertTypeToVM(this.nouveauType, (this.nouveauChampSource == null) ? MyKernel.BI.BI.MyEnum.EnumGeolocalisation.Aucune : this.nouveauChampSource.ReferentielLocalisation);

        // Same test as in the constructor, so the null nouveauMasque of an unchanged type is never
        // assigned.
        if (this.ancienType != this.nouveauType)
        {
            this.champVM.Masque = this.nouveauMasque;
        }

        this.champVM.SetFormuleAvecNomChamp(this.nouvelleFormule, this.nouvelleLangue);
        this.champVM.ObjetBinded.ChampSource = this.nouveauChampSource;
        this.champVM.ObjetBinded.Calcul = this.nouveauCalcul;
        // Called last, after the source and calculation mode are set on the bound object.
        this.champVM.MettreAJourTexteFormuleAvecNomChamp();
    }

    protected override void InternalUnDo()
    {
        // Geolocation here comes from the old source field, mirroring how InternalDo uses the new
        // one.
        this.champVM.Type = MyKernel.RUI.VueModele.Helper.TypeComposeChampVMHelper.ConvertTypeToVM(this.ancienType, (this.ancienChampSource == null) ? MyKernel.BI.BI.MyEnum.EnumGeolocalisation.Aucune : this.ancienChampSource.ReferentielLocalisation);

        if (this.ancienType != this.nouveauType)
        {
            this.champVM.Masque = this.ancienMasque;
        }

        this.champVM.SetFormuleAvecNomChamp(this.ancienneFormule, this.ancienneLangue);
        this.champVM.ObjetBinded.ChampSource = this.ancienChampSource;
        this.champVM.ObjetBinded.Calcul = this.ancienCalcul;
        this.champVM.MettreAJourTexteFormuleAvecNomChamp();
    }

    /// <summary>
    /// Always reported as useful, even when the old and new values are equal.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // No label text is given for this action.
        return string.Empty;
    }
}
