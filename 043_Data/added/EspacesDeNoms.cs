// Namespace that FabriqueConnecteurCoreInitialiseur imports for the connectors of another version (its lines under
// CONNECTEURS_AUTRE_VERSION); 043's own connectors stand in the global namespace.
namespace MyDatabase.Data.Connecteur { }
