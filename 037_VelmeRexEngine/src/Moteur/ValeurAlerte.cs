/*
 * Immutable struct that pairs a display value with a background and a foreground color. The
 * constructor takes the background before the foreground. A default instance holds a null value
 * and empty colors.
 */
using System.Diagnostics;
using System.Drawing;

namespace VelmeRex.Engine.Moteur;
[DebuggerDisplay("ValeurAlerte : Valeur, Foreground = {Foreground.Name}, Background = {Background.Name}")]
public readonly struct ValeurAlerte
{
    readonly object _valeur;
    readonly Color _foreground;
    readonly Color _background;

    public ValeurAlerte(object valeur, Color background, Color foreground)
    {
        _valeur = valeur;
        _background = background;
        _foreground = foreground;
    }

    public object Valeur => _valeur;
    public Color Foreground => _foreground;
    public Color Background => _background;
}
