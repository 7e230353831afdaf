/*
 * Undo/redo action that swaps the OneDrive token stored for a file model between the token after
 * and before the change. Each direction refreshes the project drives, looks up the token holder
 * for the file model, stores the token, then re-verifies the item's rules.
 */
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

internal sealed class ModificationCompteOneDriveAction : UndoRedoBase
{
    private readonly ProjetDataDC _ProjetDataDC;
    private readonly ModeleFichier _ModeleFichier;
    private readonly TokenBase _TokenAfter;
    private readonly TokenBase _TokenBefore;
    private readonly ItemModeleDataVM _ItemModeleDataVM;

    public ModificationCompteOneDriveAction(ProjetDataDC projetDataDC, ModeleFichier modeleFichier, TokenBase tokenAfter, TokenBase tokenBefore, ItemModeleDataVM itemModeleDataVM)
    {
        _ProjetDataDC = projetDataDC;
        _ModeleFichier = modeleFichier;
        _TokenAfter = tokenAfter;
        _TokenBefore = tokenBefore;
        _ItemModeleDataVM = itemModeleDataVM;
    }

    protected override void InternalDo()
    {
        // Drives are refreshed first so the lookup runs on current data; if the lookup returns no
        // Retour or no Item2, the null-conditional chain stores nothing and no error is raised.
        _ProjetDataDC.RefreshDrivers(true);
        ((AccesLocal)_ModeleFichier.Configuration.AccesFichier).GetTokenOneDrive(_ProjetDataDC.ObjetBinded.Drives, _ModeleFichier.Identifiant).Retour?.Item2?.AddToken(_ModeleFichier.Identifiant, _TokenAfter, true);
        // Rules are re-verified after each direction so their state reflects the new account.
        RegleHelper.Verifier(_ItemModeleDataVM.Regles);
    }

    protected override void InternalUnDo()
    {
        // With no previous token, undo stores nothing and only re-verifies the rules, leaving the
        // new token in place.
        if (_TokenBefore != null)
        {
            _ProjetDataDC.RefreshDrivers(true);
            ((AccesLocal)_ModeleFichier.Configuration.AccesFichier).GetTokenOneDrive(_ProjetDataDC.ObjetBinded.Drives, _ModeleFichier.Identifiant).Retour?.Item2?.AddToken(_ModeleFichier.Identifiant, _TokenBefore, true);
        }

        RegleHelper.Verifier(_ItemModeleDataVM.Regles);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_ModificationDuCompteOneDrive;
    }
}
