/*
 * Wraps a read-only drive helper that the factory builds for one drive type. Sign-in, sign-out,
 * folder scan and root-path calls are forwarded to that helper, and authentication also receives
 * the stored server configuration.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.RUI.Helper;

public sealed class DriveRUIHelper
{
	private readonly ConfigurationServeur configuration;

	private readonly IDriveReadOnlyHelper driveHelper;

	private readonly EnumTypeDrive typeDrive;

	public EnumTypeDrive TypeDeDrive => typeDrive;

	public DriveRUIHelper(EnumTypeDrive type, ConfigurationServeur configuration)
	{
		this.configuration = configuration;
		typeDrive = type;
		// The drive type chosen here fixes which helper every later call goes to for the life of
		// the object.
		driveHelper = FabriqueDriveHelper.FabriquerReadOnly(type);
	}

	/// <summary>
	/// A Google admin token forces the Google Drive type whatever typeDrive says; a null token or
	/// any other token keeps typeDrive.
	/// </summary>
	public static DriveRUIHelper Creer(EnumTypeDrive typeDrive, EnumTypeToken? typeToken, ConfigurationServeur configuration)
	{
		if (typeToken.HasValue && typeToken == EnumTypeToken.GoogleAdminDrive)
		{
			return new DriveRUIHelper(EnumTypeDrive.GoogleDrive, configuration);
		}
		return new DriveRUIHelper(typeDrive, configuration);
	}

	/// <summary>
	/// Internal sign-in passes isAuthImplicite false; the public Authentifier passes true.
	/// </summary>
	internal async Task<RetourAvecErreur<TokenBase>> AuthentifierInterneAsync(TokenBase token, Drive drive, bool isAccesCompte)
	{
		return await driveHelper.AuthentifierAsync(token, isAuthImplicite: false, drive, isAccesCompte, configuration);
	}

	public async Task<RetourAvecErreur<TokenBase>> Authentifier(TokenBase token, Drive drive, bool isAccesCompte)
	{
		return await driveHelper.AuthentifierAsync(token, isAuthImplicite: true, drive, isAccesCompte, configuration);
	}

	public async void DeconnecterAsync()
	{
		await driveHelper.DeconnecterAsync();
	}

	/// <summary>
	/// On failure the result is rebuilt from its error information as a new result, so callers must
	/// test IsOperationReussie before reading the files; a success is returned as is.
	/// </summary>
	internal async Task<RetourAvecErreur<IEnumerable<FichierExplorateur>>> ScannerDossierAsync(MyPath path, CancellationToken cancellationToken)
	{
		RetourAvecErreur<IEnumerable<FichierExplorateur>> retour = await driveHelper.ScannerAsync(path, cancellationToken);
		if (!retour.IsOperationReussie)
		{
			return new RetourAvecErreur<IEnumerable<FichierExplorateur>>((IRetourAvecErreur)retour);
		}
		return retour;
	}

	internal string GetRootPath()
	{
		return driveHelper.GetPathRoot();
	}
}
