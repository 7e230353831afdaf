namespace MyKernel.BI.Helpers;

/// <summary>
/// Le client gRPC de la persistance MySystem (065, ServicePersistanceMySystemGRPC.AlertesEtHistorique.cs) l'importe par « using static » ;
/// il n'en appelle aucun membre, aucun n'est donc écrit ici.
/// </summary>
public static class ServicePersistanceMySystemHelper
{
}
