/*
 * Data-access contract for accounts, users and their licences. Every member returns a
 * RetourAvecErreur wrapper, so callers check IsOperationReussie before reading Retour, as the
 * extension lookup in the token validator does. Account-level queries are keyed by the account
 * name, nomCompte.
 */
using Microsoft.AspNetCore.Components.Forms;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEnum;
using ServerIdentity.CustomUsers.Models;
using ServerIdentity.ViewModels;
using System.Collections.Generic;

namespace ServerIdentity.CustomUsers
{
    public interface IUserRepository
    {
        RetourAvecErreur<bool> IsMultiCompte();
        RetourAvecErreur<string> GetNomCompte();
        RetourAvecErreur<InfoUserLicenceDTO> GetInfoUser(string nomCompte, string login);
        RetourAvecErreur<InfoCompteDTO> GetInfoCompte(string nomCompte);
        RetourAvecErreur<bool> GetCompteHasWire();
        /// <summary>
        /// Because types is a params array, callers can list any number of licence kinds inline or
        /// pass an array.
        /// </summary>
        RetourAvecErreur<List<IAuthLicencePermissions>> GetLicenceCenterByUserId(string userId, params EnumLicence[] types);
        /// <summary>
        /// The isPrevisu flag travels with the credentials.
        /// </summary>
        RetourAvecErreur<AuthentificationLicenceCenter> ValiderCredentials(string nomCompte, string username, string password, bool isPrevisu);
        RetourAvecErreur<UserLicenceDTO> FindBySubjectId(string subjectId, bool isSid);
        RetourAvecErreur<bool> GetIsAutoriserIframeCenter();
    }
}
