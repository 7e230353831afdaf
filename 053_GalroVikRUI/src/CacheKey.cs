using System;

///<summary>
/// Clé composée d'un nom, d'un délai et d'une date d'expiration
///</summary>
internal sealed record CacheKey
{
  ///<summary>
  /// Nom de la clé
  ///</summary>
  internal readonly string Name;

  /// <summary>
  /// Délai associé à la clé
  /// </summary>
  internal TimeSpan? Timeout;

  /// <summary>
  /// Date d'expiration associée à la clé
  /// </summary>
  internal DateTime? Expiry;

  #region Constructeur

  ///<summary>
  /// Constructeur avec le nom de la clé, le délai et la date d'expiration optionnels
  ///</summary>
  internal CacheKey(string serializeKey, TimeSpan? timeSpan = null, DateTime? dateTime = null)
  {
    Name = serializeKey;
    Timeout = timeSpan;
    Expiry = dateTime;
  }

  #endregion Constructeur
}
