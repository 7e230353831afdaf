using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

/// <summary>
/// Saving the edited lookup table, renamed first when its name changed (the stored table's name is the old one until
/// the save copies the new state into it); undo saves the table as it was.
/// </summary>
internal sealed partial class TableCorrespondenceAction
{
    protected override void InternalDo()
    {
        Enregistrer(_TableCorrespondance);
    }

    protected override void InternalUnDo()
    {
        Enregistrer(_TableCorrespondanceOriginalClone);
    }

    private void Enregistrer(TableCorrespondance table)
    {
        var retour = _IsRenommage ? _ClientMySystem.RenommerTableCorrespondance(_TableCorrespondanceOriginal, table.Nom) : null;
        if (retour == null || retour.IsOperationReussie)
            retour = _ClientMySystem.AjouterTableCorrespondance(table);
        if (!retour.IsOperationReussie)
            Prompt.ShowRetourAvecErreur(retour, string.Empty);
        _TableCorrespondanceOriginal.Copy(table, CopyArgs.Defaut);
    }
}
