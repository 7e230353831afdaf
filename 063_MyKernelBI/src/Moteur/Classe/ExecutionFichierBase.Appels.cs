using System.Collections.Generic;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyException.FW.Interface;

namespace MyKernel.BI.Moteur.Classe;

/// <summary>
/// Les membres de l'exécution fichier que ses appelants demandent (appelés par FileExecutor,
/// RequeteurTexte).
/// </summary>
public abstract partial class ExecutionFichierBase
{
    /// <summary>
    /// Le résultat de la récupération du fichier par son récupérateur (FileExecutor le redéfinit de même).
    /// </summary>
    internal virtual Task<IRetourAvecErreur> RecupererFichier() => _RecuperationFichier.GetResultAsync();

    /// <summary>
    /// Le test d'une source fichier : son fichier peut-il être récupéré.
    /// </summary>
    internal Task<IRetourAvecErreur> TesterConnexion() => RecupererFichier();

    /// <summary>
    /// Les lignes brutes des fichiers (au plus nbLigneMax, -1 : toutes), pour placer les largeurs d'un fichier à
    /// largeurs fixes.
    /// </summary>
    internal List<RetourAvecErreur<List<string>>> GetLignesBrutWithPosition(int nbLigneMax) => new() { TraitementTexte.ReadLinesFromStreams(GetStream(), nbLigneMax) };
}

public abstract partial class ExecutionFichierBase
{
    /// <summary>
    /// Le jeton OAuth 2 de la connexion web service (RequeteurWebService.GetTokensOAuth2).
    /// </summary>
    internal RetourAvecErreur<MyKernel.BI.BI.Classe.TokenOAuth> GetTokensOAuth2() => ((RecuperationWebService)_RecuperationFichier).GetTokensOAuth2();

    /// <summary>
    /// Le texte brut de la première réponse de la source (RequeteurWebService.GetTexteRetour).
    /// </summary>
    internal RetourAvecErreur<string> GetTexteRetour()
    {
        foreach (RetourAvecErreurDisposable<GalroVik.FW.Struct.MyDisposable<Stream>> page in _RecuperationFichier.GetStream(false))
        {
            using (page)
            {
                if (!page.IsOperationReussie)
                    return new RetourAvecErreur<string>(page);
                return new RetourAvecErreur<string>(new StreamReader(page.Retour.Element).ReadToEnd());
            }
        }
        return new RetourAvecErreur<string>(string.Empty);
    }
}
