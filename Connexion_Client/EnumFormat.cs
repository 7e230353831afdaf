namespace Connexion_Client.CS_SERVICE_COM;

/// <summary>
/// The formats of the connection service's documents that the diffusions check.
/// </summary>
public enum EnumFormat
{
    myChart
}
