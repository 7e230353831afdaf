namespace MyBuilder.RUI.ServiceFreemium
{
    /// <summary>
    /// Hands out the client of the freemium profile service: the tracking of the Builder's use and the
    /// registration window's mail, code and distributor checks all go through ProfilPortTypeClient.
    /// </summary>
    internal static class ServiceProxyFactory
    {
        internal static ProfilPortTypeClient GetService() => new ProfilPortTypeClient();

        internal static ProfilPortTypeClient CbxSpecifiqueBuilder() => new ProfilPortTypeClient();
    }
}
