using System;
using ServerCenter.Helper.Properties;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;

using Microsoft.Win32;

namespace ServerCenter.Helper
{
	/// <summary>
	/// Tells whether the server was installed by setup by looking for its keys under HKLM.
	/// </summary>
	public static class RegistryHelper
	{
		/// <summary>
		/// Permet de savoir si l'application est installé via Setup
		/// </summary>
		public static bool IsInstalledBySetup()
		{
			// Linux has no registry, so the answer is always false there.
			if (SystemeExploitationHelper.SystemeExploitation == EnumSystemeExploitation.Linux)
			{
				return false;
			}

			// The 64-bit view is tried first and only on a 64-bit OS; otherwise, or if the key is
			// not found there, the 32-bit view decides.
			if (Environment.Is64BitOperatingSystem && VerifierInstallationViaSetup(RegistryView.Registry64))
			{
				return true;
			}

			// Reached on 32-bit systems and whenever the 64-bit view gave no match.
			return VerifierInstallationViaSetup(RegistryView.Registry32);
		}

		/// <summary>
		/// Permet savoir si l'application est installé via Setup
		/// </summary>
		/// <param name="registryView">Registre dans lequel il faut vérifier si l'application est installée via Setup</param>
		private static bool VerifierInstallationViaSetup(RegistryView registryView)
		{
			// Both paths are under Wow6432Node. Either the server install key or the admin install
			// key counts as installed by setup.
			const string REGISTRE_CENTER_FO = @"SOFTWARE\Wow6432Node\" + Constantes.NAME_COMPANY + @"\" + Constantes.NAME_SERVEUR_CENTER_INSTALL;
			const string REGISTRE_CENTER_FO_MMC = @"SOFTWARE\Wow6432Node\" + Constantes.NAME_COMPANY + @"\" + Constantes.NAME_SERVEUR_CENTER_ADM_INSTALL;

			using RegistryKey localMachineRegistry = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView);

			// The || stops early, so the second key is only opened when the first is absent.
			return ExisteSousCle(localMachineRegistry, REGISTRE_CENTER_FO) || ExisteSousCle(localMachineRegistry, REGISTRE_CENTER_FO_MMC);
		}

		/// <summary>
		/// Permet de vérifier si un chemin d'accès donné contient un sous-clé ou non
		/// </summary>
		/// <param name="registryKey">Clé de registre</param>
		/// <param name="subKeyPath">Chemin d'accès pour le sous-clé</param>
		private static bool ExisteSousCle(RegistryKey registryKey, string subKeyPath)
		{
			//Si le sous-clé fournie n'est pas null, on retourne true dans le cas inverse ça revient à retourner false
			using RegistryKey subKey = registryKey.OpenSubKey(subKeyPath);
			// OpenSubKey gives null for a missing key, so only an existing key counts. Disposing a
			// null key through using is allowed.
			return subKey != null;
		}
	}
}
