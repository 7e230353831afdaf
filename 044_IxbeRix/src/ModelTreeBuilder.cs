/*
 * Builds view-model trees from a set of models, using an explicit stack instead of recursion and
 * keeping one ArbreModeleVM per model in _vmParModele. A model reached a second time reuses its
 * existing view model, which is also attached to the new parent, but that model's children are
 * pushed only the first time.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MyETL.Engine.Moteur;
using IxbeRix.RUI.VueModele;

/// <summary>
/// Construit l'arbre des modèles à exécuter sans créer deux fois le même noeud.
/// </summary>
internal sealed partial class ModelTreeBuilder
{
    private readonly ObservableCollection<ArbreModeleVM> _racines;
    private readonly Dictionary<ArbreModele, ArbreModeleVM> _vmParModele = new Dictionary<ArbreModele, ArbreModeleVM>();

    public ModelTreeBuilder(HashSet<ArbreModele> modeles, ExecutionETLDC executionETLDC)
    {
        _racines = new ObservableCollection<ArbreModeleVM>();
        var pile = new Stack<(ArbreModele Modele, ArbreModeleVM Parent)>();
        foreach (var modele in modeles)
        {
            pile.Push((modele, null));
        }
        while (pile.Count > 0)
        {
            var courant = pile.Pop();
            // Example: if roots A and B both contain C, C's view model is created with the parent
            // that is popped first and only added as a child of the other; C's children are
            // expanded once.
            bool dejaCree = _vmParModele.TryGetValue(courant.Modele, out ArbreModeleVM vm);
            if (!dejaCree)
            {
                vm = new ArbreModeleVM(courant.Modele, courant.Parent, executionETLDC);
                _vmParModele.Add(courant.Modele, vm);
            }
            if (ReferenceEquals(courant.Parent, null))
            {
                GetRacines().Add(vm);
            }
            else
            {
                courant.Parent.AddModeleEnfant(vm);
            }
            if (!dejaCree)
            {
                foreach (var enfant in courant.Modele.ModelesEnfant)
                {
                    pile.Push((enfant, vm));
                }
            }
        }
    }
}
