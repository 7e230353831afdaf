/*
 * Holds the host, port and SSL settings read from configuration and turns them into the server
 * configuration that Startup hands to the gRPC clients; Initialiser must run first, otherwise
 * GetConfiguration returns the defaults localhost:9089 without SSL.
 */
using Microsoft.Extensions.Configuration;

namespace ServerCenter.Helper
{
	public static class ApplicationServeurDedieCenter
	{
        private static bool _isSSL = false;
		private static string _host = "localhost";
		private static int _port = 9089;

		public static void Initialiser(IConfiguration configuration)
		{
			_host = configuration.GetValue("UrlCenterApiGrpc", "localhost");
            _port = configuration.GetValue("PortCenterApiGrpc", 9089);
            _isSSL = configuration.GetValue("IsSSLServeurCenterApiGrpc", false);

			if (GalroVik.FW.Helper.TelbeZaShadowGlobalHelper.IsModeShadow)
			{
				_port = GalroVik.FW.Helper.TelbeZaShadowGlobalHelper.PortShadow;
			}
        }

		public static MyKernel.BI.BI.Classe.ConfigurationServeur GetConfiguration()
		{
			// In shadow mode the shadow port wins, even if the mode changed after Initialiser ran.
			MyKernel.BI.BI.Classe.ConfigurationServeur retour = new(_host)
			{
				Port = GalroVik.FW.Helper.TelbeZaShadowGlobalHelper.IsModeShadow ? GalroVik.FW.Helper.TelbeZaShadowGlobalHelper.PortShadow : _port,
                IsSSL = _isSSL
			};

			return retour;
		}
	}
}
