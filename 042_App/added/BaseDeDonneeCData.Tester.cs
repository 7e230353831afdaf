using System;
using System.Data;
using System.Data.CData.OData;
using System.Data.CData.REST;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;

namespace App.Views;

/// <summary>
/// A REST or OData database's test: its driver's connection opens with the database's connection string.
/// </summary>
internal static class BaseDeDonneeCDataTest
{
    public static RetourAvecErreur Tester(this BaseDeDonneeCDataRest baseDeDonnee) => Tester(() => new RESTConnection(ChaineConnexion(baseDeDonnee)));

    public static RetourAvecErreur Tester(this BaseDeDonneeCDataOdata baseDeDonnee) => Tester(() => new ODataConnection(ChaineConnexion(baseDeDonnee)));

    private static string ChaineConnexion(BaseDeDonnee baseDeDonnee) => baseDeDonnee.ReadOnlyParametre[CDataConstantesConnexion.ChaineConnexion];

    private static RetourAvecErreur Tester(Func<IDbConnection> creerConnexion)
    {
        try
        {
            using IDbConnection connexion = creerConnexion();
            connexion.Open();
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception e)
        {
            return new RetourAvecErreur(e);
        }
    }
}
