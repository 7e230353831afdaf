/*
 * Tree node contract exposing its child nodes, its depth and its parent node.
 */
using System.Collections.Generic;
using MyBuilder.BI.BI.Classe;

namespace MyBuilder.BI.BI.Interface;

public interface INoeudFixer
{
    #region Accesseurs

    List<NoeudFixer> Enfants { get; }
    int Profondeur { get; }
    INoeudFixer Parent { get; }

    #endregion
}
