/*
 * Declares the non-default editcenterdistribution verb, adding nothing to its base command.
 */
using GalroVik.FW.Helper;
using CommandLine;

namespace MyMessenger.RUI;

[Verb("editcenterdistribution", false)]
internal sealed class ModifierDiffusionCenterCommand : CommandeGenerique
{
}
