/*
 * Records a table resize from an old height and width to new ones, and replays it through the
 * table's view model. Only dimensions that differ from the bound object are touched. Successive
 * resizes of a table with the same alias merge into one step that keeps the first starting size
 * and the last target size.
 */
using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

internal class RedimensionnerTable : UndoRedoBase
{
    private readonly int _HauteurAvant;
    private readonly int _LargeurAvant;
    /// <summary>
    /// The target size is not readonly because merging replaces it with a later action's target.
    /// </summary>
    private int _HauteurApres;
    private int _LargeurApres;
    private readonly TableVM _Model;

    public RedimensionnerTable(TableVM model, int hauteurAvant, int largeurAvant, int hauteurApres, int largeurApres)
    {
        _HauteurAvant = hauteurAvant;
        _LargeurAvant = largeurAvant;
        _HauteurApres = hauteurApres;
        _LargeurApres = largeurApres;
        _Model = model;
    }

    protected override void InternalDo()
    {
        // A changed dimension is set through the table's view model, which shows the new size;
        // an unchanged dimension is left as it is.
        if (_Model.ObjetBinded.Hauteur != _HauteurApres)
        {
            _Model.Hauteur = _HauteurApres;
        }

        if (_Model.ObjetBinded.Largeur != _LargeurApres)
        {
            _Model.Largeur = _LargeurApres;
        }
    }

    protected override void InternalUnDo()
    {
        if (_Model.ObjetBinded.Hauteur != _HauteurAvant)
        {
            _Model.Hauteur = _HauteurAvant;
        }

        if (_Model.ObjetBinded.Largeur != _LargeurAvant)
        {
            _Model.Largeur = _LargeurAvant;
        }
    }

    protected override bool InternalIsUtile()
    {
        // Checked against the bound table, so a resize that ends at the current size in both
        // dimensions is not useful.
        return _HauteurApres != _Model.ObjetBinded.Hauteur || _LargeurApres != _Model.ObjetBinded.Largeur;
    }

    public override bool IsFusionnable(UndoRedoBase action)
    {
        if (action is RedimensionnerTable actionCast)
        {
            // Tables are matched by Alias, not by view-model reference.
            if (_Model.Alias == actionCast._Model.Alias)
            {
                return true;
            }
        }
        return base.IsFusionnable(action);
    }

    public override void Fusionner(UndoRedoBase action)
    {
        if (action is RedimensionnerTable actionCast)
        {
            // The starting size stays this action's own: resizing 100x200 to 150x200, then to
            // 180x220, merges into one step from 100x200 to 180x220.
            _HauteurApres = actionCast._HauteurApres;
            _LargeurApres = actionCast._LargeurApres;
        }
    }

    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_RedimensionnementDeLaTabeX, _Model.Alias);
    }
}
