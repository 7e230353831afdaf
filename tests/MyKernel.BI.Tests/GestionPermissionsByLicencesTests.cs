using System;
using System.Collections.Generic;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// The licence rules of a client project source: which items a user's active licences let him see.
    /// </summary>
    public sealed class GestionPermissionsByLicencesTests
    {
        private sealed class Element : IInfoExtension
        {
            public InfoExtension InfoExtension { get; } = new InfoExtension();
        }

        private static AuthLicenceDTO Licence(string id, EnumLicence type, EnumInside inside, EnumErreurLicenceLocatives etat, bool isLocatif = false)
            => new(1, id, DateTime.Today, isLocatif, null, null, null, type, inside, string.Empty, string.Empty) { EtatLicence = etat };

        private static bool IsAffiche(IInfoExtension element, params IAuthLicencePermissions[] licences)
            => new GestionPermissionsByLicences(1, 1, "sid", licences, EnumProduit.Builder, new List<ExtensionDTO>()).IsAutoriserAfficherElement(element);

        [Fact]
        public void UnElementEstAfficheAvecUneLicenceBIActive()
        {
            var element = new Element();

            Assert.True(IsAffiche(element, Licence("L1", EnumLicence.Viewer, EnumInside.Non, EnumErreurLicenceLocatives.Ok)));
            Assert.False(IsAffiche(element, Licence("L1", EnumLicence.Viewer, EnumInside.Inside, EnumErreurLicenceLocatives.Ok)));
            Assert.False(IsAffiche(element, Licence("L1", EnumLicence.SiMaker, EnumInside.Non, EnumErreurLicenceLocatives.Ok)));
            Assert.False(IsAffiche(element, Licence("L1", EnumLicence.Viewer, EnumInside.Non, EnumErreurLicenceLocatives.LocationTermined)));
            Assert.False(IsAffiche(element));
        }

        [Fact]
        public void UneLicenceLoueeResteActiveHorsLigneMoinsDeDixJours()
        {
            var element = new Element();

            Assert.True(IsAffiche(element, Licence("L1", EnumLicence.Manager, EnumInside.Non, EnumErreurLicenceLocatives.OfflineMoins10Jours, isLocatif: true)));
            Assert.False(IsAffiche(element, Licence("L1", EnumLicence.Manager, EnumInside.Non, EnumErreurLicenceLocatives.OfflineMoins10Jours)));
            Assert.False(IsAffiche(element, Licence("L1", EnumLicence.Manager, EnumInside.Non, EnumErreurLicenceLocatives.OfflinePlus10Jours, isLocatif: true)));
        }

        [Fact]
        public void UnElementInsideNEstAfficheQuAvecSaLicence()
        {
            var element = new Element();
            element.InfoExtension.SetProprietesInsideCreeParClient(new ExtensionDTO(1, "EXT", "CLE", "LIC", string.Empty, "Extension", "serveur", "projet", "L2",
                true, "EDITEUR", "Editeur", false, null, null, null, "1", new List<EnumOptionExtension>()));

            Assert.True(IsAffiche(element, Licence("L2", EnumLicence.Viewer, EnumInside.Inside, EnumErreurLicenceLocatives.Ok)));
            Assert.False(IsAffiche(element, Licence("L1", EnumLicence.Viewer, EnumInside.Non, EnumErreurLicenceLocatives.Ok)));
        }
    }
}
