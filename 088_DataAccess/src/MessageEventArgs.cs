using System;

namespace DataAccess
{
  /// <summary>
  /// Encapsulates the arguments of a message event.
  /// </summary>
  public class MessageEventArgs : EventArgs
  {
    #region Fields

    /// <summary>
    /// The command identifier.
    /// </summary>
    private int commandIdentifier;

    /// <summary>
    /// The message text.
    /// </summary>
    private string text;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the MessageEventArgs class.
    /// </summary>
    public MessageEventArgs(int commandIdentifier, string text)
    {
      // Both values are only stored here, and no member of this class reads them back.
      this.commandIdentifier = commandIdentifier;
      this.text = text;
    }

    #endregion
  }
}
