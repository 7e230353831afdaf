using System.Collections.ObjectModel;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Observable list of the view models (items of combo boxes, lists and trees).
    /// </summary>
    public class MyObservableCollectionSimple<T> : ObservableCollection<T>, Interface.IObservableCollection
    {
        public MyObservableCollectionSimple()
        {
        }

        public MyObservableCollectionSimple(IEnumerable<T> elements) : base(elements ?? Enumerable.Empty<T>())
        {
        }
    }

    /// <summary>
    /// The values offered for a choice, each shown under the name that getNom gives it.
    /// </summary>
    public class MyObservableNommableValeurCollection<T> : MyObservableCollectionSimple<NommableValeurVM<T>>
    {
        public MyObservableNommableValeurCollection(IEnumerable<T> valeurs, Func<T, string> getNom, ISelecteur selecteur = null)
            : base(valeurs.Select(valeur => new NommableValeurVM<T>(valeur, getNom, selecteur)))
        {
        }
    }

    /// <summary>
    /// Texts offered for a choice (sheet names, values of a field).
    /// </summary>
    public class MyObservableValeurTexteCollection : MyObservableCollectionSimple<ValeurTexteVM>
    {
        public MyObservableValeurTexteCollection()
        {
        }

        public MyObservableValeurTexteCollection(IEnumerable<string> textes, ISelecteur selecteur = null)
            : base(textes.Select(texte => new ValeurTexteVM(texte, selecteur)))
        {
        }

        /// <summary>
        /// With isDistinct, a text that stands more than once is offered once.
        /// </summary>
        public MyObservableValeurTexteCollection(IEnumerable<string> textes, ISelecteur selecteur, bool isDistinct)
            : this(isDistinct ? textes.Distinct() : textes, selecteur)
        {
        }
    }
}

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Values offered for a choice whose names are translated texts (days of the week, ordinal positions).
    /// </summary>
    public class MyObservableNommableValeurTraduisibleCollection<T> : MyObservableCollectionSimple<NommableValeurTraduisibleVM<T>>
    {
        public MyObservableNommableValeurTraduisibleCollection(IEnumerable<T> valeurs, Func<T, string> getNom, ISelecteur selecteur = null)
            : base(valeurs.Select(valeur => new NommableValeurTraduisibleVM<T>(valeur, getNom, selecteur)))
        {
        }
    }

    /// <summary>
    /// A view model that checks its own values (e-mail settings).
    /// </summary>
    public interface IValidatable
    {
    }
}

namespace MyKernel.RUI.UndoRedo
{
    /// <summary>
    /// A view model whose changes go through the undo/redo manager.
    /// </summary>
    public interface IUndoRedoEnabled
    {
    }
}

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Editable texts of a model's list (the values of a fixed sort): each change of the collection,
    /// its order or a text is written back to the model's list.
    /// </summary>
    public class MyObservableValeurTexteCollectionGenerique : MyObservableCollectionSimple<ValeurTexteModifiableVM>
    {
        private readonly List<string> textes;

        public MyObservableValeurTexteCollectionGenerique(List<string> textes, ISelecteur selecteur, Func<string, ISelecteur, ValeurTexteModifiableVM> creer)
            : base(textes.Select(texte => creer(texte, selecteur)))
        {
            this.textes = textes;
            foreach (var item in this)
                item.NomChanged += OnNomChanged;
        }

        protected override void InsertItem(int index, ValeurTexteModifiableVM item)
        {
            base.InsertItem(index, item);
            textes.Insert(index, item.Nom);
            item.NomChanged += OnNomChanged;
        }

        protected override void RemoveItem(int index)
        {
            this[index].NomChanged -= OnNomChanged;
            base.RemoveItem(index);
            textes.RemoveAt(index);
        }

        protected override void SetItem(int index, ValeurTexteModifiableVM item)
        {
            this[index].NomChanged -= OnNomChanged;
            base.SetItem(index, item);
            textes[index] = item.Nom;
            item.NomChanged += OnNomChanged;
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
            var texte = textes[oldIndex];
            textes.RemoveAt(oldIndex);
            textes.Insert(newIndex, texte);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                item.NomChanged -= OnNomChanged;
            base.ClearItems();
            textes.Clear();
        }

        private void OnNomChanged(object sender, EventArgs e)
        {
            var index = IndexOf((ValeurTexteModifiableVM)sender);
            if (index >= 0)
                textes[index] = this[index].Nom;
        }
    }
}
