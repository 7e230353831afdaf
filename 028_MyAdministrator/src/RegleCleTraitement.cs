/*
 * Validation rule that asks the serialisation service whether a processing key is valid, then
 * records the verdict and the service's message.
 */
using MyAdministrator.BI.Classe;
using MyKernel.RUI.VueModele;
using System;
using MyException.FW.Classe;




internal sealed class RegleCleTraitement : RegleBase
{
    private readonly ServiceSerialisationClient _serviceSerialisationClient;
    private readonly Func<string> _retournerCle;


    public RegleCleTraitement(ServiceSerialisationClient serviceSerialisationClient, Func<string> retournerCle)
    {
        _serviceSerialisationClient = serviceSerialisationClient;
        _retournerCle = retournerCle;
    }

    protected override void InternalVerifier()
    {
        // The key is read through the delegate at each check, so it reflects the value current at
        // verification time.
        var retour = _serviceSerialisationClient.CleTraitementValide(_retournerCle());
        // The rule holds only when the call succeeded and the returned flag is true.
        IsRespected = retour.IsOperationReussie && retour.Retour;
        Description = retour.MessageErreur + Environment.NewLine + retour.DetailErreur;
    }
}
