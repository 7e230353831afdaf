#region

using System.Windows;
using ICSharpCode.AvalonEdit.Rendering;

#endregion

namespace MyKernel.RUI.Vue.Composants.CouleurSyntaxique;

/// <summary>
///     下划线 渲染器。
/// </summary>
public sealed partial class TextMarkerRenderer : IBackgroundRenderer, IVisualLineTransformer {
    #region IEnumerable

    #region 方法

    /// <summary>
    ///     GetPoints 获取 Points。
    /// </summary>
    /// <param name="pointLeft">point Left。</param>
    /// <param name="pointSize">点 大小。</param>
    /// <param name="countSegment">段 数。</param>
    /// <returns>
    ///     一个 IEnumerable:Point。
    /// </returns>
    private static IEnumerable<Point> GetPoints(Point pointLeft, double pointSize, int countSegment) {
        // Builds the zigzag of a wavy underline: X moves pointSize per point, and every odd index
        // is lifted by pointSize. With left (0,10) and size 2, this gives (0,10), (2,8), (4,10),
        // (6,8). A count of zero or less yields nothing.
        for (var i = 0; i < countSegment; i++)
            yield return new Point(
                pointLeft.X + i * pointSize,
                pointLeft.Y - ((i + 1) % 2 == 0 ? pointSize : 0d));
    }

    #endregion

    #endregion
}
