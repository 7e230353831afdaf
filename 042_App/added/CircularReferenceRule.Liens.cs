using System.Collections.Generic;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;

/// <summary>A model with the models that its warehouse tables use, through every level.</summary>
internal sealed partial class CircularReferenceRule
{
    private static IEnumerable<Modele> GetModeleLies(ItemModeleDataVM modele)
    {
        var lies = new HashSet<Modele>();
        var aParcourir = new Stack<Modele>();
        aParcourir.Push(modele.ObjetBinded);
        while (aParcourir.Count > 0)
        {
            Modele courant = aParcourir.Pop();
            if (!lies.Add(courant)) continue;
            foreach (Modele utilise in courant.ModelesUtilised) aParcourir.Push(utilise);
        }
        return lies;
    }
}
