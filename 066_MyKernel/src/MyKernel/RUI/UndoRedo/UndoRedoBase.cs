using System;
using System.Collections.Generic;
using System.Linq;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.UndoRedo
{
    /// <summary>
    /// Classe de base permettant d'encapsuler une action afin de pouvoir la défaire ou la refaire.
    /// </summary>
    public abstract class UndoRedoBase
    {
        private String _prefixe;
        private readonly List<UndoRedoBase> _sousActions = new List<UndoRedoBase>();

        /// <summary>
        /// Préfixe ajouté devant le libellé de l'action annulé ou rétabli.
        /// Exemple: Ajout d'un élément | ce sera le préfixe
        /// </summary>
        public String Prefixe
        {
            get { return _prefixe; }
            set { _prefixe = value; }
        }

        private UndoRedoBase? _parent;

        /// <summary>Ajoute une sous action. Une sous action est annulé lors d'une annulation de l'action parent. Il ne faut pas faire un appel aux méthodes Do et UnDo de sous action.</summary>
        public void AddSousAction(UndoRedoBase action)
        {
            // The parent link makes AjouterRegle forward rules to the top action, so each rule is
            // checked once after the whole tree.
            action._parent = this;
            _sousActions.Add(action);
        }

        public void AddSousActions(List<UndoRedoBase> actions)
        {
            foreach (UndoRedoBase n in actions)
            {
                n._parent = this;
            }
            _sousActions.AddRange(actions);
        }

        private readonly List<PropertyChanged> _propertyChangeds = new List<PropertyChanged>();

        /// <summary>Ajoute un événement PropertyChanged qui sera appelé à l'issue de l'action.</summary>
        public void AjouterPropertyChanged(GalroVik.RUI.VueModele.VueModeleBase vm, String nomPropriete)
        {
            _propertyChangeds.Add(new PropertyChanged(vm, nomPropriete));
        }

        private readonly List<RegleBase> _regles = new List<RegleBase>();

        /// <summary>
        /// Ajoute une règle qui sera vérifié après l'action.
        /// </summary>
        /// <remarks>Attention, l'unicité des règles est vérifié avec un .Contains()</remarks>
        public void AjouterRegle(RegleBase regle)
        {
            // Rules always climb to the topmost action; a sub action's own list stays empty.
            if (_parent != null)
            {
                _parent.AjouterRegle(regle);
                return;
            }

            // Duplicates are filtered by Contains, that is by RegleBase equality.
            if (!_regles.Contains(regle))
            {
                _regles.Add(regle);
            }
        }

        /// <summary>Ajoute plusieurs événements PropertyChanged qui seront appelés à l'issue de l'action.</summary>
        public void AjouterPropertyChanged(GalroVik.RUI.VueModele.VueModeleBase vm, List<String> nomProprietes)
        {
            foreach (String p in nomProprietes)
            {
                _propertyChangeds.Add(new PropertyChanged(vm, p));
            }
        }

        /// <summary>
        /// Sous actions associé à cette action.
        /// Attention, ces actions sont déjà faites et remplace l'appel à Do et UnDo pour ces actions.
        /// </summary>
        protected IReadOnlyList<UndoRedoBase> SousActions => _sousActions.AsReadOnly();

        /// <summary>Méthode de votre classe fille permettant de définir la nouvelle valeur.</summary>
        protected abstract void InternalDo();

        /// <summary>Méthode de votre classe fille permettant de réinitialiser l'ancienne valeur.</summary>
        protected abstract void InternalUnDo();

        /// <summary>Méthode de votre classe fille permettant de faire du code à l'issue du Do ou du UnDo</summary>
        protected virtual void InternalPostDo()
        {
        }

        protected virtual void InternalPostUnDo()
        {
        }

        /// <summary>Methode du manager afin de faire les actions.</summary>
        protected internal void Do()
        {
            // An action already aborted does nothing, not even notifications or rule checks.
            if (IsAborted)
            {
                return;
            }

            InternalDo();
            if (!IsAborted)
            {
                UndoRedoBase? undoError = null;
                // Only sub actions reporting IsUtile run; the first one that aborts stops the loop
                // and aborts the parent.
                foreach (UndoRedoBase undoRedo in _sousActions.Where(u => u.IsUtile()))
                {
                    undoRedo.Do();
                    if (undoRedo.IsAborted)
                    {
                        undoError = undoRedo;
                        IsAborted = true;
                        break;
                    }
                }
                if (!IsAborted)
                {
                    InternalPostDo();
                }

                if (IsAborted)
                {
                    // Rollback walks the useful sub actions in reverse and skips until it passes
                    // the failing one, so only those that completed are undone; the failing one is
                    // not.
                    foreach (UndoRedoBase undoRedo in _sousActions.Where(u => u.IsUtile()).Reverse())
                    {
                        if (undoError == null)
                        {
                            undoRedo.UnDo();
                        }

                        if (undoRedo == undoError)
                        {
                            undoError = null;
                        }
                    }

                    // Pas besoin d'appeler InternalPostUnDo
                    InternalUnDo();
                }
            }

            // Notifications and rule checks run even after an abort, so the screen reflects the
            // rolled back state.
            foreach (PropertyChanged propertyChanged in _propertyChangeds)
            {
                propertyChanged.DoPropertyChanged();
            }

            foreach (RegleBase regle in _regles)
            {
                regle.Verifier();
            }
        }

        /// <summary>Methode du manager afin de défaire les actions.</summary>
        protected internal void UnDo()
        {
            // Undo runs all sub actions in reverse, without the IsUtile filter used by Do.
            foreach (UndoRedoBase undoRedoBase in Enumerable.Reverse(_sousActions))
            {
                undoRedoBase.UnDo();
            }

            InternalUnDo();
            InternalPostUnDo();

            foreach (PropertyChanged propertyChanged in _propertyChangeds)
            {
                propertyChanged.DoPropertyChanged();
            }

            foreach (RegleBase regle in _regles)
            {
                regle.Verifier();
            }
        }

        /// <summary>
        /// Indique si une action peut être fusionner. Elle sera fusionné si l'action suivant est du même type du moment qu'il retourne true.
        /// </summary>
        public virtual Boolean IsFusionnable(UndoRedoBase undoredo)
        {
            return false;
        }

        /// <summary>
        /// Fusionne deux actions si le contrôle IsFusionnable retourne true.
        /// </summary>
        public virtual void Fusionner(UndoRedoBase undoredo)
        {
        }

        /// <summary>
        /// Indique si on doit ajouter cette action dans la liste des actions faites.
        /// </summary>
        public Boolean IsUtile()
        {
            // An action is kept if it or any sub action, at any depth, is useful.
            if (InternalIsUtile())
            {
                return true;
            }

            return _sousActions.Any(s => s.IsUtile());
        }

        /// <summary>
        /// Méthode de votre classe fille permettant de dire s'il faut enregistrer cette action.
        /// </summary>
        protected abstract Boolean InternalIsUtile();

        /// <summary>Méthode de votre classe fille permettant donner le libellé.</summary>
        public abstract String GetLibelle();

        /// <summary>Méthode retournant le libellé avec le préfixe associé.</summary>
        public String GetLibelleAvecPrefixe()
        {
            // A null prefix is treated as empty by string concatenation.
            return Prefixe + GetLibelle();
        }

        /// <summary>Méthode de votre classe fille permettant de vérifier des actions bloquants le do ou le undo.</summary>
        public Boolean IsAborted
        {
            get { return _isAborted; }
            protected set { _isAborted = value; }
        }

        private Boolean _isAborted;
    }
}
