/*
 * A filter view model for reports. Every constructor argument goes unchanged to FiltreVM. It adds
 * a zone rule that other code can read through RegleFiltreReport, while only this class can
 * replace it.
 */
using System;
using MyKernel.RUI.VueModele;

internal sealed partial class FiltreReportVM : FiltreVM
{
    #region Fields

    private MyKernel.RUI.VueModele.Regle.RegleFiltreZone regleFiltre;

    #endregion

    #region Constructors

    /// <summary>
    /// The eight arguments go to the FiltreVM constructor in the same order, and nothing else is
    /// set up here.
    /// </summary>
    public FiltreReportVM(MyKernel.BI.BI.Classe.Filtre filtre, MyKernel.BI.MyManager.Classe.ManagerProjetClient managerClientVM, MyKernel.RUI.UndoRedo.UndoRedoManager undoRedoManager, GalroVik.RUI.VueModele.Interface.ISelecteur selecteurPageRapport, Action serialiser, Func<RegleBase> fonctionRegle, MyKernel.BI.BI.Classe.Projet projetBase, bool canAfficherValeurPossible)
        : base(filtre, managerClientVM, undoRedoManager, selecteurPageRapport, serialiser, fonctionRegle, projetBase, canAfficherValeurPossible)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// The getter and setter only read and write regleFiltre. The private setter means only members
    /// of this class can change the rule.
    /// </summary>
    public MyKernel.RUI.VueModele.Regle.RegleFiltreZone RegleFiltreReport
    {
        get
        {
            return regleFiltre;
        }
        private set
        {
            regleFiltre = value;
        }
    }

    #endregion
}
