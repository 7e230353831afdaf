namespace GalroVik.RUI.Resource
{
  /// <summary>
  /// Texts shared by the views and view models.
  /// </summary>
  public static class General
  {
    /// <summary>Line break between the lines of a message.</summary>
    public static readonly string RetourLigne = Environment.NewLine;

    /// <summary>Prefix of a property's getter method name.</summary>
    public const string Get = "get_";
  }
}
