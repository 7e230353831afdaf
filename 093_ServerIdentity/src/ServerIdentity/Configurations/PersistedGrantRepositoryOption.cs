/*
 * Supplies the persisted grant store's connection string, defaulting to a database file in the
 * server's databases folder with a password from ConstanteIdentityServer. The default is computed
 * once, when each instance is created, and the setter lets it be replaced.
 */
using ServerIdentity.Helper;
using ServerIdentity.Repository;

namespace ServerIdentity.Configurations
{
    public sealed class PersistedGrantRepositoryOption : IPersistedGrantRepositoryOption
    {
        #region Private Member
        private string _connectionString = string.Concat("Filename=", Path.Combine(MyIdentity.BI.MyEditeur.Editeur.GetCheminDossierBasesServeur(), ConstanteIdentityServer.GetDBPathName()), ";Password=", ConstanteIdentityServer.GetDBSecret());
        #endregion

        #region Properties
        public string ConnectionString { get => this._connectionString; set => this._connectionString = value; }
        #endregion
    }
}
