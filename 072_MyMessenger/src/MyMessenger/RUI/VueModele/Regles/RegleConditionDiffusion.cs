/*
 * Rule checking that a messenger condition which names a workbook refers to a file in the
 * diffusion being built. When a workbook is named, it first loads the project's connection
 * identifier into the persistence. It then compares file names without their path, ignoring case.
 * A condition with no workbook always passes.
 */
using System.Linq;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;

using TradMyMessenger = MyTranslation.FW.Traduction;

namespace MyMessenger.RUI.VueModele.Regles;

public sealed class RegleConditionDiffusion : RegleBase
{
    private readonly ConstructionDiffusionVM _diffusion;
    private readonly ConditionMessengerVM _conditionMessenger;

    internal RegleConditionDiffusion(ConstructionDiffusionVM diffusion, ConditionMessengerVM conditionMessenger)
    {
        _diffusion = diffusion;
        _conditionMessenger = conditionMessenger;
    }

    protected override void InternalVerifier()
    {
        if (_conditionMessenger.Classeur != null)
        {
            MyKernel.BI.BI.Classe.PersistanceProjetClient persistanceProjetClient = _diffusion.Projet.Source.PersistanceProjet;
            // Runs only when the condition names a workbook, and always before the file lookup.
            persistanceProjetClient.GetPersistance().ChargerIdentifiantConnexion(persistanceProjetClient.Projet.IdentifiantConnexion);

            // Only the file-name part of each Source is compared, so a source ending in
            // "Report.XLSX" matches a workbook named "report.xlsx".
            var classeurCondition = _diffusion.ObjetBinded.ListeFichierDiffused.FirstOrDefault(classeur => string.Equals(System.IO.Path.GetFileName(classeur.Source), _conditionMessenger.Classeur.Nom, System.StringComparison.OrdinalIgnoreCase));
            if (classeurCondition == null)
            {
                IsRespected = false;
                Description = string.Format(TradMyMessenger.rs_ConditionIncoherente, _conditionMessenger.Nom);
                // Returning here keeps the passing state set below from overwriting the failure.
                return;
            }
        }

        IsRespected = true;
        Description = string.Empty;
    }
}
