/*
 * Holds two lists of rules for a view-model, blocking ones in Regles and non-blocking ones in
 * Avertissements, and turns each list into a success or failure result. IsValide also sets
 * ToolTipReglesInvalide so the view can flag an invalid state, while IsAvertissement leaves the
 * tooltip untouched.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.RUI.VueModele;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele
{
    public abstract class ProprieteVueModeleIsValideBase : VueModeleBase
    {
        #region Variable

        private readonly ObservableCollection<RegleBase> _Regles;
        private readonly ObservableCollection<RegleBase> _Avertissements;

        private string? _ToolTipReglesInvalide;
        private static readonly string _ToolTipReglesInvalideName = ReflexionHelper<ProprieteVueModeleIsValideBase>.GetNomMembreAvecAjout(_ => _.ToolTipReglesInvalide);

        #endregion Variable

        #region Constructors

        protected ProprieteVueModeleIsValideBase()
        {
            _Regles = new ObservableCollection<RegleBase>();
            _Avertissements = new ObservableCollection<RegleBase>();
        }
        #endregion

        #region Properties

        public ObservableCollection<RegleBase> Regles => _Regles;

        public ObservableCollection<RegleBase> Avertissements => _Avertissements;

        #endregion

        #region METHODES

        public virtual RetourAvecErreur IsValide()
        {
            // An empty Regles counts as valid, since All returns true for an empty collection.
            if (Regles.All(serie => serie.IsRespected))
            {
                ToolTipReglesInvalide = null;
                return RetourAvecErreur.OperationReussie;
            }

            // Example: if rules A and B are broken and C is respected, the result is a failure
            // whose message holds A and B on separate lines; IsRespected is read a second time for
            // each rule while the message is built.
            ToolTipReglesInvalide = Traduction.rs_ValidationImpossible;

            return new RetourAvecErreur(false, string.Join(Environment.NewLine,
                Regles.Where(regle => !regle.IsRespected).Select(regle => regle.Description)));
        }

        public virtual RetourAvecErreur IsAvertissement()
        {
            // Joins messages the same way as IsValide, but does not touch the tooltip.
            if (Avertissements.All(avertissement => avertissement.IsRespected))
            {
                return RetourAvecErreur.OperationReussie;
            }

            return new RetourAvecErreur(false, string.Join(Environment.NewLine,
                Avertissements.Where(avertissement => !avertissement.IsRespected).Select(avertissement => avertissement.Description)));
        }
        #endregion

        #region ToolTipReglesInvalide

        public string? ToolTipReglesInvalide
        {
            get => _ToolTipReglesInvalide;
            private set
            {
                // There is no equality check, so every IsValide call raises the change, including
                // each call made by OkCanExecute.
                _ToolTipReglesInvalide = value;
                OnPropertyChanged(_ToolTipReglesInvalideName);
            }
        }

        #endregion
    }
}
