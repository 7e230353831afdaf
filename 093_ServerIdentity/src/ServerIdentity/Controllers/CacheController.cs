using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using GalroVik.FW.Diagnostics;
using MyIdentity.Server.ServicePersistanceLicence;

namespace ServerIdentity.Controllers;

/// <summary>
/// Controleur permettant d'effacer le cache des licences
/// </summary>
public sealed class CacheController : ControllerBase
{
    public CacheController () { }

    /// <summary>
    /// Effacer le cache de l'application identity server
    /// </summary>
    /// <returns></returns>
    [HttpDelete, Route ("/licences/cache")]
    [EnableCors]
    public ActionResult ClearCacheLicences ()
    {
        ConsoleHelper.WriteLine ("[HttpDelete, Route (\"/licences/cache\")]");

        // Instancier le service de persistance des licences
        using IPersistanceLicenceSimple persistanceLicence =
            FabriquePersistanceLicence.Fabriquer ();

        // Effacer le cache de l'application identityserver
        persistanceLicence.InitialiserBase ();

        // Retourner une réponse
        return Ok ();
    }
}
