using MyIdentity.Server.Helper;
using MyIdentityProvider.Abstraction.Classe;
using Xunit;

namespace MyIdentity.Server.Tests;

public class IdentityProviderEFHelperTests
{
	[Fact]
	public void UneConfigurationEntraDevientSesParametresSansLesValeursVides()
	{
		var parametres = new ConfigurationAzureActiveDirectory("contoso", "t-1", "c-1", " ").GetParametreEF()
			.Select(p => (p.Key, p.Value)).ToList();

		Assert.Equal([("TenantName", "contoso"), ("TenantId", "t-1"), ("ClientId", "c-1")], parametres);
	}

	[Fact]
	public void UnAnnuaireLimiteAuPremierNiveauLeNoteParUneCleDePlus()
	{
		var parametres = new ConfigurationIdPActiveDirectory("corp.local", "admin", "secret", IsOnlyFirstLevel: true).GetParametreEF()
			.Select(p => (p.Key, p.Value)).ToList();

		Assert.Equal([("ClientId", "corp.local"), ("TenantId", "admin"), ("ClientSecret", "secret"), ("TenantName", "False")], parametres);
	}
}
