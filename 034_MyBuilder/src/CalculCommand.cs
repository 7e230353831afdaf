/*
 * Builds a command on CommandBase from a translated resource, adds the alias "-mbllv" to its
 * command object and stores the supplied event handler.
 */
using System;
using System.CommandLine;
using MyTranslation.FW;

internal sealed class CalculCommand : CommandBase
{
    private readonly EventHandler _LicenceSuccessEvenement;

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="licenceSuccessEvenement"></param>
    internal CalculCommand(EventHandler licenceSuccessEvenement)
        : base(Traduction.rs_VerifierLicence)
    {
        MyCommande.AddAlias("-mbllv");
        _LicenceSuccessEvenement = licenceSuccessEvenement;
    }
}
