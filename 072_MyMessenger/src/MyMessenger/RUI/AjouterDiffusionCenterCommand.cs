/*
 * Command-line verb addcenterdistribution, with no options beyond those inherited from
 * CommandeGenerique.
 */
using CommandLine;
using GalroVik.FW.Helper;

namespace MyMessenger.RUI
{
    [Verb("addcenterdistribution")]
    internal sealed class AjouterDiffusionCenterCommand : CommandeGenerique
    {
        public AjouterDiffusionCenterCommand()
        {
        }
    }
}
