/*
 * Error-level rule that asks the client expedition service how many charts in one workbook file
 * cannot be diffused. Files not in the Classeur format pass at once. For a workbook, the count is
 * requested with the diffusion's unique folder name, the file source, the language id, an empty
 * binary group and no token. A failed call fails the rule with the service's message, and a
 * positive count fails it with the chart-type message.
 */
using MyKernel.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Service;
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.MyEnum;

using TradMyMessenger = MyTranslation.FW.Traduction;

namespace MyMessenger.RUI.VueModele.Regles;

public sealed class RegleFichierContientTypeGrapheIndiffusable : RegleBase
{
    private readonly DiffusionLocal _diffusionLocal;
    private readonly FichierDiffused _fichierDiffused;
    private readonly ServiceExpeditionClient _serviceExpeditionClient;

    internal RegleFichierContientTypeGrapheIndiffusable(DiffusionLocal diffusionLocal, FichierDiffused fichierDiffused, ServiceExpeditionClient serviceExpeditionClient)
    {
        RegleIcone = EnumRegleIcone.Error;
        _diffusionLocal = diffusionLocal;
        _fichierDiffused = fichierDiffused;
        _serviceExpeditionClient = serviceExpeditionClient;
    }

    protected override void InternalVerifier()
    {
        if (_fichierDiffused.Format != EnumFormat.Classeur)
        {
            // The description is not touched on this path.
            IsRespected = true;
            return;
        }
        
        // With no service, the state and description from the previous verification are left
        // unchanged.
        if (_serviceExpeditionClient != null)
        {
            var ret = _serviceExpeditionClient.CompterNombreGrapheAvecProblemeDiffusion(_diffusionLocal.GetNomDossierDiffusionUnique(), _fichierDiffused.Source, _diffusionLocal.IdentifiantLangue,GroupePersistantBinaire.Empty, (Jeton)null);
            if (!ret.IsOperationReussie)
            {
                IsRespected = false;
                // When the message is the generic incident text and a non-blank detail exists, the
                // detail is shown instead. Otherwise the message itself is used.
                Description = ret.MessageErreur == TradMyMessenger.rs_IncidentSurvenu && !string.IsNullOrWhiteSpace(ret.DetailErreur) ? ret.DetailErreur : ret.MessageErreur;
                return;
            }

            if (ret.Retour > 0)
            {
                IsRespected = false;
                Description = TradMyMessenger.rs_DiffusionContientTypeGraphePbDiffusion;
            }
            else
            {
                // The description is not reset on success, so text from an earlier failure
                // remains.
                IsRespected = true;
            }
        }
    }
}
