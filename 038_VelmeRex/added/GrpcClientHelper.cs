namespace VelmeRex.RPC.Client
{
    /// <summary>
    /// La base des clients gRPC de persistance du Center (écrite d'après DashboardPersistanceService, qui n'en appelle
    /// aucun membre) : elle n'apporte rien de plus à ce client.
    /// </summary>
    public abstract class GrpcClientHelper
    {
    }
}
