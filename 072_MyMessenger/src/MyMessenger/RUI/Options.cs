/*
 * Holds command-line parsing results: one flag for each diffusion-center verb and the arguments
 * left over.
 */
using System.Collections.Generic;

namespace MyMessenger.RUI;

/// <summary>
/// Description de Options.
/// </summary>
public sealed class Options
{
    private bool _isParsedCreerDiffusionCenter;
    private bool _isParsedModifierDiffusionCenter;
    private IList<string> _autresArguments;

    /// <summary>
    /// Initializes a new instance of the <see cref="Options" /> class.
    /// </summary>
    public Options()
    {
    }

    /// <summary>
    /// This property reads and writes the field named with Creer, so both names refer to one flag.
    /// </summary>
    public bool IsParsedAjouterDiffusionCenter
    {
        get => _isParsedCreerDiffusionCenter;
        set => _isParsedCreerDiffusionCenter = value;
    }

    public bool IsParsedModifierDiffusionCenter
    {
        get => _isParsedModifierDiffusionCenter;
        set => _isParsedModifierDiffusionCenter = value;
    }

    /// <summary>
    /// This stays null until something assigns it.
    /// </summary>
    public IList<string> AutresArguments
    {
        get => _autresArguments;
        set => _autresArguments = value;
    }
}
