/*
 * Turns a client's active extensions into licence-permission entries for the partial token
 * validator. The extension repository is queried by client id. Each returned extension becomes an
 * AuthLicenceToken of the Extension licence kind, marked Inside and successful. Because the method
 * is an iterator, the repository call runs only when the caller first enumerates the result.
 */
using Duende.IdentityServer.Validation;
using ServerIdentity.CustomUsers;
using MyIdentity.BI.MyEnum;
using System.Collections.Generic;
using System.Security.Claims;
using ServerIdentity.CustomUsers.Security;
using ServerIdentity.Services;
using ServerIdentity.CustomUsers.Models;
using ServerIdentity.Repository;
using Serilog;
using Microsoft.AspNetCore.Authentication;
using MyIdentity.BI;
using IdentityModel;
using MyKernel.BI.BI.Classe;
using Microsoft.AspNetCore.Components.Forms;
using MyException.FW.Classe;
using ServerIdentity.GestionException;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;

internal sealed partial class CustomTokenValidator() : ICustomTokenRequestValidator
{
    private static IEnumerable<IAuthLicencePermissions> GetExtensionLicences(IExtensionRepository extensionRepository, string clientId)
    {
        RetourAvecErreur<List<ExtensionDTO>> extensions = extensionRepository.GetExtensionsInsideActifByClientId(clientId);
        // A failed lookup yields an empty sequence rather than throwing, so callers see the same
        // result as a client with no extensions.
        if (!extensions.IsOperationReussie)
        {
            yield break;
        }

        foreach (ExtensionDTO extension in extensions.Retour)
        {
            // The licence key is a resolved prefix followed by the extension's publisher key. The
            // publisher key is also passed on separately, along with the publisher name.
            string cle = string.Concat(StringLookup.ResolveString(722783032), extension.CleEditeurInside);
            yield return new AuthLicenceToken(
                cle,
                null,
                null,
                EnumLicence.Extension,
                EnumInside.Inside,
                extension.CleEditeurInside,
                extension.NomEditeurInside,
                EnumErreurLicenceLocatives.Reussie);
        }
    }
}
