using MyKernel.BI.BI.Classe;

namespace MyKernel.RUI.VueModele;

/// <summary>
/// The drive accounts of a project that a drive choice offers.
/// </summary>
internal static class ProjetDrivesExtension
{
    internal static IEnumerable<Drive> GetCompteDrives(this Projet projet) => projet.Drives;
}
