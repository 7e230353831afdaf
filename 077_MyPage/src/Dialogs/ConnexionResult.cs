/*
 * Lists the four states a connection attempt can report.
 */
namespace Dialogs;

enum ConnexionResult
{
    EnCours = 0,
    RetourOk,
    RetourErreur,
    EchecConnexion
}
