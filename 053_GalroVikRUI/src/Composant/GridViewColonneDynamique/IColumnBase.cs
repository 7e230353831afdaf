/*
 * Contract for objects that produce the GridViewColumn instances a GridView shows.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace GalroVik.RUI.Composant.GridViewColonneDynamique
{
  public interface IColumnBase
  {
    IEnumerable<GridViewColumn> GetColumns();
  }
}
