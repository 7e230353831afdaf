using MyIdentity.Server.EntityFramework;
using MyIdentity.BI.MyEnum;
using Xunit;

namespace MyIdentity.Server.Tests;

public class EntitesLicenceTests
{
    [Fact]
    public void UneLicenceDevientUnDTOAvecLeTypeEtLeNiveauInsideDeSaCategorie()
    {
        var licence = new LicenceEF
        {
            Id = 7,
            IdLicence = "L-7",
            DateActivation = new DateTime(2026, 1, 1),
            Category = new CategoryEF { IsRent = true, TypeLicence = EnumLicence.Center, Inside = EnumInside.InsidePlus, CleEditeurInside = "cle", NomEditeurInside = "nom" }
        };

        var dto = LicenceHelper.ConvertToNewDTO(licence);

        Assert.Equal(MyIdentity.BI.MyEnum.EnumLicence.Center, dto.Type);
        Assert.Equal(MyIdentity.BI.MyEnum.EnumInside.InsidePlus, dto.Inside);
        Assert.True(dto.IsLocatif);
        Assert.Equal("nom", dto.NomEditeurInside);
    }

    [Fact]
    public void UneLicenceLoueeDontLaFinEstPasseeNEstPlusActive()
    {
        var licence = new LicenceEF
        {
            DateActivation = DateTime.Today.AddYears(-1),
            DateFinLocation = DateTime.Today.AddDays(-1),
            Category = new CategoryEF { IsRent = true }
        };

        Assert.False(licence.IsActive());
        licence.DateFinLocation = DateTime.Today;
        Assert.True(licence.IsActive());
    }

    [Fact]
    public void UneLicenceJamaisActiveeNEstPasActive()
    {
        Assert.False(new LicenceEF { Category = new CategoryEF() }.IsActive());
    }

    [Fact]
    public void UneCategorieAjouteeAUnGroupePasseParUneLigneDeLien()
    {
        var groupe = new GroupEF();
        var categorie = new CategoryEF();

        groupe.Categories.Add(categorie);

        var lien = Assert.Single(groupe.GroupCategories);
        Assert.Same(categorie, lien.Category);
        Assert.Same(groupe, lien.Group);
        Assert.Contains(categorie, groupe.Categories);
    }
}
