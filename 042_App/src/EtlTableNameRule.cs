/*
 * Validates the SQL table name that a model writes to when it loads with ETL (Avec or Seul) into a
 * VueMaterialisee destination. The name is read through a delegate, so each check uses the current
 * value. The check fails if the name is empty, longer than the connection's limit, or already used
 * by another model in the project.
 */
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System;
using System.Linq;

internal sealed partial class EtlTableNameRule : RegleBase
{
    private readonly Modele modele;
    private readonly ConnexionBaseDeDonnee connexionDb;
    private readonly Projet projet;
    /// <summary>
    /// Invoked several times per check; it must return the same value within one verification.
    /// </summary>
    private readonly Func<string> nomTableSQL;
    private string nomModeleEncoreMemeNom;

    public EtlTableNameRule(Modele modele, ConnexionBaseDeDonnee connexionDb, Projet projet, Func<string> nomTableSQL)
    {
        this.modele = modele;
        this.connexionDb = connexionDb;
        this.projet = projet;
        this.nomTableSQL = nomTableSQL;
        // The name is captured once at construction, and only for a VueMaterialisee destination;
        // for any other destination this field is empty.
        nomModeleEncoreMemeNom = modele.ConfigurationETL.DestinationETL.DestinationType == EnumDestinationType.VueMaterialisee ? nomTableSQL.Invoke() : string.Empty;
    }

    protected override void InternalVerifier()
    {
        IsRespected = true;
        Description = string.Empty;

        if (modele.ChargementETL.IsIn(EnumChargementETL.Avec, EnumChargementETL.Seul) &&
            modele.ConfigurationETL.DestinationETL.DestinationType == EnumDestinationType.VueMaterialisee)
        {
            // Example: with a limit of 30, a 31-character name fails and the message is formatted
            // with 30.
            int longueurMaximum = connexionDb.GetTailleNomSQL();

            // Only null or empty are caught here; a whitespace-only name reaches the length and
            // duplicate checks.
            if (string.IsNullOrEmpty(nomTableSQL.Invoke()))
            {
                IsRespected = false;
                Description = Traduction.rs_LeNomSQLNeDoitPasEtreVide;
            }
            else if (nomTableSQL.Invoke().Length > longueurMaximum)
            {
                IsRespected = false;
                Description = string.Format(Traduction.rs_LeNomTableNeDoitPasDepasserXCarac, longueurMaximum);
            }

            // The duplicate test runs only when the name is valid, and excludes this model's own
            // table name so the model does not clash with itself; it compares the current name.
            if (IsRespected && EnumerableHelper.Sauf(projet.GetNomTableSQLUtilised(), modele.ConfigurationETL.GetNomTableSQL()).Contains(nomTableSQL.Invoke()))
            {
                IsRespected = false;
                Description = Traduction.rs_LeNomSQLTableEstDejaUtilise;
            }
        }
    }
}
