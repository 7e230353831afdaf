/*
 * Converts colors between WPF and System.Drawing and classifies colors as dark or white. The
 * darkness test weights each channel by perceived brightness. GetCouleurSelonFond uses that test
 * to adjust a text color so it stays readable on its background.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using GalroVik.FW.Helper;
using Color = System.Drawing.Color;

namespace GalroVik.RUI.Helper;

public static class CouleursHelper
{
    private static float MinRGB(float[] floats) => ((IEnumerable<float>) floats).Min();

    private static float MaxRGB(float[] floats) => ((IEnumerable<float>) floats).Max();

    /// <summary>
    /// Returns HSL lightness, which is the mean of the smallest and largest channel scaled to 0..1;
    /// alpha is ignored. For example, pure red (255,0,0) gives (0 + 1) / 2 = 0.5.
    /// </summary>
    public static float GetBrightness(System.Windows.Media.Color color)
    {
        float rouge = (float) color.R / (float) byte.MaxValue;
        float vert = (float) color.G / (float) byte.MaxValue;
        float bleu = (float) color.B / (float) byte.MaxValue;
        return (CouleursHelper.MinRGB(new float[3]
        {
                rouge,
                vert,
                bleu
        }) + CouleursHelper.MaxRGB(new float[3]
        {
                rouge,
                vert,
                bleu
        })) / 2f;
    }

    public static Color ToDrawingColorSansAlpha(this System.Windows.Media.Color color)
    {
        return Color.FromArgb(byte.MaxValue, (int) color.R, (int) color.G, (int) color.B);
    }

    public static Color ToDrawingColor(this System.Windows.Media.Color color)
    {
        return Color.FromArgb((int) color.A, (int) color.R, (int) color.G, (int) color.B);
    }

    public static SolidColorBrush ToSolidColorBrush(this System.Windows.Media.Color mediaColor)
    {
        return new SolidColorBrush(mediaColor);
    }

    public static string ToHexaString(this System.Windows.Media.Color mediaColor)
    {
        return
          TraitementCouleursHelper.ToHexaString(
            mediaColor
              .ToDrawingColor());
    }

    /// <summary>
    /// Two nulls compare equal, because each lifted comparison of null with null is true. A null
    /// compared with a value gives false.
    /// </summary>
    public static bool EqualsColors(System.Windows.Media.Color? color, System.Windows.Media.Color? color2)
    {
        return color2?.A == color?.A
            && color2?.R == color?.R
            && color2?.G == color?.G
            && color2?.B == color?.B;
    }

    public static System.Windows.Media.Color ToMediaColorSansAlpha(this Color color)
    {
        return System.Windows.Media.Color.FromArgb(byte.MaxValue, color.R, color.G, color.B);
    }

    public static System.Windows.Media.Color ToMediaColor(this Color color)
    {
        return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    public static SolidColorBrush ToSolidColorBrush(this Color drawingColor)
    {
        return new SolidColorBrush(drawingColor.ToMediaColor());
    }

    /// <summary>
    /// A color counts as dark when sqrt(0.299 r² + 0.587 g² + 0.114 b²), a perceived brightness
    /// from 0 to 255, is at or below the threshold. Pure blue gives about 86.1, so it is dark under
    /// the default of 127.5.
    /// </summary>
    public static bool IsCouleurSombre(this Color couleur, double toleranceHsp = 127.5)
    {
        byte r = couleur.R;
        byte g = couleur.G;
        byte b = couleur.B;
        return Math.Sqrt((double) (r * (int) r) * 0.299 + (double) (g * (int) g) * 0.587 + (double) (b * (int) b) * 0.114) <= toleranceHsp;
    }

    /// <summary>
    /// Picks a text color that stays readable on the background. A null text color is treated as
    /// opaque black.
    /// </summary>
    public static Color GetCouleurSelonFond(this Color? couleurTexte, Color couleurFond)
    {
        if (!couleurTexte.HasValue)
            couleurTexte = new Color?(Color.FromArgb(byte.MaxValue, 0, 0, 0));
        // The thresholds differ: the background counts as dark up to 150 and the text up to 220,
        // so more text colors count as dark than background colors.
        bool isFondSombre = couleurFond.IsCouleurSombre(150.0);
        bool isTexteSombre = couleurTexte.Value.IsCouleurSombre(220.0);
        bool isMemeCouleur = couleurTexte.GetValueOrDefault() == couleurFond;
        // The result is white when the background is dark and the text is either dark or the same
        // color. For example, default black text on navy (0,0,128), whose brightness is about
        // 43.2, becomes white.
        bool isBlanc = isFondSombre & isTexteSombre || isFondSombre & isMemeCouleur;
        bool isNoir = !isFondSombre && !isTexteSombre;
        // On a light background, text identical to the background is replaced with opaque
        // black.
        if (!isFondSombre & isMemeCouleur)
            isNoir = true;
        // White takes precedence over black. Otherwise the text color is kept, as for light text
        // on a dark background or dark text on a light one.
        return isBlanc ? Color.FromArgb(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue) : (isNoir ? Color.FromArgb(byte.MaxValue, 0, 0, 0) : couleurTexte.Value);
    }

    /// <summary>
    /// Alpha is ignored: any color with all three channels at 255 counts as white.
    /// </summary>
    public static bool IsCouleurBlanche(this System.Windows.Media.Color couleur)
    {
        return (int) couleur.R == (int) byte.MaxValue && (int) couleur.G == (int) byte.MaxValue && (int) couleur.B == (int) byte.MaxValue;
    }
}
