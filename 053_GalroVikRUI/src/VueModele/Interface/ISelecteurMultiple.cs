/*
 * Selection manager that exposes its current selection as a non-generic list.
 */
using System.Collections;
using System.Collections.Generic;

namespace GalroVik.RUI.VueModele.Interface
{
  public interface ISelecteurMultiple : ISelecteur
  {
    IList SelectedItems { get; }

  }
}
