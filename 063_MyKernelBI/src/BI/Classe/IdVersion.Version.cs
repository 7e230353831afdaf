namespace MyKernel.BI.BI.Classe;

public sealed partial class IdVersion
{
    /// <summary>
    /// L'identifiant de version sous la forme texte que la persistance enregistre (EnregistrementHook) : c'est ce que le
    /// client gRPC de la persistance (065) envoie pour chaque dashboard dont il demande s'il a été modifié.
    /// </summary>
    public string Version => _IdVersion.ToString();
}
