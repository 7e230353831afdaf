namespace MyIdentity.Server
{
	/// <summary>
	/// Address of the server that the dedicated identity server's provider clients call, as
	/// ApplicationServeurDedieCenter gives it for the center server: the default server and port,
	/// the shadow port in shadow mode.
	/// </summary>
	public static class ApplicationServeurDedieIdentity
	{
		public static MyKernel.BI.BI.Classe.ConfigurationServeur GetConfiguration()
		{
			MyKernel.BI.BI.Classe.ConfigurationServeur retour = new();
			if (GalroVik.FW.Helper.TelbeZaShadowGlobalHelper.IsModeShadow)
			{
				retour.Port = GalroVik.FW.Helper.TelbeZaShadowGlobalHelper.PortShadow;
			}

			return retour;
		}
	}
}
