/*
 * Tracks registered background workers and decides, when a form is closing, whether to wait for
 * them, abort them or keep the form open. LancerProcessusFermeture asks the user only if some
 * worker reports IsBusy, and lists each task with its elapsed seconds. Every path that lets the
 * form close ends by aborting all registered workers.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using MyCore.FW.Helper;
using MyCore.FW.Resources;

using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;

using MyTranslation.FW;

namespace GalroVik.RUI.VueModele
{
  public sealed class WorkerManager
  {
    private readonly List<AbortableBackgroundWorker> _backgroundWorkers = new List<AbortableBackgroundWorker>();

    /// <summary>
    /// Fermeture Du Form
    /// </summary>
    public void LancerProcessusFermeture(CancelEventArgs e, UIElement form) {
      if (IsAttendreProcessus()) {
        var str = Traduction.rs_TravauxEnCoursQuestionAttendreFinExecution + SharedResources.ssf_Interligne + Traduction.rs_TachesEnCours;
        foreach (var task in TasksEnCours()) {
          str += "\n";
          str += task;
        }
        var reponse = GalroVik.FW.Classe.Prompt.ShowMessage(str, GalroVik.FW.MyEnum.EnumCustomDialogIcons.Question, GalroVik.FW.MyEnum.EnumBoutonsDialog.YesNoCancel, Traduction.rs_Fermeture);
        switch (reponse) {
          case GalroVik.FW.MyEnum.EnumDialogResult.Yes:
            WindowHelper.SetCursorWait();
            form.IsEnabled = false;
            // There is no timeout: the loop ends only when every worker has left IsBusy, and the
            // disabled form blocks user input meanwhile.
            while (IsAttendreProcessus()) {
              ThreadingHelper.DoEvents();
            }
            FermerProcessus();
            WindowHelper.SetCursorNull();
            break;
          case GalroVik.FW.MyEnum.EnumDialogResult.No:
            FermerProcessus();
            break;
          case GalroVik.FW.MyEnum.EnumDialogResult.Cancel:
            e.Cancel = true;
            break;
          // Any other dialog result is treated like Cancel and keeps the form open.
          default:
            e.Cancel = true;
            break;
        }
      } else {
        FermerProcessus();
      }
    }
    #region Methods

    /// <summary>
    /// Duplicates are not checked, and Remove drops only the first matching entry.
    /// </summary>
    internal void AjouterBackground(AbortableBackgroundWorker abw) {
      _backgroundWorkers.Add(abw);
    }
    internal void RetirerBackground(AbortableBackgroundWorker abw) {
      _backgroundWorkers.Remove(abw);
    }

    private bool IsAttendreProcessus() => _backgroundWorkers.Any(p => p.IsBusy);
    private void FermerProcessus() {
      // Walks backwards; each worker stays in the list until its own work completes.
      for (var i = _backgroundWorkers.Count - 1; i >= 0; i--) {
        Journal.EcrireJournal("Arrêt Processus: " + _backgroundWorkers[i].GetDescriptionTache());
        _backgroundWorkers[i].Abort();
      }
    }
    /// <summary>
    /// Each line holds the description, a space, the elapsed time with no decimals and an s, so
    /// 12.6 gives "13s".
    /// </summary>
    private IEnumerable<string> TasksEnCours() => _backgroundWorkers.Select(p => $"{p.GetDescriptionTache()} {p.TempsDeTachePourIsBusy():F0}s");

    #endregion Methods

  }
}
