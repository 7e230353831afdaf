/*
 * View model for a report title's format: horizontal alignment, whether the title is shown, and
 * its colour through CouleurFormatVM. Alignment changes arrive from AllignementTexteVM through the
 * ChangerPositionHorizontale callback and are wrapped in UndoRedoGenerique steps. The activation
 * flag mirrors the bound object. Toggling it records a step only when it differs from the object,
 * and applying that step writes the object and then the property again.
 */
using VelmeRex.BI.Classe;
using System;
using System.Linq.Expressions;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Interface.Theme;
using MyCore.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.Mod.Const;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele
{
    public sealed class FormatTitreVM : VueModeleBase<FormatTitre>
    {
        #region Fields
        private readonly UndoRedoManager _undoRedoManager;

        private AllignementTexteVM _positionHorizontaleTitreVM;
        private static readonly string nomProprietePositionHorizontaleTitreVM;

        private readonly CouleurFormatVM _couleurFormatVM;

        /// <summary>
        /// Starts false. The constructor then aligns it with the bound title.
        /// </summary>
        private bool _isTitreFormatActived;
        private static readonly string nomProprieteIsTitreFormatActived;
        #endregion

        #region Constructeurs

        public FormatTitreVM(FormatTitre formatTitre, IThemeDashboard themeDashboard, UndoRedoManager undoRedoManager, Action actionMiseAJourUI = null)
            : base(formatTitre)
        {
            _undoRedoManager = undoRedoManager;

            _couleurFormatVM = new CouleurFormatVM(formatTitre, themeDashboard, _undoRedoManager, actionMiseAJourUI);

            // If the title is active, the setter runs, but the step check finds the object already
            // equal, so construction adds no undo step.
            IsTitreFormatActived = ObjetBinded.IsTitreActived;

            // The child is given this class's callback, so alignment picked in the view goes
            // through the undo/redo manager.
            PositionHorizontaleTitreVM = new AllignementTexteVM(formatTitre.AlignementHorizontal, ChangerPositionHorizontale, themeDashboard.PositionHorizontaleTitre);
        }
        #endregion

        static FormatTitreVM()
        {
            {
                ParameterExpression __param = Expression.Parameter(typeof(FormatTitreVM), Lambdas.Etbf0);

                nomProprietePositionHorizontaleTitreVM = ReflexionHelper<FormatTitreVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<FormatTitreVM, AllignementTexteVM>>(Expression.Property(__param, typeof(FormatTitreVM).GetMethod("get_PositionHorizontaleTitreVM", new Type[] { })), __param));

            }
            {
                ParameterExpression __param = Expression.Parameter(typeof(FormatTitreVM), Lambdas.Etbf0);

                nomProprieteIsTitreFormatActived = ReflexionHelper<FormatTitreVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<FormatTitreVM, bool>>(Expression.Property(__param, typeof(FormatTitreVM).GetMethod("get_IsTitreFormatActived", new Type[] { })), __param));

            }
        }

        #region properties

        public AllignementTexteVM PositionHorizontaleTitreVM
        {
            get
            {
                return _positionHorizontaleTitreVM;
            }

            set
            {
                _positionHorizontaleTitreVM = value;
                OnPropertyChanged(nomProprietePositionHorizontaleTitreVM);
            }
        }

        private void ChangerPositionHorizontale(EnumAlignementHorizontal value)
        {
            // Skipping an unchanged alignment keeps no-op steps out of the undo history.
            if (value == ObjetBinded.AlignementHorizontal)
            {
                return;
            }

            // The description joins two translated texts with a separator constant.
            UndoRedoGenerique<EnumAlignementHorizontal> undoRedoGenerique = new UndoRedoGenerique<EnumAlignementHorizontal>(ObjetBinded.AlignementHorizontal, value, AppliquerPositionHorizontale, Traduction.rs_FormatTitres + Lambdas.Etbfq + Traduction.rs_Position);

            _undoRedoManager.AjouterEtDo(undoRedoGenerique);
        }

        private MyException.FW.Classe.RetourAvecErreur AppliquerPositionHorizontale(EnumAlignementHorizontal value)
        {
            ObjetBinded.AlignementHorizontal = value;

            // Keeps the child in step with the model when undo or redo applies an older alignment.
            PositionHorizontaleTitreVM.PositionHorizontal = value;

            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }

        public CouleurFormatVM CouleurFormatVM
        {
            get
            {
                return _couleurFormatVM;
            }
        }

        public bool IsTitreFormatActived
        {
            get
            {
                return _isTitreFormatActived;
            }

            set
            {
                if(_isTitreFormatActived == value)
                {
                    return;
                }

                _isTitreFormatActived = value;

                // Called after the field changes so the step compares the new field with the bound
                // object.
                AjouterUndoRedoActivationTitre();

                OnPropertyChanged(nomProprieteIsTitreFormatActived);
            }
        }

        private void AjouterUndoRedoActivationTitre()
        {
            // When undo applies a value, the object is written first, so re-entering here finds
            // them equal and no new step is pushed.
            if (_isTitreFormatActived == ObjetBinded.IsTitreActived)
            {
                return;
            }

            UndoRedoGenerique<bool> titre = new UndoRedoGenerique<bool>(ObjetBinded.IsTitreActived, _isTitreFormatActived, AppliquerActivationTitre, _isTitreFormatActived ? Traduction.rs_ActivationTitreReport : Traduction.rs_DesactivationTitreReport);

            _undoRedoManager.AjouterEtDo(titre);
        }

        private MyException.FW.Classe.RetourAvecErreur AppliquerActivationTitre(bool e)
        {
            ObjetBinded.IsTitreActived = e;

            // After a user toggle, the field already holds e and the setter returns at once. After
            // an undo, it updates the field and notifies the view.
            IsTitreFormatActived = e;

            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }
        #endregion
    }
}
