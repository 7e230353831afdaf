using MyException.FW.Classe;
using MyException.FW.Interface;
using MyETL.Engine.Moteur;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.MyEnum;

/// <summary>
/// What the insertion run (DatabaseIterators) asks of its source and that this piece of the model's reader does not hold:
/// the connection test of a database (the piece's TesterConnexion), the model's records read
/// from a database through the ETL's SQL reader (GenerateurListeEnregistrementETL), and the records that the run deletes
/// from the destination before it inserts them again (MiseAJourLigneInsertion).
/// </summary>
internal sealed partial class SourceQueryRunner
{
    public Task<IRetourAvecErreur> VerifierConnexionAsync(IReadOnlyBaseDeDonnee baseDeDonnee, IdentifiantConnexion identifiantConnexion)
        => TesterConnexion(identifiantConnexion, baseDeDonnee);

    /// <summary>The records of the model's destination fields, read with the insertion filter when the mode builds one.</summary>
    public RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GetItemEnregistrement(IReadOnlyBaseDeDonnee baseDeDonnee, IdentifiantConnexion identifiantConnexion)
        => Lire(baseDeDonnee, filtreGroupeInsertion ?? filtreWhere);

    /// <summary>The records to be inserted again, read first: the run deletes them from the destination (getTableDestinationCumul).</summary>
    public RetourAvecErreur PreparerSuppression(IReadOnlyBaseDeDonnee baseDeDonnee, IdentifiantConnexion identifiantConnexion)
    {
        var lecture = Lire(baseDeDonnee, filtreGroupeInsertion ?? filtreWhere);
        if (!lecture.IsOperationReussie)
            return RetourAvecErreurHelper.ToRetourAvecErreur(lecture);

        enregistrements = new List<Enregistrement>();
        foreach (var enregistrement in lecture.Retour)
        {
            if (!enregistrement.IsOperationReussie)
                return RetourAvecErreurHelper.ToRetourAvecErreur(enregistrement);
            enregistrements.Add(enregistrement.Retour);
        }
        return RetourAvecErreur.OperationReussie;
    }

    public List<Enregistrement> getTableDestinationCumul() => enregistrements ?? new List<Enregistrement>();

    /// <summary>Nothing in the build stamps the reader: the rule of its stamp is in a piece not in the snapshot.</summary>
    public void SetTimestamp(DateTime horodatage) { }

    /// <summary>
    /// What the run asks of it: whether each row gets the name of its database as a last value. In this version the
    /// database name of a consolidated connection is a field of the model (IsDataBaseName, its formula DatabaseName),
    /// calculated with the row, so the reader adds none.
    /// </summary>
    public bool IsExpired() => false;

    /// <summary>
    /// The model's records from one database of its connection: its formulas generated first when they are active, then
    /// its SQL written and read. A file or web-service model is read through RequeteurHelper and the local-source reader,
    /// which are out of the build.
    /// </summary>
    private RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> Lire(IReadOnlyBaseDeDonnee baseDeDonnee, IFiltreGroupeExecution filtre)
    {
        if (modele.IsFichier)
            return new RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(new NotSupportedException(modele.Nom), false);

        if (isFormulesActives)
        {
            var generation = ExecutionHelper.GenererFormuleChampsEtFiltre(modele, champsDestination, EnumTypeExecution.ETL);
            if (!generation.IsOperationReussie)
                return new RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(generation);
        }

        var champs = champsDestination.Select(FabriqueFormuleExecution.CreerChampFormuleExecutionBI).ToList();
        return GenerateurListeEnregistrementETL.GenererListeEnregistrementSQL(modele, modele.GetConnexionBaseDeDonneeModele(EnumTypeExecution.ETL),
            baseDeDonnee, champs, filtre, filtreHaving, null);
    }
}
