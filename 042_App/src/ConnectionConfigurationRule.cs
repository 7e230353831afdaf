/*
 * Checks one connection and fails the rule when a database or data-warehouse connection is loaded
 * but its type is Undefined, or when its type is one of four specific types (AS400Natif, Informix,
 * Interbase, OracleClient). Each failure carries a translated message formatted with the
 * connection name. Other connection kinds are left respected. The failing connection's name is
 * also kept: in one field for the first three types and in another for OracleClient.
 */
using MyData.BI;
using MyDatabase.Interface.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

internal sealed class ConnectionConfigurationRule : RegleBase
{
    /// <summary>
    /// The connection is fixed at construction, so every verification re-reads its current state.
    /// </summary>
    private readonly ConnexionBase connexion;
    private string connexionNomUtiliseOdbcNative;
    private string connexionNomUtiliseOracleClientDataWarehouse;

    internal ConnectionConfigurationRule(ConnexionBase connexion)
    {
        this.connexion = connexion;
    }

    protected override void InternalVerifier()
    {
        // Reset before any check so a re-verified rule does not keep an earlier failure.
        IsRespected = true;
        Description = string.Empty;
        if (connexion.IsConnexionDatabase || connexion.IsDatawarehouse)
        {
            // Database and data-warehouse connections are assumed to be ConnexionBaseDeDonnee; any
            // other runtime type makes this cast throw InvalidCastException.
            var connexionDB = (ConnexionBaseDeDonnee)connexion;
            var typeDeBase = connexionDB.ConnexionType;

            // An unloaded connection with Undefined type skips this branch and matches no case
            // below, so it passes.
            if (connexion.IsCharged && typeDeBase == EnumConnexion.Undefined)
            {
                IsRespected = false;
                Description = string.Format(Traduction.rs_LaConnexionNEstPasConfiguree, connexion.Nom);
            }
            else
            {
                switch (typeDeBase)
                {
                    case EnumConnexion.AS400Natif:
                        IsRespected = false;
                        Description = string.Format(Traduction.rs_ConnexionNativeAS400PlusSupporteeDetail, connexion.Nom);
                        // These name fields are only ever assigned here, never cleared, so a later
                        // passing check keeps the earlier name.
                        connexionNomUtiliseOdbcNative = connexion.Nom;
                        break;
                    case EnumConnexion.Informix:
                        IsRespected = false;
                        Description = string.Format(Traduction.rs_ConnexionInformixPlusSupporteeDetail, connexion.Nom);
                        connexionNomUtiliseOdbcNative = connexion.Nom;
                        break;
                    case EnumConnexion.Interbase:
                        IsRespected = false;
                        Description = string.Format(Traduction.rs_ConnexionInterbasePlusSupporteeDetail, connexion.Nom);
                        connexionNomUtiliseOdbcNative = connexion.Nom;
                        break;
                    case EnumConnexion.OracleClient:
                        IsRespected = false;
                        Description = string.Format(Traduction.rs_ConnexionOracleClientPourDatawarehousePlusSupportee, connexion.Nom);
                        connexionNomUtiliseOracleClientDataWarehouse = connexion.Nom;
                        break;
                }
            }

        }
    }
}
