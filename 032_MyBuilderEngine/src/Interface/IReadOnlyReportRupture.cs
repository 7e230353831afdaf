/*
 * Read-only report exposing its rupture fields as an ordered list.
 */
using System.Collections.Generic;

namespace MyBuilder.Engine.Interface;

public interface IReadOnlyReportRupture
{
    IReadOnlyList<IReadOnlyChampRupture> ChampRuptures { get; }
}
