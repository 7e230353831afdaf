namespace GalroVik.RUI.VueModele.Interface
{
  /// <summary>
  /// A tree item that holds a value of type T (NommableValeurArbreVM, 066; the programme selectors of 028).
  /// </summary>
  public interface INommableValeurArbre<out T> : INommableValeurArbre
  {
    T Valeur { get; }
  }
}
