/*
 * Supplies OK and Cancel commands for a dialog view-model. OK is enabled only while IsValide
 * succeeds. Running it validates again, applies the subclass's changes with Appliquer and closes
 * the window with a true result, whereas Cancel closes with false and then calls OnFermer.
 */
using System.Windows.Input;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;

namespace MyKernel.RUI.VueModele
{
    public abstract class ProprieteVueModeleDCBaseBase : ProprieteVueModeleIsValideBaseDC
    {
        #region constructor

        protected ProprieteVueModeleDCBaseBase()
        {
        }
        #endregion

        #region OK

        private ICommand _OkCommand;

        /// <summary>
        /// The command is created on first read and reused, so every binding gets the same
        /// instance.
        /// </summary>
        public ICommand OkCommand => _OkCommand ?? (_OkCommand = new DelegateCommand(OkExecute, OkCanExecute));

        protected virtual bool OkCanExecute()
        {
            return IsValide().IsOperationReussie;
        }

        protected virtual void OkExecute()
        {
            RetourAvecErreur retourAvecErreur = IsValide();
            // Validity is checked again at execution; on failure the messages of the broken rules
            // are shown, Appliquer is skipped and the window stays open.
            if (!retourAvecErreur.IsOperationReussie)
            {
                Prompt.ShowInformation(retourAvecErreur.MessageErreur);
                return;
            }

            Appliquer();
            // Appliquer runs before the window closes, so the changes are committed while the
            // view-model is still attached to its window.
            WindowManager.CloseWindow(this, true ,true);
        }

        #endregion

        #region CANCEL

        private ICommand _AnnulerCommand;

        public ICommand AnnulerCommand => _AnnulerCommand ?? (_AnnulerCommand = new DelegateCommand(AnnulerExecute));

        protected virtual void AnnulerExecute()
        {
            WindowManager.CloseWindow(this, false, true);
            OnFermer();
        }
        #endregion
        #region METHODES
        protected abstract void Appliquer();
        #endregion
    }
}
