/*
 * Reads and writes the licence database's settings as key/value rows in Parametres, counts the
 * Embeddeds rows per account, and builds a named licence group. SaveFlagParameter and
 * SaveConfiguration upsert rows: each looks a key up, adds a new row if it is missing, sets its
 * value, then calls SaveChanges once. LoadConfiguration reads the same five keys back into a
 * ConfigurationProxy. Every database step runs inside syncLock. Failures are logged through
 * Journal.EcrireException and returned as a RetourAvecErreur that carries the exception, rather
 * than being thrown.
 */
using Microsoft.EntityFrameworkCore;

using MyException.FW.Classe;

using MyFile.Data.Helper;

using GalroVik.FW.Helper;

using MyIdentity.BI;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service.Proxy;
using MyIdentity.Server.EntityFramework;

using MyIdentityProvider.BI.Service.Identity.Message;
using MyIdentityProvider.Service.Abstraction;

using MyTranslation.FW;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public static partial class SQLiteLicenceHelper
    {

        #region Methods

        /// <summary>
        /// Stores only the connected flag, as the text bool.TrueString or bool.FalseString, so that
        /// LoadConfiguration can read it back with a string comparison. Unlike SaveConfiguration,
        /// it does not check first that the database file exists.
        /// </summary>
        internal static RetourAvecErreur SaveFlagParameter(bool value)
        {
            try
            {
                lock (syncLock)
                {
                    var newValueBool = value ? bool.TrueString : bool.FalseString;

                    var entityIsConnecte = GetCurrentContext().Parametres.FirstOrDefault(item => item.Key == MyIdentity.BI.Constants.KEY_ESTCONNECTE_BOLEAN_TEXT);

                    if (entityIsConnecte == null)
                    {
                        // A missing row is created here; an existing row is updated in place, so
                        // the key never gets a second row from this method.
                        GetCurrentContext().Parametres.Add(new ParametreBaseLicenceEF() { Key = MyIdentity.BI.Constants.KEY_ESTCONNECTE_BOLEAN_TEXT, Value = newValueBool });
                    }
                    else
                    {
                        entityIsConnecte.Value = newValueBool;
                    }

                    GetCurrentContext().SaveChanges();

                    return RetourAvecErreur.OperationReussie;

                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Succeeds only when the file exists and all five keys are present; otherwise it returns a
        /// default value with a translated error message.
        /// </summary>
        internal static RetourAvecErreur<ConfigurationProxy> LoadConfiguration()
        {
            try
            {
                lock (syncLock)
                {
                    // Vérification que le programme trouve la bdd Licence
                    if (FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        // Each key is fetched with FirstOrDefault, so a missing row comes back as
                        // null instead of throwing.
                        var entityIsConnecte = GetCurrentContext().Parametres.FirstOrDefault(item => item.Key == MyIdentity.BI.Constants.KEY_ESTCONNECTE_BOLEAN_TEXT);
                        var entityAdresseHost = GetCurrentContext().Parametres.FirstOrDefault(item => item.Key == MyIdentity.BI.Constants.KEY_ADRESSE_HOST_TEXT);
                        var entityPortHost = GetCurrentContext().Parametres.FirstOrDefault(item => item.Key == MyIdentity.BI.Constants.KEY_PORT_HOST_TEXT);
                        var entityUserName = GetCurrentContext().Parametres.FirstOrDefault(item => item.Key == MyIdentity.BI.Constants.KEY_USERNAME_HOST_TEXT);
                        var entityPassword = GetCurrentContext().Parametres.FirstOrDefault(item => item.Key == MyIdentity.BI.Constants.KEY_PASSWORD_HOST_TEXT);

                        // If even one of the five rows is absent, no partial configuration is
                        // built.
                        if (entityIsConnecte is not null && entityAdresseHost is not null && entityPortHost is not null && entityUserName is not null && entityPassword is not null)
                        {
                            // The flag compares to "True" ignoring case, so "true" gives true,
                            // while "False", an empty string or any other text gives false. The
                            // port stays as the stored text.
                            var configuration = new ConfigurationProxy(bool.TrueString.Equals(entityIsConnecte.Value, StringComparison.OrdinalIgnoreCase), entityAdresseHost.Value, entityPortHost.Value, entityUserName.Value, entityPassword.Value);

                            return RetourAvecErreurHelper.Create(configuration);
                        }

                        // The file was found but at least one setting row is missing.
                        return RetourAvecErreurHelper.CreateAvecErreur<ConfigurationProxy>(default, Traduction.rs_ImpossibleDeCharger);
                    }

                    // The licence database file could not be found at SerialContext.GetDataPath().
                    return RetourAvecErreurHelper.CreateAvecErreur<ConfigurationProxy>(default, Traduction.rs_BDDLicencesIntrouvable);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return new RetourAvecErreur<ConfigurationProxy>(ex);
            }

        }

        /// <summary>
        /// Writes all five proxy settings. Missing rows are created, and one SaveChanges at the end
        /// persists all of them together.
        /// </summary>
        internal static RetourAvecErreur SaveConfiguration(ConfigurationProxy proxy)
        {
            try
            {
                lock (syncLock)
                {
                    if (FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        var entityIsConnecte = GetCurrentContext().Parametres.FirstOrDefault(item => item.Key == MyIdentity.BI.Constants.KEY_ESTCONNECTE_BOLEAN_TEXT);

                        if (entityIsConnecte == null)
                        {
                            // The new entity is added to the set before its Value is assigned. The
                            // assignment that follows covers both the new and the existing case.
                            entityIsConnecte = new ParametreBaseLicenceEF() { Key = MyIdentity.BI.Constants.KEY_ESTCONNECTE_BOLEAN_TEXT };
                            GetCurrentContext().Parametres.Add(entityIsConnecte);
                        }

                        entityIsConnecte.Value = proxy.IsActif ? bool.TrueString : bool.FalseString;


                        var entityAdresseHost = GetCurrentContext().Parametres.FirstOrDefault(item => item.Key == MyIdentity.BI.Constants.KEY_ADRESSE_HOST_TEXT);
                        if (entityAdresseHost == null)
                        {
                            entityAdresseHost = new ParametreBaseLicenceEF() { Key = MyIdentity.BI.Constants.KEY_ADRESSE_HOST_TEXT };
                            GetCurrentContext().Parametres.Add(entityAdresseHost);
                        }

                        entityAdresseHost.Value = proxy.Adresse;

                        var entityPortHost = GetCurrentContext().Parametres.FirstOrDefault(item => item.Key == MyIdentity.BI.Constants.KEY_PORT_HOST_TEXT);
                        if (entityPortHost == null)
                        {
                            entityPortHost = new ParametreBaseLicenceEF() { Key = MyIdentity.BI.Constants.KEY_PORT_HOST_TEXT };
                            GetCurrentContext().Parametres.Add(entityPortHost);
                        }

                        entityPortHost.Value = proxy.Port;

                        var entityUserName = GetCurrentContext().Parametres.FirstOrDefault(item => item.Key == MyIdentity.BI.Constants.KEY_USERNAME_HOST_TEXT);
                        if (entityUserName == null)
                        {
                            entityUserName = new ParametreBaseLicenceEF() { Key = MyIdentity.BI.Constants.KEY_USERNAME_HOST_TEXT };
                            GetCurrentContext().Parametres.Add(entityUserName);
                        }

                        entityUserName.Value = proxy.Username;

                        var entityPassword = GetCurrentContext().Parametres.FirstOrDefault(item => item.Key == MyIdentity.BI.Constants.KEY_PASSWORD_HOST_TEXT);
                        if (entityPassword == null)
                        {
                            entityPassword = new ParametreBaseLicenceEF() { Key = MyIdentity.BI.Constants.KEY_PASSWORD_HOST_TEXT };
                            GetCurrentContext().Parametres.Add(entityPassword);
                        }

                        // The password is stored exactly as it is held in PasswordCrypted, with no
                        // further change here.
                        entityPassword.Value = proxy.PasswordCrypted;

                        GetCurrentContext().SaveChanges();

                        return RetourAvecErreur.OperationReussie;
                    }

                    // Nothing is written when the database file is absent.
                    return new RetourAvecErreur(Traduction.rs_BDDLicencesIntrouvable);
                }

            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Wraps the licence count in NombreAccesAutorisedEmbedded. Taking syncLock again inside
        /// CountLicences is allowed because C# lock uses Monitor, which a thread that already holds
        /// the lock can re-enter.
        /// </summary>
        internal static RetourAvecErreur<NombreAccesAutorisedEmbedded> CountAuthorizedAccess(int idCompte)
        {
            lock (syncLock)
            {
                var retourCount = CountLicences(idCompte);
                if (retourCount.IsOperationReussie)
                {
                    return new RetourAvecErreur<NombreAccesAutorisedEmbedded>(new NombreAccesAutorisedEmbedded(retourCount.Retour));
                }
                // A failed count is passed on through ToRetour, typed for the access result.
                return retourCount.ToRetour<NombreAccesAutorisedEmbedded>();
            }
        }

        /// <summary>
        /// Counts the Embeddeds rows whose IdCompte matches. An account with no rows gives a
        /// successful count of zero.
        /// </summary>
        internal static RetourAvecErreur<NombreLicenceEmbedded> CountLicences(int idCompte)
        {
            try
            {
                lock (syncLock)
                {
                    int nbLicences = GetCurrentContext()
                        .Embeddeds
                        .Count(x => x.IdCompte == idCompte);

                    return new RetourAvecErreur<NombreLicenceEmbedded>(new NombreLicenceEmbedded(nbLicences));
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<NombreLicenceEmbedded>(ex);
            }
        }

        /// <summary>
        /// Builds a group name, for example: NomCompte "Mon Compte", CleEditeurInside "abc",
        /// isLocation true and type Computer give "Mon_Compte_ABC_LOCATION_COMPUTER". Only the
        /// entities are built here; nothing is added to a context or saved.
        /// </summary>
        internal static GroupEF BuildLicenceGroup(CompteEF compte, CategorieDTO dto, bool isLocation, EnumLicence type)
        {
            // Spaces in the account name become underscores, and the publisher key is upper-cased.
            var nom = compte.NomCompte.Replace(' ', '_') + "_" + dto.CleEditeurInside.ToUpper();

            // Rajoute location au nom du compte
            if (isLocation)
            {
                nom += "_LOCATION";
            }

            // Enum values not listed in these cases add no suffix, so the name ends after the
            // publisher key or "_LOCATION".
            switch (type)
            {
                case EnumLicence.Clef:
                    nom += "_CLEF";
                    break;
                case EnumLicence.Computer:
                    nom += "_COMPUTER";
                    break;
                case EnumLicence.CloudNamed:
                    nom += "_NAMED";
                    break;
                case EnumLicence.CloudCompany:
                    nom += "_COMPANY";
                    break;
            }

            // The group is marked non-AD with a null SID and holds one category. That category
            // copies the DTO's publisher data, the rent flag and the licence type, and points to
            // the same account as the group.
            return new GroupEF()
            {
                Name = nom,
                Compte = compte,
                IsAD = false,
                SID = null,

                Categories = {
                    new CategoryEF()
                    {
                        Inside = dto.Inside,
                        IsRent = isLocation,
                        CleEditeurInside = dto.CleEditeurInside,
                        NomEditeurInside = dto.NomEditeurInside,
                        TypeLicence = type,
                        Compte = compte
                    }}
            };
        }


        #endregion Methods
    }
}
