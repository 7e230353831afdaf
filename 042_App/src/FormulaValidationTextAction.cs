/*
 * Rewrites a destination field's validation formula as an undoable step. The first Do records the
 * current validation text. If the field's formula is a join-command whose third parameter is a
 * measure, it builds a command formula from the field and table names and queues a text
 * sub-action. Every Do then sets the new text on the shared multi-field validation property, and
 * undo sets the recorded old text.
 */
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.BI.BI;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Helper;
using MyKernel.RUI.UndoRedo;

internal sealed class FormulaValidationTextAction : UndoRedoBase
{
    private readonly ChampDestinationVM _ChampVM;
    private readonly EnumGeolocalisation _GeolocalisationOld;
    private readonly ConstructionModeleVM _ConstructionModeleVM;
    /// <summary>
    /// Guards the capture: a redo reuses the text seen at the first Do and does not add the
    /// sub-action a second time.
    /// </summary>
    private bool _IsFirst;
    private string _TexteOld = string.Empty;
    private string _TexteNew = string.Empty;

    public FormulaValidationTextAction(ChampDestinationVM champVM, EnumGeolocalisation geolocalisationOld, ConstructionModeleVM constructionModeleVM)
    {
        _ChampVM = champVM;
        _GeolocalisationOld = geolocalisationOld;
        _ConstructionModeleVM = constructionModeleVM;
        _IsFirst = true;
    }

    protected override void InternalDo()
    {
        if (_IsFirst)
        {
            _TexteOld = _ChampVM.ObjetBinded.QualiteTexteFormuleValidation.TexteOrigine;

            // If this test fails, _TexteNew stays empty, and Do sets an empty validation text.
            if ((_ChampVM.ObjetBinded.FormuleTelbeZa is Formule3Parametre f3 && f3.Formule == EnumFormule.Jointurecommande) && ((Formule3Parametre)_ChampVM.ObjetBinded.FormuleTelbeZa).Parametre3.Formule == EnumFormule.Mesure)
            {
                var (champ, table, _) = Interpreteur.RecupererParametres3Elements(_ChampVM.ObjetBinded.TexteFormule.TexteOrigine);
                var nomFormule = FormuleBIHelper.GetNomFormule(EnumFormule.Commande, _ChampVM.Langue);

                // Example: for champ Amount and table Sales this gives Name("Amount";"Sales"),
                // where Name is the Commande formula name in the field's language.
                _TexteNew = nomFormule + "(\"" + champ + "\";\"" + table + "\")";
            }

            AddSousAction(new ChampDestinationTextAction(_ChampVM, _TexteOld, _TexteNew, string.Empty, _ConstructionModeleVM));

            _IsFirst = false;
        }

        _ChampVM.ConstructionModeleDataVM.ProprieteMultiChamps.FormuleValidation.SetEffectifTextFormule(_TexteNew);
    }

    protected override void InternalUnDo()
    {
        _ChampVM.ConstructionModeleDataVM.ProprieteMultiChamps.FormuleValidation.SetEffectifTextFormule(_TexteOld);
    }

    #region "IUndoRedo Interface"

    protected override bool InternalIsUtile()
    {
        // Useful only when the field was previously located in the datawarehouse.
        return _GeolocalisationOld == EnumGeolocalisation.Datawarehouse;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }

    #endregion
}
