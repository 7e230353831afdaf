/*
 * Builds the SQL text that an ETL run sends to its source, either for a model with a given list of
 * fields and filters or for a consolidation model that reads one warehouse table. Both paths fill
 * a preparation with tables and select fields and refuse it when either list is empty. They then
 * hand it to MoteurSQL with a connection, a database and the WHERE and HAVING filters. DISTINCT
 * comes from the model, and an insert-update flag is set when its insertion mode is InsertUpdate.
 * Failures come back as values in RetourAvecErreur<string>.
 */
using MyKernel.Engine.Moteur.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW;
using MyKernel.BI.Execution.Helper;
using MyKernel.Engine.Moteur.Classe;

namespace MyETL.Engine;

public static class GenerateurSQL
{
    /// <summary>
    /// connexion and baseDeDonnee may be null. baseDeDonnee is only read through null-conditional
    /// access in the formula step, and both are otherwise passed straight to MoteurSQL.
    /// </summary>
    public static RetourAvecErreur<string> GetRequeteSQL( Modele modele, ConnexionBaseDeDonnee? connexion
        , IReadOnlyBaseDeDonnee? baseDeDonnee, IReadOnlyList<IFormuleExecutionBI<Champ>> champs
        , IFiltreGroupeExecution? groupeWhere, bool isGenererFormulesChampEtFiltres, bool isMasquerValeurBlob )
    {
        // A model with static SQL returns its stored text as is, so no filter, field or connection
        // argument is used on that path.
        if( !modele.IsTexteSQLDynamique ) return RetourAvecErreurHelper.Create( modele.TexteSQL );

        // champsList holds the BI formulas taken out of the execution wrappers; the later
        // preparation still receives the wrappers themselves.
        var champsList = champs.Select( x => x.FormuleBI ).ToList();
        if( isGenererFormulesChampEtFiltres )
        {
            // A formula generation failure is converted to a string result and returned before any
            // variable is resolved.
            var retour = ExecutionHelper.GenererFormuleChampsEtFiltre( modele, champsList, EnumTypeExecution.ETL );
            if( !retour.IsOperationReussie )
                return new RetourAvecErreur<string>( retour );

            var recuperateurValeurs = new RecuperateurValeurs();
            // Variable values are gathered from fields, WHERE and HAVING before they are assigned
            // on the next line, and database-name values are resolved last using the database
            // name.
            recuperateurValeurs.RemplirRecuperateurValeursVariables( champsList, baseDeDonnee, groupeWhere, modele.FiltreHaving );
            recuperateurValeurs.AffecterValeursVariables( groupeWhere, modele.FiltreHaving, champsList );
            RecuperateurValeursNomBaseDeDonneeUtilisationHelper.RecupererValeursNomBaseDeDonnee( baseDeDonnee?.Nom, groupeWhere, modele.FiltreHaving, champsList );
        }

        // isMasquerValeurBlob is passed only into the preparation, whose settings MoteurSQL then
        // reads.
        var preparationMoteur = new PreparationMoteurSQL( isMasquerValeurBlob );
        PreparateurMoteurSQL.PreparerGenererListeEnregistrementSource( preparationMoteur, modele, modele, champs, groupeWhere, modele.FiltreHaving, true, EnumTypeExecution.ETL );
        if( preparationMoteur.Tables.Count == 0 )
            return new RetourAvecErreur<string>( Traduction.rs_ErreurLorsGenerationRequeteSQL, Traduction.rs_AucuneTableDansPreparation );
        if( preparationMoteur.ChampDansSelect.Count == 0 )
            return new RetourAvecErreur<string>( Traduction.rs_ErreurLorsGenerationRequeteSQL, Traduction.rs_AucunChampPourSelectDansPreparation );

        var moteurSQl = new MoteurSQL( preparationMoteur, connexion, baseDeDonnee, groupeWhere
            , modele.FiltreHaving, EnumTypeExecution.ETL );
        // The second argument is true only for InsertUpdate; for example, an Insert-only model
        // gets false.
        return moteurSQl.GenererSQL( modele.IsDistinct, modele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion == EnumModeInsertion.InsertUpdate, true );
    }
    
    /// <summary>
    /// The preparation comes first because, when the DW is queried, its own WHERE and HAVING
    /// filters are the ones used.
    /// </summary>
    public static RetourAvecErreur<string> GetRequeteSQL( ModeleConso modeleConso, TableDW table )
    {
        var retourPreparation = PreparateurMoteurSQL.PreparerGenererListeEnregistrementConso( modeleConso, table, EnumTypeExecution.ETL );
        // A failed preparation keeps its errors and only changes the result type to string.
        if( !retourPreparation.TryGetRetour( out var preparation ) ) return retourPreparation.ToRetour<string>();

        var modeleSource = table.ModeleSource;
        ConnexionBaseDeDonnee? connexionSource;
        BaseDeDonnee? baseDeDonneesSource;
        IFiltreGroupeExecution? filtreWhere;
        IFiltreGroupeExecution? filtreHaving;

        // Without DW querying, the table's source model supplies the connection, its first
        // database and its filters. Otherwise the consolidation model's connection, its first
        // database and the filters built by the preparation are used.
        if( !modeleConso.IsRequeterDW( table ) )
        {
            connexionSource = modeleSource.GetConnexionBaseDeDonneeParent();
            // A source model with no parent connection gives a null database here, which is passed
            // on to MoteurSQL as is.
            baseDeDonneesSource = connexionSource?.BaseDeDonnees[ 0 ];
            filtreWhere = modeleSource.FiltreWhere;
            filtreHaving = modeleSource.FiltreHaving;
        }
        else
        {
            connexionSource = modeleConso.GetConnexionBaseDeDonneeParent();
            baseDeDonneesSource = connexionSource.BaseDeDonnees.First();
            filtreWhere = preparation.FiltreWhere;
            filtreHaving = preparation.FiltreHaving;
        }

        // The same choice decides whose DISTINCT and insertion mode drive the generation below.
        Modele modelePourGeneration = modeleConso.IsRequeterDW( table ) ? modeleConso : modeleSource;

        if( preparation.Tables.Count == 0 )
            return new RetourAvecErreur<string>( Traduction.rs_ErreurLorsGenerationRequeteSQL, Traduction.rs_AucuneTableDansPreparation );
        if( preparation.ChampDansSelect.Count == 0 )
            return new RetourAvecErreur<string>( Traduction.rs_ErreurLorsGenerationRequeteSQL, Traduction.rs_AucunChampPourSelectDansPreparation );

        var moteurSQl = new MoteurSQL( preparation, connexionSource, baseDeDonneesSource, filtreWhere
            , filtreHaving, EnumTypeExecution.ETL );

        return moteurSQl.GenererSQL( modelePourGeneration.IsDistinct,
            modelePourGeneration.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion == EnumModeInsertion.InsertUpdate, true );
    }
}
