/*
 * Builds the licence requests that bring an embedded licence in line with its groups. An
 * attribution entry is yielded when no rented licence is held but a rented embedded group exists,
 * and a liberation entry in the reverse case. The two conditions exclude each other, so one state
 * yields at most one entry across both properties, and none when they already agree.
 */
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using System;
using System.Collections.Generic;

namespace MyIdentity.BI.Classe
{
    public sealed partial class EmbeddedLicence
    {
        private IEnumerable<EntreeAttributionLicenceDTO> EntreeAttributionsLicencesEmbedded
        {
            get
            {
                // IsInside is fixed to false for every embedded attribution.
                Func<EnumLicence, bool, EntreeAttributionLicenceDTO> creerEntreeAttributionLicence =
                    (type, isLocatif) => new EntreeAttributionLicenceDTO { Type = type, IsLocatif = isLocatif, IsInside = false };

                if (!IsLicenceEmbeddedRent && HasGroupeEmbeddedRent)
                    yield return creerEntreeAttributionLicence(EnumLicence.Embedded, true);
            }
        }

        private IEnumerable<EntreeLiberationLicenceDTO> EntreeLiberationLicencesEmbedded
        {
            get
            {
                Func<EnumLicence, bool, string, EntreeLiberationLicenceDTO> creerEntreeLiberationLicence =
                    (type, isLocatif, cleLicence) => new EntreeLiberationLicenceDTO { IdLicence = cleLicence, Type = type, IsLocatif = isLocatif };

                // The rented licence key, licenceIdRent, identifies which licence to release.
                if (IsLicenceEmbeddedRent && !HasGroupeEmbeddedRent)
                    yield return creerEntreeLiberationLicence(EnumLicence.Embedded, true, licenceIdRent);
            }
        }
    }
}
