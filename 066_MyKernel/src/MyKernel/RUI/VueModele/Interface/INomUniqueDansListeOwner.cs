/*
 * Contract exposing a NomUniqueDansListe rule object through a read-only property.
 */
using MyKernel.RUI.Commun.Regle;

namespace MyKernel.RUI.VueModele.Interface;

public interface INomUniqueDansListeOwner
{
    NomUniqueDansListe NomUnique { get; }
}
