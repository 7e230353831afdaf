/*
 * Holds what is needed to read an ETL model's source: the model, its destination fields, the file
 * manager, the WHERE and HAVING filters, the batch size and the connection's maximum query size.
 * When the insertion mode updates existing rows, it also holds an extra filter group. Its helpers
 * flatten nested results into one stream and cut a list into the largest batches a consumer
 * accepts. They also test the source connection, through a file or web-service requester for file
 * models and through a SQL connector otherwise.
 */
using MyCore.FW.Classe;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.Struct;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.Service.Requeteur;
using MyKernel.BI.Service.Requeteur.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.MyEnum;
using RequeteurSQL = MyKernel.BI.Service.Requeteur.RequeteurSQL;

internal sealed partial class SourceQueryRunner : ITimestamped
{
    private readonly Modele modele;
    private readonly IReadOnlyList<Champ> champsDestination;
    private readonly GestionnaireFichierSource gestionnaireFichier;
    private readonly IFiltreGroupeExecution filtreWhere;
    private readonly IFiltreGroupeExecution? filtreGroupeInsertion;
    private readonly IFiltreGroupeExecution filtreHaving;
    private readonly int tailleLot;
    private readonly bool isFormulesActives;
    private readonly int? tailleRequeteMax;
    private CalculationPipeline? etat;
    private Action<string, int, EnumEtatProgression>? actionProgression;
    private List<Enregistrement>? enregistrements;
    private bool isTermine;

    internal SourceQueryRunner( Modele modele, GestionnaireFichierSource gestionnaireFichier, int tailleLot
        , bool isFormulesActives )
    {
        this.modele = modele;
        this.champsDestination = modele.GetChampDestinationPourCreerDW();
        this.gestionnaireFichier = gestionnaireFichier;
        filtreWhere = modele.FiltreWhere;
        filtreHaving = modele.FiltreHaving;
        // Only MiseAJourLigneInsertion and InsertUpdate build this filter group; for every other
        // mode filtreGroupeInsertion stays null.
        if( ( modele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion == EnumModeInsertion.MiseAJourLigneInsertion || modele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion == EnumModeInsertion.InsertUpdate ) )
        {
            filtreGroupeInsertion = new FiltreGroupe( "", null );
            modele.RemplirFiltreWherePourSelect( (FiltreGroupe)filtreGroupeInsertion, null, null, true, false );
        }

        this.tailleLot = tailleLot;
        this.isFormulesActives = isFormulesActives;

        // With no parent connection, tailleRequeteMax stays null.
        var connexion = modele.GetConnexionBaseDeDonneeParent();
        if( connexion != null )
        {
            tailleRequeteMax = connexion.GetTailleRequeteMax();
        }
    }

    /// <summary>
    /// Lazily flattens results. A failed outer result becomes one error item in the stream, and
    /// iteration goes on with the next one, so errors stay in their original position among the
    /// data.
    /// </summary>
    private static IEnumerable<RetourAvecListErreur<T>> AplatirRetours<T>(
        IEnumerable<RetourAvecErreur<IEnumerable<RetourAvecListErreur<T>>>> retours )
    {
        foreach( var retour in retours )
        {
            if( !retour.IsOperationReussie )
            {
                yield return new RetourAvecListErreur<T>( RetourAvecErreurHelper.ToRetourAvecErreur( retour ) );
                continue;
            }

            foreach( var element in retour.Retour )
                yield return element;
        }
    }

    /// <summary>
    /// func receives a candidate batch and returns a result with a flag telling whether the batch
    /// fits. input is consumed, with accepted rows removed from the front. sizeMax is halved on
    /// failure and is never raised again for later batches.
    /// </summary>
    private static IEnumerable<TResult> BySize<T, TResult>(
        List<T> input,
        Func<IEnumerable<T>, Tuple<TResult, bool>> func,
        int nbLignesMax )
    {
        var anchor = 0;
        var sizeMax = nbLignesMax;
        while( input.Count > 0 )
        {
            anchor = 0;
            var queue = new List<T>();
            Tuple<TResult, bool> result;
            do
            {
                // The batch grows by sizeMax rows per attempt. For 10 rows, sizeMax 4 and a limit
                // of 6, the attempts are 4 (accepted), 8 (rejected), then 4 again (accepted),
                // followed by 6 (accepted), which yields batches of 4 and 6.
                queue.AddRange( input.Skip( anchor ).Take( sizeMax ) );
                result = func( queue );
                if( result.Item2 )
                    anchor = queue.Count;
            }
            while( result.Item2 && anchor != input.Count );

            if( !result.Item2 )
            {
                // Even the first chunk was rejected, so the chunk size is halved and the same rows
                // are tried again. A single rejected row throws with the rejected result in the
                // message.
                if( anchor == 0 )
                {
                    if( sizeMax == 1 )
                        throw new InterneException(@"Probl\u00E8m\u00E8 La taille MAX pour l'insertion en base de donn\u00E9e est de 1. " + result.Item1);
                    sizeMax /= 2;
                    continue;
                }

                // The last accepted prefix is run through func again because result now holds the
                // rejected attempt.
                result = func( input.Take( anchor ) );
            }

            yield return result.Item1;

            input.RemoveRange( 0, anchor );
        }
    }

    /// <summary>
    /// identifiantConnexion is used only by the Excel and Texte parameters.
    /// </summary>
    private async Task<IRetourAvecErreur> TesterConnexion( IdentifiantConnexion identifiantConnexion, IReadOnlyBaseDeDonnee baseDeDonnee )
    {
        if( modele.IsFichier )
        {
            var modeleFichier = (ModeleFichier)modele;
            var requeteur = RequeteurHelper.CreerRequeteur( null, modeleFichier.TypeRequeteur, modeleFichier.GetTimeOut() );
            IParametreRequeteur parametre;
            switch( modeleFichier.TypeRequeteur )
            {
                case EnumTypeRequeteur.Excel:
                    // Each requester type gets its own parameter object with an empty field list;
                    // any other type throws.
                    parametre = new ParametreRequeteurExcel( identifiantConnexion, modeleFichier, new List<Champ>(), gestionnaireFichier );
                    break;
                case EnumTypeRequeteur.Texte:
                    parametre = new ParametreRequeteurTexte( identifiantConnexion, modeleFichier, new List<Champ>(), gestionnaireFichier );
                    break;
                case EnumTypeRequeteur.WebService:
                    parametre = new ParametreRequeteurWebService( modeleFichier, new List<Champ>() );
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // A failed initialization is returned without attempting the connection test.
            var retourInitialisation = requeteur.InitialiserRequetePourConfiguration( parametre );
            if( !retourInitialisation.IsOperationReussie )
                return retourInitialisation;

            return await requeteur.TesterConnexion();
        }

        // Database models build a connector from the ETL connection's type and timeout plus the
        // database parameters and name. The test itself runs synchronously.
        var connexion = modele.GetConnexionBaseDeDonneeModele( EnumTypeExecution.ETL );
        var connecteur = FabriqueConnecteur.GetConnecteur( new ParametresConnexion( connexion.ConnexionType, connexion.TimeOut )
            , baseDeDonnee.ReadOnlyParametre, baseDeDonnee.Nom );
        return RequeteurSQL.TesterConnexion( connexion.ConnexionType, connecteur );
    }
}
