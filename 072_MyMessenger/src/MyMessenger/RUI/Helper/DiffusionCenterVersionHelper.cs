/*
 * Works out the next free version label from an existing one by adding one to its last number. If
 * the label still appears in the given list, it repeats the step on the new label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;

// ReSharper disable once CheckNamespace
namespace MyMessenger.RUI.Helper;

public static class DiffusionCenterVersionHelper
{
    public static string IncrementerVersion(IReadOnlyList<string> versions, string version)
    {
        string temp;
        int indexPoint = version.LastIndexOf(".", StringComparison.Ordinal);
        int indexTiret = version.LastIndexOf("-", StringComparison.Ordinal);
        // This branch needs a dot before a dash. The number between the last dot and the last dash
        // is raised by one, and everything after the dash is dropped: "1.4-beta" gives "1.5-".
        if (indexPoint > 0 && indexTiret > indexPoint)
        {
            if (int.TryParse(version.Substring(indexPoint + 1, indexTiret - indexPoint - 1), out int derniereVersion))
            {
                temp = version.Substring(0, ++indexPoint) + (++derniereVersion) + "-";
            }
            else
            {
                temp = version.TrimEnd() + "~";
            }
        }
        else
        {
            // Otherwise the run of digits at the end is raised by one and padded with zeros to its
            // old width. "v09" gives "v10" and "v99" gives "v100". A label with no trailing
            // digits, or with trailing spaces, is trimmed and gets "~" added.
            string chiffres = string.Concat(version.ToArray().Reverse().TakeWhile(char.IsNumber).Reverse());
            if (int.TryParse(chiffres, out int derniereVersion))
            {
                temp = version.Substring(0, version.Length - chiffres.Length) +
                       (++derniereVersion).ToString().PadLeft(chiffres.Length, '0');
            }
            else
            {
                temp = version.TrimEnd() + "~";
            }
        }

        // With "v1" and the list {"v2", "v3"}, the recursion returns "v4".
        if (versions.Contains(temp))
            temp = IncrementerVersion(versions, temp);
        return temp;
    }
}
