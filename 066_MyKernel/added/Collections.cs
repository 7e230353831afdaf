using System.Collections.ObjectModel;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Observable list of the view models (items of combo boxes, lists and trees).
    /// </summary>
    public class MyObservableCollectionSimple<T> : ObservableCollection<T>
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
    }
}

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Values offered for a choice whose names are translated texts (days of the week, ordinal positions).
    /// </summary>
    public class MyObservableNommableValeurTraduisibleCollection<T> : MyObservableNommableValeurCollection<T>
    {
        public MyObservableNommableValeurTraduisibleCollection(IEnumerable<T> valeurs, Func<T, string> getNom, ISelecteur selecteur = null)
            : base(valeurs, getNom, selecteur)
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
