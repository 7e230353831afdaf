namespace MyKernel.BI.Service.Requeteur;

using MyException.FW.Classe;
using MyException.FW.Interface;
using System;
using System.Threading.Tasks;

public sealed partial class RequeteurClientSQL
{
    /// <summary>
    /// Le test d'une connexion SQL se fait avec sa connexion et sa base (TesterConnexion(paramConnexion, baseDeDonnee)) :
    /// sans elles, rien à tester ; aucun appelant ne le demande à un requêteur SQL.
    /// </summary>
    public override Task<IRetourAvecErreur> TesterConnexion()
        => Task.FromResult<IRetourAvecErreur>(new RetourAvecErreur(new NotSupportedException(nameof(TesterConnexion))));
}
