/*
 * Adds a new table to the model being edited as an undoable step, with one field per metadata
 * entry. The table and its view model are fully built once, in the constructor. InternalDo and
 * InternalUnDo then only add or remove that same instance, both from the model (ObjetBinded) and
 * from the displayed table list. A redo after an undo therefore brings back the identical object,
 * with its position and fields.
 */
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using MyCore.FW.Classe;
using MyTranslation.FW;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.ConstructionModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyDatabase.Interface;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

internal sealed class CreateTableAction : UndoRedoBase
{
    private readonly ConstructionModeleVM _ConstructionModeleVM;
    private readonly TableVM _TableVM;

    internal CreateTableAction(string pNomTable,
                               string pAlias,
                               List<MetaChamp> pListMetaChamps,
                               ConstructionModeleVM pConstructionModeleVM,
                               SelecteurMultiple<TableVM> pSelecteurMultiple,
                               int? pX = null,
                               int? pY = null)
    {
        _ConstructionModeleVM = pConstructionModeleVM;

        Table lTable = _ConstructionModeleVM.ObjetBinded.CreerTable(false, pNomTable, string.Empty, false, string.Empty);
        lTable.Alias = pAlias;
        lTable.IsDeplacable = true;
        lTable.IsOuvert = true;

        if (_ConstructionModeleVM.ObjetBinded is ModeleRest lModeleCDataRest)
        {

            // For a REST model the row id entry is taken out of the caller's list, so it gets no
            // field of its own below. Its description is kept instead as the table's Rsd entry.
            MetaChamp pRowId = pListMetaChamps.FirstOrDefault(r => r.IsRowId);

            pListMetaChamps.Remove(pRowId);

            // An existing entry for the same table name is overwritten rather than duplicated. An
            // empty description leaves the list untouched.
            RsdCDataRest lRsdCDataRest = lModeleCDataRest.ListRsd.Find(r => r.Table == pNomTable);


            if (!StringHelper.IsStringNullOrEmpty(pRowId.Description))
            {
                if (lRsdCDataRest != null)
                {
                    lRsdCDataRest.Rsd = pRowId.Description;
                }
                else
                {
                    lModeleCDataRest.ListRsd.Add(new RsdCDataRest(pNomTable, pRowId.Description));
                }
            }

        }


        foreach (MetaChamp lChamp in pListMetaChamps)
        {
            // Each identifier is generated from the table's prefix followed by the metadata field
            // name.
            Champ lNewChamp = new Champ(_ConstructionModeleVM.ObjetBinded.GenererIdentifiant<IChampBase>(false, lTable.GetPrefixeIdentifiant() + lChamp.Nom),
                                        lChamp, null, lTable);

            lTable.AjouterChampBase(lNewChamp);
        }

        _TableVM = new TableVM(lTable, _ConstructionModeleVM, pSelecteurMultiple);

        _TableVM.SetXY(pX, pY);
    }
    protected override void InternalDo()
    {
        _ConstructionModeleVM.ItemModeleDataVM.IsModified = true;

        // Every table is deselected first, so the new one ends up as the only selected table.
        foreach (var lTableVM in _ConstructionModeleVM.ListeTablesVM)
        {
            lTableVM.IsSelected = false;
        }

        _ConstructionModeleVM.ObjetBinded.AjouterTable(_TableVM.ObjetBinded);
        _ConstructionModeleVM.ListeTablesVM.Add(_TableVM);
        _ConstructionModeleVM.NotifyPropertyChanged(nameof(_ConstructionModeleVM.ListeTablesVM));

        _TableVM.IsSelected = true;
        _ConstructionModeleVM.Dessin?.AttendreRafraichir();
    }
    protected override void InternalUnDo()
    {
        _ConstructionModeleVM.ItemModeleDataVM.IsModified = true;

        foreach (var lTableVM in _ConstructionModeleVM.ListeTablesVM)
        {
            lTableVM.IsSelected = false;
        }

        // This runs in the reverse order of InternalDo: the view model leaves the list before the
        // table leaves the model.
        _ConstructionModeleVM.ListeTablesVM.Remove(_TableVM);
        _ConstructionModeleVM.ObjetBinded.RetirerTable(_TableVM.ObjetBinded);

        _ConstructionModeleVM.NotifyPropertyChanged(nameof(_ConstructionModeleVM.ListeTablesVM));
        _ConstructionModeleVM.Dessin?.AttendreRafraichir();
    }
    protected override bool InternalIsUtile()
    {
        return true;
    }
    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_AjouterLaTable0, _TableVM.Nom);
    }
}
