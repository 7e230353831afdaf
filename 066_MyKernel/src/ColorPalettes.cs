/*
 * Supplies two fixed palettes of opaque colors as lazily built sequences of WPF Color values.
 * GetStandardColors yields sixty colors and GetStandard yields ten. Neither method reads or keeps
 * any state, so every enumeration starts a new iterator and builds new Color values in the same
 * order. Because the results are produced by position, the order of the yield statements is the
 * palette's layout, and moving or inserting an entry shifts the index of everything after it.
 */
#region

using System.Windows.Media;

#endregion

/// <summary>
/// Holds no fields; both members are pure iterators, so concurrent or repeated enumeration returns
/// identical sequences.
/// </summary>
internal static class ColorPalettes {
    #region IEnumerable

    #region 方法

    /// <summary>
    /// Yields sixty colors: White, Black and then fifty-eight literal Color values, each with alpha
    /// 255, so every entry is fully opaque. Read as six runs of ten, index = run × 10 + position,
    /// so index 23 is run 2, position 3, which gives (141,180,226). The runs begin with White and
    /// then the grays 242, 217, 191, 166 and 128 on all three channels.
    /// </summary>
    public static IEnumerable<Color> GetStandardColors() {
        // Index 0 and index 1 come from the framework's named colors rather than literals; both
        // are opaque, like the entries that follow.
        yield return Colors.White;
        yield return Colors.Black;
        // Index 2 and onward are written as object initializers, so a channel that is left out
        // would default to zero; each entry sets A explicitly to keep it opaque.
        yield return new Color {
            A = 255,
            R = 238,
            G = 236,
            B = 225,
        };

        yield return new Color {
            A = 255,
            R = 31,
            G = 73,
            B = 125,
        };

        yield return new Color {
            A = 255,
            R = 79,
            G = 129,
            B = 189,
        };

        yield return new Color {
            A = 255,
            R = 192,
            G = 80,
            B = 77,
        };

        yield return new Color {
            A = 255,
            R = 155,
            G = 187,
            B = 89,
        };

        yield return new Color {
            A = 255,
            R = 128,
            G = 100,
            B = 162,
        };

        yield return new Color {
            A = 255,
            R = 75,
            G = 172,
            B = 198,
        };

        yield return new Color {
            A = 255,
            R = 247,
            G = 150,
            B = 70,
        };

        // Index 10 starts the second run of ten; its second entry (128,128,128) at index 11 is
        // repeated later at index 50.
        yield return new Color {
            A = 255,
            R = 242,
            G = 242,
            B = 242,
        };

        // Same value as index 50, so the sequence does not hold sixty distinct colors; code that
        // deduplicates by value or looks up an index by color would collapse or confuse these two
        // positions.
        yield return new Color {
            A = 255,
            R = 128,
            G = 128,
            B = 128,
        };

        yield return new Color {
            A = 255,
            R = 221,
            G = 217,
            B = 196,
        };

        yield return new Color {
            A = 255,
            R = 197,
            G = 217,
            B = 241,
        };

        yield return new Color {
            A = 255,
            R = 220,
            G = 230,
            B = 241,
        };

        yield return new Color {
            A = 255,
            R = 242,
            G = 220,
            B = 219,
        };

        yield return new Color {
            A = 255,
            R = 235,
            G = 241,
            B = 222,
        };

        yield return new Color {
            A = 255,
            R = 228,
            G = 223,
            B = 236,
        };

        yield return new Color {
            A = 255,
            R = 218,
            G = 238,
            B = 243,
        };

        yield return new Color {
            A = 255,
            R = 253,
            G = 233,
            B = 217,
        };

        yield return new Color {
            A = 255,
            R = 217,
            G = 217,
            B = 217,
        };

        yield return new Color {
            A = 255,
            R = 89,
            G = 89,
            B = 89,
        };

        yield return new Color {
            A = 255,
            R = 196,
            G = 189,
            B = 151,
        };

        yield return new Color {
            A = 255,
            R = 141,
            G = 180,
            B = 226,
        };

        yield return new Color {
            A = 255,
            R = 184,
            G = 204,
            B = 228,
        };

        yield return new Color {
            A = 255,
            R = 230,
            G = 184,
            B = 183,
        };

        yield return new Color {
            A = 255,
            R = 216,
            G = 228,
            B = 188,
        };

        yield return new Color {
            A = 255,
            R = 204,
            G = 192,
            B = 218,
        };

        yield return new Color {
            A = 255,
            R = 183,
            G = 222,
            B = 232,
        };

        yield return new Color {
            A = 255,
            R = 252,
            G = 213,
            B = 180,
        };

        yield return new Color {
            A = 255,
            R = 191,
            G = 191,
            B = 191,
        };

        yield return new Color {
            A = 255,
            R = 64,
            G = 64,
            B = 64,
        };

        yield return new Color {
            A = 255,
            R = 148,
            G = 138,
            B = 84,
        };

        yield return new Color {
            A = 255,
            R = 83,
            G = 141,
            B = 213,
        };

        yield return new Color {
            A = 255,
            R = 149,
            G = 179,
            B = 215,
        };

        yield return new Color {
            A = 255,
            R = 218,
            G = 150,
            B = 148,
        };

        yield return new Color {
            A = 255,
            R = 196,
            G = 215,
            B = 155,
        };

        yield return new Color {
            A = 255,
            R = 177,
            G = 160,
            B = 199,
        };

        yield return new Color {
            A = 255,
            R = 146,
            G = 205,
            B = 220,
        };

        yield return new Color {
            A = 255,
            R = 250,
            G = 191,
            B = 143,
        };

        yield return new Color {
            A = 255,
            R = 166,
            G = 166,
            B = 166,
        };

        yield return new Color {
            A = 255,
            R = 38,
            G = 38,
            B = 38,
        };

        yield return new Color {
            A = 255,
            R = 73,
            G = 69,
            B = 41,
        };

        yield return new Color {
            A = 255,
            R = 22,
            G = 54,
            B = 92,
        };

        yield return new Color {
            A = 255,
            R = 54,
            G = 96,
            B = 146,
        };

        yield return new Color {
            A = 255,
            R = 150,
            G = 54,
            B = 52,
        };

        yield return new Color {
            A = 255,
            R = 118,
            G = 147,
            B = 60,
        };

        yield return new Color {
            A = 255,
            R = 96,
            G = 73,
            B = 122,
        };

        yield return new Color {
            A = 255,
            R = 49,
            G = 134,
            B = 155,
        };

        yield return new Color {
            A = 255,
            R = 226,
            G = 107,
            B = 10,
        };

        // Index 50 opens the last run of ten; its entries are mostly the darkest variants, such as
        // (13,13,13) at index 51.
        yield return new Color {
            A = 255,
            R = 128,
            G = 128,
            B = 128,
        };

        yield return new Color {
            A = 255,
            R = 13,
            G = 13,
            B = 13,
        };

        yield return new Color {
            A = 255,
            R = 29,
            G = 27,
            B = 16,
        };

        yield return new Color {
            A = 255,
            R = 15,
            G = 36,
            B = 62,
        };

        yield return new Color {
            A = 255,
            R = 36,
            G = 64,
            B = 98,
        };

        yield return new Color {
            A = 255,
            R = 99,
            G = 37,
            B = 35,
        };

        yield return new Color {
            A = 255,
            R = 79,
            G = 98,
            B = 40,
        };

        yield return new Color {
            A = 255,
            R = 64,
            G = 49,
            B = 81,
        };

        yield return new Color {
            A = 255,
            R = 33,
            G = 89,
            B = 103,
        };

        // Index 59, the final entry; the iterator ends here with no further yields.
        yield return new Color {
            A = 255,
            R = 151,
            G = 71,
            B = 6,
        };
    }

    /// <summary>
    /// Yields ten opaque colors in fixed order, from (184,33,17) through (112,48,160). The return
    /// type allows null, but an iterator method always hands back a non-null enumerable, so callers
    /// always get these ten values and never a null reference.
    /// </summary>
    public static IEnumerable<Color>? GetStandard() {
        // Index 0 of this shorter palette; its channels are separate from those of the sixty-entry
        // list, and none of its values are shared with GetStandardColors.
        yield return new Color {
            A = 255,
            R = 184,
            G = 33,
            B = 17
        };

        yield return new Color {
            A = 255,
            R = 255,
            G = 0,
            B = 0
        };

        yield return new Color {
            A = 255,
            R = 255,
            G = 192,
            B = 0
        };

        yield return new Color {
            A = 255,
            R = 255,
            G = 255,
            B = 0
        };

        yield return new Color {
            A = 255,
            R = 146,
            G = 208,
            B = 80
        };

        yield return new Color {
            A = 255,
            R = 0,
            G = 176,
            B = 80
        };

        yield return new Color {
            A = 255,
            R = 0,
            G = 176,
            B = 240
        };

        yield return new Color {
            A = 255,
            R = 0,
            G = 112,
            B = 192
        };

        yield return new Color {
            A = 255,
            R = 0,
            G = 32,
            B = 96
        };

        yield return new Color {
            A = 255,
            R = 112,
            G = 48,
            B = 160
        };
    }

    #endregion

    #endregion
}
