using System.Drawing;

namespace MyPage.RUI.VueModele;

/// <summary>
/// Defines the <see cref="ICouleurVM" />. Interface utilisée pour simplifier la récupération d'une couleur d'un VueModele avec le Binding
/// </summary>
public interface ICouleurVM
{
    #region Propriétés

    /// <summary>
    /// Gets the Couleur.
    /// </summary>
    Color Couleur { get; }

    #endregion
}
