/*
 * Turns project lists into shadow-project lists. For each project, a shadow path is derived from
 * its name, and a new DTO built from the project and that path is kept only if IsProjetShadow
 * accepts the path. Projects without a shadow are dropped, so the result may be shorter than the
 * input or empty, while order is preserved.
 */
using GalroVik.FW.Helper;

using MyIdentity.BI.DTO;

namespace MyKernel.BI.Helper;

public static class TelbeZaShadowHelper
{
    /// <summary>
    /// Returns false with a default output when the derived path is not a shadow project, which
    /// lets the list overloads skip that project.
    /// </summary>
    private static bool ToShadow(this ProjectDTO projet, out ProjectDTO projetShadow)
    {
        string cheminProjetReportShadow = TelbeZaShadowGlobalHelper.GetCheminProjetProjetShadow(projet.Nom);
        if (!TelbeZaShadowGlobalHelper.IsProjetShadow(cheminProjetReportShadow))
        {
            projetShadow = default;
            return false;
        }
        projetShadow = new ProjectDTO(projet, cheminProjetReportShadow);
        return true;
    }

    private static bool ToShadow(this ProjetDTO projet, out ProjetDTO projetShadow)
    {
        string cheminProjetReportShadow = TelbeZaShadowGlobalHelper.GetCheminProjetProjetShadow(projet.Nom);
        if (!TelbeZaShadowGlobalHelper.IsProjetShadow(cheminProjetReportShadow))
        {
            projetShadow = default;
            return false;
        }
        projetShadow = new ProjetDTO(projet, cheminProjetReportShadow);
        return true;
    }

    /// <summary>
    /// Builds a new list and leaves the input list unchanged.
    /// </summary>
    public static List<ProjectDTO> ToShadow(this List<ProjectDTO> listeProjetSerial)
    {
        List<ProjectDTO> result = new();

        foreach (var projet in listeProjetSerial)
        {
            if (projet.ToShadow(out var projetShadow))
            {
                result.Add(projetShadow);
            }
        }
        return result;
    }

    public static List<ProjetDTO> ToShadow(this List<ProjetDTO> listeProjetSerial)
    {
        List<ProjetDTO> result = new();

        foreach (var projet in listeProjetSerial)
        {
            if (projet.ToShadow(out var projetShadow))
            {
                result.Add(projetShadow);
            }
        }
        return result;
    }
}
