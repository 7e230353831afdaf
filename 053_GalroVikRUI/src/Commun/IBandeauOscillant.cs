/*
 * Contract for adding items, each with an optional delay, and removing them again.
 */
using System;

namespace GalroVik.RUI.Commun
{
  public interface IBandeauOscillant<in T>
  {
    void AjouterElement(T item, TimeSpan? delai = null);
    void RetirerElement(T item);
  }
}
