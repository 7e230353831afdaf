using System;
using MyKernel.BI.Moteur.MyEnum;

/// <summary>
/// Arguments d'évènement d'une diffusion.
/// </summary>
internal sealed class DiffusionEventArgs : EventArgs
{
    /// <summary>
    /// Libellé.
    /// </summary>
    private readonly string _libelle;

    /// <summary>
    /// Etat de progression.
    /// </summary>
    private readonly EnumEtatProgression _etat;

    /// <summary>
    /// Description.
    /// </summary>
    private readonly string _description;

    /// <summary>
    /// Progression.
    /// </summary>
    private readonly int _progression;

    /// <summary>
    /// Construit les arguments.
    /// </summary>
    /// <param name="libelle">Libellé.</param>
    /// <param name="description">Description.</param>
    /// <param name="etat">Etat de progression.</param>
    /// <param name="progression">Progression.</param>
    internal DiffusionEventArgs(string libelle, string description, EnumEtatProgression etat, int progression)
    {
        // Immutable event data. Each progress notification carries a label, a description, a state
        // and a percentage.
        _libelle = libelle;
        _description = description;
        _etat = etat;
        _progression = progression;
    }

    internal string Libelle => _libelle;

    internal string Description => _description;

    internal EnumEtatProgression Etat => _etat;

    internal int Progression => _progression;
}
