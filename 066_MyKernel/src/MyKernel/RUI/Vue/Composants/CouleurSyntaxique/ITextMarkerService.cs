/*
 * Declares combinable marker style flags and a service contract that creates markers over a start
 * offset and length, lists them, removes one or all matching a predicate, and finds those at an
 * offset.
 */
using System.Windows;

namespace MyKernel.RUI.Vue.Composants.CouleurSyntaxique;

[Flags]
public enum EnumTextMarkerTypes
{
    None = 0,
    SquigglyUnderline = 0x0001,
    NormalUnderline = 0x0002,
    DottedUnderline = 0x0004,

    /// <summary>
    /// Scroll-bar values start at 0x0100, so they can be OR-ed with the low underline bits.
    /// </summary>
    LineInScrollBar = 0x0100,
    ScrollBarRightTriangle = 0x0400,
    ScrollBarLeftTriangle = 0x0800,
    CircleInScrollBar = 0x1000,
}

public interface ITextMarkerService
{
    ITextMarker Create(int startOffset, int length);

    IEnumerable<ITextMarker> TextMarkers { get; }

    void Remove(ITextMarker marker);

    void RemoveAll(Predicate<ITextMarker> predicate);

    IEnumerable<ITextMarker> GetMarkersAtOffset(int offset);
}
