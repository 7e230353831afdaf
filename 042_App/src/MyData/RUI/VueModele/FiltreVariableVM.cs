/*
 * Edits the variable part of a filter with two lists built from the same variable names, the keys
 * of the first database of the connection. The first list allows several selections, restored from
 * Variable1. The second allows one, restored from Variable2. Every selection change re-runs the
 * RegleFiltreVariable rule, which is also registered in the property's rule list. When the parent
 * has a selected field, a selection change also recalculates the parent's formula. Select-all and
 * unselect-all commands exist for each list, and CreateUndoRedoAction wraps this view-model in a
 * FiltreVariablesUndoRedo for a given filter.
 */
using MyKernel.RUI.VueModele;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using System.Linq;
using System.Collections.Generic;
using static MyTranslation.FW.Traduction;
using MyData.RUI.VueModele.Regles;
using MyKernel.RUI.UndoRedo;
using System.Windows.Input;
using System;
using System.Linq.Expressions;
using MyCore.FW.Helper;

namespace MyData.RUI.VueModele
{
    public sealed class FiltreVariableVM : SousFiltreBaseVM
    {
        #region Champs

        /// <summary>
        /// Multi-selection holder for the first list; items reference it through their collection.
        /// </summary>
        private readonly SelecteurMultiple<ValeurTexteVM> selecteurListe1 = new SelecteurMultiple<ValeurTexteVM>(string.Empty);
        /// <summary>
        /// Property name computed once through ReflexionHelper and raised when VariablesListe1 is
        /// replaced.
        /// </summary>
        private static readonly string NomVariablesListe1 = ReflexionHelper<FiltreVariableVM>.GetNomMembreAvecAjout(p => p.VariablesListe1);
        private MyObservableValeurTexteCollection variablesListe1;

        /// <summary>
        /// Single-selection holder for the second list.
        /// </summary>
        private readonly SelecteurUnique<ValeurTexteVM> selecteurListe2 = new SelecteurUnique<ValeurTexteVM>(string.Empty);
        private static readonly string NomVariablesListe2 = ReflexionHelper<FiltreVariableVM>.GetNomMembreAvecAjout(p => p.VariablesListe2);
        private MyObservableValeurTexteCollection variablesListe2;
        private readonly RegleFiltreVariable regleFiltreVariable;

        private ICommand selectAllListe1Command;
        private ICommand unselectAllListe1Command;
        private ICommand selectAllListe2Command;
        private ICommand unselectAllListe2Command;
        #endregion

        #region Constructeurs

        internal FiltreVariableVM(Filtre filtre, ProprieteFiltreBaseVM propriete, ConnexionBaseDeDonnee connexion) : base(propriete)
        {
            // First() throws InvalidOperationException if the connection has no database. Only the
            // first database's variable keys are offered.
            List<string> variablesTables = connexion.BaseDeDonnees.First().Variables.Select(p => p.Key).ToList();

            // Both lists share the same name list but have their own selector.
            VariablesListe1 = new MyObservableValeurTexteCollection(variablesTables, GetSelecteurListe1(), true);
            VariablesListe2 = new MyObservableValeurTexteCollection(variablesTables, GetSelecteurListe2(), true);
            // With an empty Variable1, items keep whatever selection the collection gave them at
            // creation.
            if (filtre.Variable1.Count > 0)
            {
                foreach (ValeurTexteVM val in VariablesListe1)
                {
                    val.IsSelected = filtre.Variable1.Contains(val.Nom);
                }
            }
            // Variable2 is a single string, and an item is selected only when its name equals it
            // (ordinal match), so "a" does not match a stored "ab".
            if (!string.IsNullOrEmpty(filtre.Variable2))
            {
                foreach (ValeurTexteVM val in VariablesListe2)
                {
                    val.IsSelected = string.Equals(filtre.Variable2, val.Nom, StringComparison.Ordinal);
                }
            }

            // Handlers are attached only after the saved selection is restored, so that
            // restoration does not run them.
            GetSelecteurListe1().SelectionChanged += Selection1Changed;
            GetSelecteurListe2().SelectionChanged += Selection2Changed;
            // The rule is created, added to the property's rules, then checked once so the initial
            // state is validated.
            regleFiltreVariable = new RegleFiltreVariable(propriete, this);
            propriete.Regles.Add(RegleFiltreVariable);
            RegleFiltreVariable.Verifier();
        }

        #endregion

        #region Propriétés

        internal SelecteurMultiple<ValeurTexteVM> GetSelecteurListe1()
        {
            return selecteurListe1;
        }

        /// <summary>
        /// Re-runs the rule, then recalculates the parent's formula only when the parent has a
        /// selected field.
        /// </summary>
        private void Selection1Changed(object sender, SelectionEventArgs e)
        {
            RegleFiltreVariable.Verifier();
            if (this.Parent.SelectedChamp != null)
            {
                this.Parent.CalculerFormule();
            }
        }

        public MyObservableValeurTexteCollection VariablesListe1
        {
            get
            {
                return variablesListe1;
            }
            private set
            {
                variablesListe1 = value;
                OnPropertyChanged(NomVariablesListe1);
            }
        }

        internal SelecteurUnique<ValeurTexteVM> GetSelecteurListe2()
        {
            return selecteurListe2;
        }

        private void Selection2Changed(object sender, SelectionEventArgs e)
        {
            RegleFiltreVariable.Verifier();
            if (this.Parent.SelectedChamp != null)
            {
                this.Parent.CalculerFormule();
            }
        }

        public MyObservableValeurTexteCollection VariablesListe2
        {
            get
            {
                return variablesListe2;
            }
            private set
            {
                variablesListe2 = value;
                OnPropertyChanged(NomVariablesListe2);
            }
        }

        public RegleFiltreVariable RegleFiltreVariable
        {
            get
            {
                return regleFiltreVariable;
            }
        }

        /// <summary>
        /// The command is created on first read and cached in its field, so later reads return the
        /// same instance.
        /// </summary>
        public ICommand SelectAllListe1Command
        {
            get
            {
                return selectAllListe1Command ?? (selectAllListe1Command = new DelegateCommand(SelectAllListe1));
            }
        }

        /// <summary>
        /// Sets IsSelected on every item; the selector's SelectionChanged handler does the rule
        /// checking.
        /// </summary>
        private void SelectAllListe1()
        {
            foreach (ValeurTexteVM val in VariablesListe1)
            {
                val.IsSelected = true;
            }
        }

        public ICommand UnselectAllListe1Command
        {
            get
            {
                return unselectAllListe1Command ?? (unselectAllListe1Command = new DelegateCommand(UnselectAllListe1));
            }
        }

        private void UnselectAllListe1()
        {
            foreach (ValeurTexteVM val in VariablesListe1)
            {
                val.IsSelected = false;
            }
        }

        public ICommand SelectAllListe2Command
        {
            get
            {
                return selectAllListe2Command ?? (selectAllListe2Command = new DelegateCommand(SelectAllListe2));
            }
        }

        /// <summary>
        /// Sets IsSelected on every item of the second list, although its selector is a
        /// single-selection one.
        /// </summary>
        private void SelectAllListe2()
        {
            foreach (ValeurTexteVM val in VariablesListe2)
            {
                val.IsSelected = true;
            }
        }

        public ICommand UnselectAllListe2Command
        {
            get
            {
                return unselectAllListe2Command ?? (unselectAllListe2Command = new DelegateCommand(UnselectAllListe2));
            }
        }

        private void UnselectAllListe2()
        {
            foreach (ValeurTexteVM val in VariablesListe2)
            {
                val.IsSelected = false;
            }
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Builds the undo/redo action pairing the given filter with this variable view-model.
        /// </summary>
        internal UndoRedoBase CreateUndoRedoAction(FiltreVM filtre)
        {
            return new FiltreVariablesUndoRedo(filtre, this);
        }

        #endregion
    }
}
