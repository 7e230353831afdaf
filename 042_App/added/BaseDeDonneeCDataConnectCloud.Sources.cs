using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using MyCData.Data;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;

namespace App.Views;

/// <summary>
/// A ConnectCloud database's data sources: the catalogs that its account's connection lists.
/// </summary>
internal static class BaseDeDonneeCDataConnectCloudSources
{
    /// <summary>The database signed in with the token, its data sources loaded.</summary>
    public static BaseDeDonneeCDataConnectCloud Creer(TokenCData token)
    {
        var baseDeDonnee = new BaseDeDonneeCDataConnectCloud(string.Empty);
        baseDeDonnee.SetToken(token);
        baseDeDonnee.ChargerDataSourceListe();
        return baseDeDonnee;
    }

    /// <summary>The account's catalogs, read through the database's connection string, replace the data sources' list.</summary>
    public static RetourAvecErreur ChargerDataSourceListe(this BaseDeDonneeCDataConnectCloud baseDeDonnee)
    {
        try
        {
            using DbConnection connexion = ConnectCloudConnector.CreerConnection();
            connexion.ConnectionString = baseDeDonnee.ReadOnlyParametre[CDataConstantesConnexion.ChaineConnexion];
            connexion.Open();
            DataTable catalogues = ConnectCloudConnector.GetSchema(connexion, "Catalogs");
            baseDeDonnee.DataSourceListe = catalogues.Rows.Cast<DataRow>().Select(ligne => Convert.ToString(ligne[0])).Where(nom => !string.IsNullOrEmpty(nom)).ToList();
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception e)
        {
            return new RetourAvecErreur(e);
        }
    }
}
