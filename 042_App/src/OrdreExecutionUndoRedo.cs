using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Opération Undo-Redo de la modification de l'ordre d'exécution des tables d'un modèle de conso
/// </summary>
internal sealed partial class OrdreExecutionUndoRedo : UndoRedoBase
{
    private readonly ModeleConso _modele;
    private readonly List<string> _nouvelOrdre;
    private readonly List<string> _ancienOrdre;

    /// <summary>
    /// Constructeur de l'opération Undo-Redo
    /// </summary>
    /// <param name="modele">Modèle de conso</param>
    /// <param name="nouvelOrdre">Noms des tables dans le nouvel ordre d'exécution</param>
    public OrdreExecutionUndoRedo(ModeleConso modele, List<string> nouvelOrdre)
    {
        _modele = modele;
        _nouvelOrdre = nouvelOrdre;
        // The previous order is captured from the current table names when the operation is
        // constructed. It must therefore be created before the tables are reordered.
        _ancienOrdre = modele.Tables.Select(_ => _.Nom).ToList();
    }

    /// <summary>
    /// Action à exécuter
    /// </summary>
    protected override void InternalDo()
    {
        // Do and undo both apply a complete list of table names, so the two actions swap between
        // the captured orders.
        AppliquerOrdreTables(_nouvelOrdre);
    }

    /// <summary>
    /// Action d'annulation
    /// </summary>
    protected override void InternalUnDo()
    {
        AppliquerOrdreTables(_ancienOrdre);
    }

    /// <summary>
    /// Indique si l'opération est utile
    /// </summary>
    /// <returns>True si l'opération est utile sinon false</returns>
    protected override bool InternalIsUtile()
    {
        return _nouvelOrdre != _ancienOrdre;
    }

    /// <summary>
    /// Retourne le libellé de l'opération
    /// </summary>
    /// <returns>Le libellé de l'opération</returns>
    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_ModifierOrdreExecModeleConso, _modele.Nom);
    }
}
