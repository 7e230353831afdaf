using MyKernel.BI.MyPreference;
using System;

namespace MyKernel.BI.BI.Classe;

/// <summary>
/// Fabrique de Preference.
/// </summary>
public static class FabriquePreference
{
    /// <summary>
    /// Null until Initialiser runs; CreatePreference calls it directly, so it must be set
    /// beforehand.
    /// </summary>
    private static Func<PreferenceBase> funcCreer;

    /// <summary>
    /// Initialiser.
    /// </summary>
    /// <param name="func">Call back de création de preference.</param>
    public static void Initialiser(Func<PreferenceBase> func) => funcCreer = func;

    /// <summary>
    /// Créer.
    /// </summary>
    /// <returns>Préférence.</returns>
    internal static PreferenceBase CreatePreference() => funcCreer();
}
