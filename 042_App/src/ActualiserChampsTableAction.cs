/*
 * Undo/redo action that replaces a table's fields with a new field list and drops the joins and
 * virtual links that would point at fields the new list no longer contains. The constructor
 * snapshots the current field view models and, for models that are not file models, sorts each
 * join and virtual link touching the table into lists for removal or for keeping. InternalDo
 * synchronizes the bound model, rebuilds the field view models, reopens the groups that were open,
 * then removes the collected joins and links. InternalUnDo puts back the snapshot of field view
 * models and their bound objects and re-adds the removed joins and links.
 */
using MyData.BI.Helper;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;

internal partial class ActualiserChampsTableAction : UndoRedoBase
{
    private readonly TableVM _TableVM;
    private readonly ConstructionModeleVM _ConstructionModeleVM;
    /// <summary>
    /// Copied with ToList in the constructor, so the snapshot survives the Clear of _TableVM.Champs
    /// in InternalDo and can be restored as the same instances on undo.
    /// </summary>
    private readonly List<ChampBaseTableBaseVM> _AncienChamps;
    private readonly List<ChampBase> _NouveauChamps;
    private readonly List<JointureVM> _Jointures;
    /// <summary>
    /// Virtual links to remove on InternalDo and re-add on undo.
    /// </summary>
    private readonly List<JointureVM> _JointuresASupprimer;
    /// <summary>
    /// Joins to remove on InternalDo and re-add on undo.
    /// </summary>
    private readonly List<JointureVM> _JointuresParDefault;

    internal ActualiserChampsTableAction(List<ChampBase> nouveauxChamps, TableVM tableVm, ConstructionModeleVM constructionModeleVM)
    {
        _TableVM = tableVm;
        _ConstructionModeleVM = constructionModeleVM;
        _AncienChamps = _TableVM.Champs.ToList();
        _NouveauChamps = nouveauxChamps;

        _Jointures = new List<JointureVM>();
        _JointuresASupprimer = new List<JointureVM>();
        _JointuresParDefault = new List<JointureVM>();

        // For a file model no join or link is collected, so InternalDo and InternalUnDo only touch
        // the fields.
        if (!constructionModeleVM.IsModeleFichier)
        {
            // Despite its name, this list holds every Champ node of the new field tree, groups
            // included, flattened by EnumererArbreChamp; lookups below go by NomSQL.
            var ancienChamps = _NouveauChamps.EnumererArbreChamp().OfType<Champ>().ToList();

            foreach (var jointure in constructionModeleVM.Jointures)
            {
                // A join whose table-1 side is this table is scheduled for removal when its
                // field's NomSQL is missing from the new tree; continue stops it from also landing
                // in _Jointures.
                if (jointure.Table1 == _TableVM && ancienChamps.GetByNomSQL(jointure.Champ1.ObjetBinded.NomSQL) == null)
                {
                    _JointuresParDefault.Add(jointure);
                    continue;
                }

                if (jointure.Table2 == _TableVM && ancienChamps.GetByNomSQL(jointure.Champ2.ObjetBinded.NomSQL) == null)
                {
                    _JointuresParDefault.Add(jointure);
                    continue;
                }

                // Only joins touching this table whose fields all survive reach here; joins
                // between other tables are ignored.
                if (jointure.Table1 == _TableVM || jointure.Table2 == _TableVM)
                    _Jointures.Add(jointure);
            }

            // Same rules as for joins, applied to virtual links, which go to _JointuresASupprimer
            // instead.
            foreach (var lienVirtuel in constructionModeleVM.LiensVirtuels)
            {
                if (lienVirtuel.Table1 == _TableVM && ancienChamps.GetByNomSQL(lienVirtuel.Champ1.ObjetBinded.NomSQL) == null)
                {
                    _JointuresASupprimer.Add(lienVirtuel);
                    continue;
                }

                if (lienVirtuel.Table2 == _TableVM && ancienChamps.GetByNomSQL(lienVirtuel.Champ2.ObjetBinded.NomSQL) == null)
                {
                    _JointuresASupprimer.Add(lienVirtuel);
                    continue;
                }

                if (lienVirtuel.Table1 == _TableVM || lienVirtuel.Table2 == _TableVM)
                    _Jointures.Add(lienVirtuel);
            }
        }
    }

    protected override void InternalDo()
    {
        // Open group identifiers are read before the fields are rebuilt, because recreated group
        // view models would otherwise all start closed.
        var oldOuvertByIdentifiant = _TableVM.ObjetBinded.Champs.EnumererArbreChamp().OfType<ChampGroupe>().Where(x => x.IsOuvert).Select(x => x.Identifiant).ToList();
        _TableVM.Champs.Clear();

        // The synchronization takes the bound objects of the old snapshot and the new list, so it
        // works on the model layer rather than on view models.
        ModeleHelper.SychroniserChampsTable(_ConstructionModeleVM.ObjetBinded, _TableVM.ObjetBinded, _AncienChamps.Select(x => x.ObjetBinded).ToList(), _NouveauChamps);
        _TableVM.UpdateData();

        // Open state is restored by matching Identifiant, so only groups that still exist in the
        // rebuilt tree are reopened.
        var list = ChampTableFilters.CreateChampVM(_TableVM.Champs, false).OfType<ChampGroupeTableVM>();
        foreach (var champ in list.Where(x => oldOuvertByIdentifiant.Contains(x.ObjetBinded.Identifiant)))
            champ.IsOuvert = true;

        // Each join is removed from both the view model collection and the bound model so the two
        // stay in step.
        foreach (var jointure in _JointuresParDefault)
        {
            _ConstructionModeleVM.Jointures.Remove(jointure);
            _ConstructionModeleVM.ObjetBinded.RetirerJointure(jointure.ObjetBinded);
        }

        foreach (var jointure in _JointuresASupprimer)
        {
            _ConstructionModeleVM.LiensVirtuels.Remove(jointure);
            _ConstructionModeleVM.ObjetBinded.RetirerLienVirtuel(jointure.ObjetBinded);
        }

        UpdateVm();
    }

    /// <summary>
    /// Undo rebuilds the view model list and the bound field list from the same snapshot, in the
    /// snapshot's order.
    /// </summary>
    protected override void InternalUnDo()
    {
        _TableVM.Champs.Clear();

        foreach (var champ in _AncienChamps)
            _TableVM.Champs.Add(champ);

        _TableVM.ObjetBinded.Champs.Clear();
        foreach (var champ in _AncienChamps)
            _TableVM.ObjetBinded.Champs.Add(champ.ObjetBinded);

        // Joins and links are re-added to both the view model collections and the bound model,
        // mirroring InternalDo.
        foreach (var jointure in _JointuresParDefault)
        {
            _ConstructionModeleVM.Jointures.Add(jointure);
            _ConstructionModeleVM.ObjetBinded.AjouterJointure(jointure.ObjetBinded);
        }

        foreach (var jointure in _JointuresASupprimer)
        {
            _ConstructionModeleVM.LiensVirtuels.Add(jointure);
            _ConstructionModeleVM.ObjetBinded.AjouterLienVirtuel(jointure.ObjetBinded);
        }

        UpdateVm();
    }

    /// <summary>
    /// Always true, so the action is recorded even when the new list equals the old one.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_ActualiserChampTable;
    }
}
