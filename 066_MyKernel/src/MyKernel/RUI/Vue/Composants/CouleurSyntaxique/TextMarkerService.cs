/*
 * Builds the vertices of a zigzag line: each point steps right by pointSize and alternates between
 * the base Y and pointSize higher.
 */
#region

using System.Windows;
using ICSharpCode.AvalonEdit.Rendering;

#endregion

namespace MyKernel.RUI.Vue.Composants.CouleurSyntaxique;

public sealed partial class TextMarkerService : DocumentColorizingTransformer, IBackgroundRenderer,
    ITextMarkerService,
    ITextViewConnect {
    #region IEnumerable

    #region 方法

    /// <summary>
    ///     得到点。
    /// </summary>
    /// <param name="pointLeft">点。左。</param>
    /// <param name="pointSize">点 大小。</param>
    /// <param name="countSegment">段 数。</param>
    /// <returns>一个 IEnumerable：点。</returns>
    private static IEnumerable<Point> GetPoints(Point pointLeft, double pointSize, int countSegment) {
        // Example: left (10,20), size 2, count 4 gives (10,20), (12,18), (14,20), (16,18); a count
        // of zero or less yields nothing.
        for (var i = 0; i < countSegment; i++)
            yield return new Point(
                pointLeft.X + i * pointSize,
                pointLeft.Y - ((i + 1) % 2 == 0 ? pointSize : 0d));
    }

    #endregion

    #endregion
}
