/*
 * Wraps an axis scale so its type, minimum and maximum can be edited from the view. Every edit
 * goes through the undo/redo manager. A setter builds a ChangerPropriete command that holds the
 * old and new values and passes it to AjouterEtDo. The command then calls the private Set method,
 * which writes to the bound scale and raises change notifications using property names cached once
 * by the static constructor. Minimum and maximum text is normalised first and kept only if it
 * parses as a double, is empty, or equals the special keyword while the constructor's flag allows
 * it.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using MyBuilder.Engine.MyEnum;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.Mod.Const;
using MyTranslation.FW;
// ReSharper disable ExplicitCallerInfoArgument

namespace MyPage.RUI.VueModele
{
    public sealed class EchelleAxeGraphiqueVM : VueModeleBase<EchelleAxeGraphique>
    {
        #region Fields

        private readonly UndoRedoManager _undoRedoManager;

        /// <summary>
        /// The constructor always overwrites this from its cas argument. It only decides whether
        /// the special keyword is accepted by the minimum and maximum setters.
        /// </summary>
        private bool _isValeurSpecialeAutorisee = true;

        /// <summary>
        /// Dropdown choices for the scale type, one entry per enum value with its GetLibelle label.
        /// Built once in the constructor and not changed afterwards in this class.
        /// </summary>
        private readonly MyObservableNommableValeurCollection<EnumEchelleAxeGraphique> _types;

        /// <summary>
        /// Property names are computed once by the static constructor and passed to
        /// OnPropertyChanged, so no name is worked out on each change.
        /// </summary>
        private static readonly string nomProprieteTypeUndoRedo;

        private static readonly string nomProprieteMaximumUndoRedo;

        private static readonly string nomProprieteMinimumUndoRedo;

        private static readonly string nomProprieteIsExtremumsModifiables;

        #endregion

        #region Constructeurs

        internal EchelleAxeGraphiqueVM(EchelleAxeGraphique echelle, UndoRedoManager undoRedoManager, bool cas)
            : base(echelle)
        {
            _undoRedoManager = undoRedoManager;
            _isValeurSpecialeAutorisee = cas;

            // Values are sorted by their integer value, so values numbered 2, 0, 1 appear in the
            // list as 0, 1, 2.
            _types = new MyObservableNommableValeurCollection<EnumEchelleAxeGraphique>(EnumHelper.GetValeurs<EnumEchelleAxeGraphique>().OrderBy(type => (int)type).ToList(), type => type.GetLibelle());
        }

        /// <summary>
        /// For each notified property, builds the expression tree vm =&gt; vm.Property from the
        /// getter found by its string name, then asks ReflexionHelper for the member name. Renaming
        /// a property means changing the matching "get_" string too.
        /// </summary>
        static EchelleAxeGraphiqueVM()
        {
            {
                ParameterExpression __param = Expression.Parameter(typeof(EchelleAxeGraphiqueVM), Lambdas.Etbf0);

                nomProprieteTypeUndoRedo = ReflexionHelper<EchelleAxeGraphiqueVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<EchelleAxeGraphiqueVM, NommableValeurVM<EnumEchelleAxeGraphique>>>(Expression.Property(__param, typeof(EchelleAxeGraphiqueVM).GetMethod("get_TypeUndoRedo", new Type[] { })), __param));

            }
            {
                ParameterExpression __param = Expression.Parameter(typeof(EchelleAxeGraphiqueVM), Lambdas.Etbf0);

                nomProprieteMaximumUndoRedo = ReflexionHelper<EchelleAxeGraphiqueVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<EchelleAxeGraphiqueVM, string>>(Expression.Property(__param, typeof(EchelleAxeGraphiqueVM).GetMethod("get_MaximumUndoRedo", new Type[] { })), __param));

            }
            {
                ParameterExpression __param = Expression.Parameter(typeof(EchelleAxeGraphiqueVM), Lambdas.Etbf0);

                nomProprieteMinimumUndoRedo = ReflexionHelper<EchelleAxeGraphiqueVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<EchelleAxeGraphiqueVM, string>>(Expression.Property(__param, typeof(EchelleAxeGraphiqueVM).GetMethod("get_MinimumUndoRedo", new Type[] { })), __param));

            }
            {
                ParameterExpression __param = Expression.Parameter(typeof(EchelleAxeGraphiqueVM), Lambdas.Etbf0);

                nomProprieteIsExtremumsModifiables = ReflexionHelper<EchelleAxeGraphiqueVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<EchelleAxeGraphiqueVM, bool>>(Expression.Property(__param, typeof(EchelleAxeGraphiqueVM).GetMethod("get_IsExtremumsModifiables", new Type[] { })), __param));

            }
        }

        #endregion

        #region Properties
        public MyObservableNommableValeurCollection<EnumEchelleAxeGraphique> Types
        {
            get
            {
                return _types;
            }
        }

        private NommableValeurVM<EnumEchelleAxeGraphique> GetTypeValeur()
        {
            // First throws if no entry matches the bound type. Types holds every enum value, so
            // that can only happen for a value outside the enum.
            return Types.First(IsTypeCourant);
        }

        #region Undoable

        private void SetTypeValeur(NommableValeurVM<EnumEchelleAxeGraphique> value)
        {
            ObjetBinded.Type = value.Valeur;

            OnPropertyChanged(nomProprieteTypeUndoRedo);
            // IsExtremumsModifiables depends on the type, so without this notification the view
            // would not refresh whether minimum and maximum can be edited.
            OnPropertyChanged(nomProprieteIsExtremumsModifiables);
        }

        public NommableValeurVM<EnumEchelleAxeGraphique> TypeUndoRedo
        {
            get
            {
                return GetTypeValeur();
            }
            set
            {
                // The current entry is captured as the old value. Undo calls SetTypeValeur again
                // with it.
                ChangerPropriete<EchelleAxeGraphiqueVM, NommableValeurVM<EnumEchelleAxeGraphique>> undoRedo = new ChangerPropriete<EchelleAxeGraphiqueVM, NommableValeurVM<EnumEchelleAxeGraphique>>(this, (vm, type) => vm.SetTypeValeur(type), GetTypeValeur(), value, Traduction.rs_Echelle);

                // AjouterEtDo both records and applies the command, so the scale changes only
                // through the manager.
                _undoRedoManager.AjouterEtDo(undoRedo);
            }
        }

        private string GetMaximum()
        {
            return ObjetBinded.Maximum;
        }

        private void SetMaximum(string value)
        {
            ObjetBinded.Maximum = value;

            OnPropertyChanged(nomProprieteMaximumUndoRedo);
        }

        public string MaximumUndoRedo
        {
            get
            {
                return GetMaximum();
            }
            set
            {
                // Replaces one constant text with another, ignoring case, then trims. For example
                // " 12 " becomes "12" before validation.
                string valeur = StringHelper.Remplacer(value, Lambdas.Etbfo, Lambdas.Etbfm, StringComparison.CurrentCultureIgnoreCase).Trim();

                double d;
                // && binds tighter than ||, so input is accepted when it parses, OR is empty, OR
                // is the keyword with the flag set. Parsing uses the current culture. Rejected
                // input such as "abc" is dropped silently, and the getter keeps returning the
                // previous value.
                if (double.TryParse(valeur, out d) || valeur.Equals(string.Empty) || valeur.Equals(Lambdas.Etbfs, StringComparison.CurrentCultureIgnoreCase) && _isValeurSpecialeAutorisee)
                {
                    ChangerPropriete<EchelleAxeGraphiqueVM, string> undoRedo = new ChangerPropriete<EchelleAxeGraphiqueVM, string>(this, (vm, maximum) => vm.SetMaximum(maximum), GetMaximum(), valeur, Traduction.rs_Max, true);

                    _undoRedoManager.AjouterEtDo(undoRedo);
                }
            }
        }

        private string GetMinimum()
        {
            return ObjetBinded.Minimum;
        }

        private void SetMinimum(string value)
        {
            ObjetBinded.Minimum = value;

            OnPropertyChanged(nomProprieteMinimumUndoRedo);
        }

        public string MinimumUndoRedo
        {
            get
            {
                return GetMinimum();
            }
            set
            {
                // Same normalisation as the maximum setter.
                string valeur = StringHelper.Remplacer(value, Lambdas.Etbfo, Lambdas.Etbfm, StringComparison.CurrentCultureIgnoreCase).Trim();

                double d;
                // Same acceptance rule as the maximum: the flag only gates the special keyword,
                // while numbers and the empty string are always accepted.
                if (double.TryParse(valeur, out d) || valeur.Equals(string.Empty) || valeur.Equals(Lambdas.Etbfs, StringComparison.CurrentCultureIgnoreCase) && _isValeurSpecialeAutorisee)
                {
                    ChangerPropriete<EchelleAxeGraphiqueVM, string> undoRedo = new ChangerPropriete<EchelleAxeGraphiqueVM, string>(this, (vm, minimum) => vm.SetMinimum(minimum), GetMinimum(), valeur, Traduction.rs_Min, true);

                    _undoRedoManager.AjouterEtDo(undoRedo);
                }
            }
        }

        #endregion

        public bool IsExtremumsModifiables
        {
            get
            {
                // Only the Personnalised type lets the view edit the minimum and maximum.
                return GetTypeValeur().Valeur == EnumEchelleAxeGraphique.Personnalised;
            }
        }

        #endregion

        #region Methods

        private bool IsTypeCourant(NommableValeurVM<EnumEchelleAxeGraphique> type)
        {
            // Predicate for GetTypeValeur: matches the dropdown entry whose value equals the
            // scale's current type.
            return type.Valeur == ObjetBinded.Type;
        }
        #endregion
    }
}
