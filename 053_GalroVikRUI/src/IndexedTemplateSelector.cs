using System.Collections;
using System.Windows;
using System.Windows.Controls;
using GalroVik.RUI.Vue.Helpers;

///<summary>
/// Classe pour modifier la ligne à afficher en fonction d'un DataTemplateSelector
///</summary>
internal sealed partial class IndexedTemplateSelector : DataTemplateSelector
{
  ///<summary>
  ///DataTemplateSelector à encapsuler
  ///</summary>
  private readonly DataTemplateSelector _dataTemplateSelector;

  ///<summary>
  ///Index de l'objet à afficher dans la Liste
  ///</summary>
  private readonly int _index;

  ///<summary>
  ///Nom de la Liste que l'on souhaite afficher
  ///</summary>
  private readonly string _listName;

  ///<summary>
  /// Constructeur pour la classe IndexedTemplateSelector
  ///</summary>
  public IndexedTemplateSelector(DataTemplateSelector abstractDataTemplateSelector, int index, string listName)
  {
    _dataTemplateSelector = abstractDataTemplateSelector;
    _index = index;
    _listName = listName;
  }


  ///<summary>
  ///Méthode retournant un pattern en fonction de l'élément séléctionné
  ///</summary>
  ///<param name="item">Objet séléctionné</param>
  ///<param name="container">Container parent</param>
  ///<returns>Le pattern à utilisé</returns>
  public override DataTemplate SelectTemplate(object item, DependencyObject container)
  {
    // When GetListe yields a list, the presenter shows the element at _index instead of the item,
    // and the wrapped selector picks the template for that element. _index must lie within the
    // list, or the indexer throws.
    IList list = GetListe(item);
    if (list != null)
    {
      object myItem = list[_index];
      ContentPresenter contentPresenter = ControlHelper.FindAncestor<ContentPresenter>(container);
      if (contentPresenter != null)
      {
        contentPresenter.Content = myItem;
      }
      // Stretch is applied in both branches so rows fill the container width whatever template is
      // chosen.
      container.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
      return _dataTemplateSelector.SelectTemplate(myItem, container);
    }
    else
    {
      container.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
      return _dataTemplateSelector.SelectTemplate(item, container);
    }
  }
}
