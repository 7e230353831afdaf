namespace MyTranslation.FW.Helper;

/// <summary>
/// Shape of the enum helpers that give the translated label of a value (their GetLibelle
/// documentation points here).
/// </summary>
public interface ILibelleEnumHelper {
    /// <summary>
    /// Translated label of the value, read from Traduction in the current language.
    /// </summary>
    string GetLibelle();
}
