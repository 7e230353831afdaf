using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Formule.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Commande undo-redo sur le changement de type de tri
/// </summary>
internal sealed partial class SortChangeUndo : UndoRedoBase
{
    /// <summary>
    /// Le champ concerné
    /// </summary>
    private readonly ChampReportVM _champReportVM;

    /// <summary>
    /// L'ancien index réporté au Indicateur
    /// </summary>
    private readonly List<int>? _oldIndexReports;

    /// <summary>
    /// Le nouveau index réporté au Indicateur
    /// </summary>
    private readonly List<int>? _newIndexReports;

    /// <summary>
    /// L'ancien type de tri
    /// </summary>
    private readonly EnumTri _oldTypeTri;

    /// <summary>
    /// Le nouveau type de tri
    /// </summary>
    private readonly EnumTri _newTypeTri;

    /// <summary>
    /// Dit si la commande doit tenir compte du report sur les Indicateurs
    /// </summary>
    private readonly bool _isTakeTriIndicateurIntoAccount;

    /// <summary>
    /// Les champs concernés
    /// </summary>
    private readonly List<ChampReport>? _champsParentTris;

    /// <summary>
    /// Ancien état du podium
    /// </summary>
    private readonly bool _oldIsPodium;

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="champReportVM">Le champ concerné</param>
    /// <param name="oldTypeTri">L'ancien type de tri</param>
    /// <param name="newTypeTri">Le nouveau type de tri</param>
    /// <param name="isTakeTriIndicateurIntoAccount">Prendre en compte le report du tri sur les indicateurs</param>
    internal SortChangeUndo(ChampReportVM champReportVM, EnumTri oldTypeTri, EnumTri newTypeTri, bool isTakeTriIndicateurIntoAccount)
    {
        _champReportVM = champReportVM;
        _oldTypeTri = oldTypeTri;
        _newTypeTri = newTypeTri;
        //Ancien état
        _oldIsPodium = champReportVM.IsPodium;

        _isTakeTriIndicateurIntoAccount = isTakeTriIndicateurIntoAccount;

        // When index carry-over is off, both index lists stay null and Do/Undo only touch the sort
        // type.
        if (_isTakeTriIndicateurIntoAccount)
        {
            var isUpdateIndexTri = false;

            //On vérifie la fonction du champ
            if (_champReportVM.Fonction == EnumFonction.Regroupement)
            {
                if (_oldTypeTri == EnumTri.Aucun)
                {
                    if (_newTypeTri != EnumTri.Aucun)
                    {
                        isUpdateIndexTri = true;
                    }
                }
                else
                {
                    if (_newTypeTri == EnumTri.Aucun)
                    {
                        isUpdateIndexTri = true;
                    }
                }
            }

            //Si on met à jour les index
            if (isUpdateIndexTri)
            {
                // Old and new indexes are stored per field in the same order as this list, so Do
                // and Undo apply them by position.
                _champsParentTris = champReportVM.GetListeChamps().Select(a => a.ObjetBinded).ToList();

                _oldIndexReports = new List<int>();

                foreach (var item in _champsParentTris)
                {
                    _oldIndexReports.Add(item.IndexTri);
                }

                var nouveauIndexIndicateur = GetIndexTriIndicateur(champReportVM, newTypeTri);

                _newIndexReports = new List<int>();

                foreach (var item in _champsParentTris)
                {
                    //Le Indicateur actuel prendra cet index
                    if (item.Equals(_champReportVM.ObjetBinded))
                    {
                        _newIndexReports.Add(nouveauIndexIndicateur);
                    }
                    else if (item.IndexTri > champReportVM.IndexTri && nouveauIndexIndicateur == 0 && item.IndexTri > 1)
                    {
                        _newIndexReports.Add(item.IndexTri - 1);
                    }
                    else
                    {
                        _newIndexReports.Add(item.IndexTri);
                    }
                }
            }
        }
    }

    /// <inheritdoc />
    protected override void InternalDo()
    {
        _champReportVM.TypeTri = _newTypeTri;

        // A podium exists only with an indicator sort, so any other type switches it off.
        if (_champReportVM.TypeTri != EnumTri.Indicateur)
        {
            _champReportVM.IsPodium = false;
        }

        if (_isTakeTriIndicateurIntoAccount && _champsParentTris != null)
        {
            for (var i = 0; i < _champsParentTris.Count; i++)
            {
                // Non-null here: both lists are built together with _champsParentTris.
                _champsParentTris[i].IndexTri = _newIndexReports![i];
            }
        }
    }

    /// <inheritdoc />
    protected override void InternalUnDo()
    {
        // Podium is restored before the sort type, the reverse of InternalDo.
        _champReportVM.IsPodium = _oldIsPodium;
        _champReportVM.TypeTri = _oldTypeTri;

        if (_isTakeTriIndicateurIntoAccount && _champsParentTris != null)
        {
            for (var i = 0; i < _champsParentTris.Count; i++)
            {
                _champsParentTris[i].IndexTri = _oldIndexReports![i];
            }
        }
    }

    /// <inheritdoc />
    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_ChangerTri, _champReportVM.Nom);
    }

    /// <inheritdoc />
    protected override bool InternalIsUtile() => _oldTypeTri.Equals(_newTypeTri) == false;
}
