/*
 * Holds one item's title, cover image, call-to-action text and link, and weight; equality compares
 * all five values.
 */
using System;

namespace ServerIdentity.ViewModels.Shared;
public record struct WireItem : IEquatable<WireItem>
{
    public string Title { get; set; }
    public string CoverImage { get; set; }
    public string TextCta { get; set; }
    public string LinkCta { get; set; }
    public int Weight { get; set; }
}
