/*
 * Loads report data stored in a spreadsheet cell's comment through the report persistence service.
 * It records the absolute address of each cell whose comment fails to load. Each failing read adds
 * its address once. GetAggregatedError turns the collected addresses into one translated error,
 * cached until the next AddError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.Persistance.Classe;
using MyBuilder.BI.Persistance.Fabrique;
using MyBuilder.BI.Persistance.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;

namespace MyBuilder.BI.BI.Classe;

public partial class CommentaireReader : ICommentaireReader
{
    /// <summary>
    /// Distinct failing cell addresses, kept in the order they were first reported.
    /// </summary>
    private readonly IList<string> _errorAdresse = new List<string>();
    /// <summary>
    /// Cached result of GetAggregatedError; null means it must be rebuilt.
    /// </summary>
    private IRetourAvecErreur _error;
    private readonly IPersistanceReport _persistReport;
    public string MotCleCommentaire => PersistanceReport.cCOMMENTAIRE_VERSION1.Trim();

    public CommentaireReader()
    {
        _persistReport = FabriquePersistanceReport.Fabriquer();
    }
    public void AddError(string key)
    {
        if (!_errorAdresse.Contains(key))
            _errorAdresse.Add(key);
        // Clears the cache even when the key was already present, so the next GetAggregatedError
        // rebuilds from the current list.
        _error = null;
    }

    public IRetourAvecErreur GetAggregatedError()
    {
        if (_error != null)
            return _error;
        if (_errorAdresse.Count == 0)
            return _error = new RetourAvecErreur<string>(string.Empty, true, null, null, false, null);
        var errorTitle = Traduction.rs_LeProduitNePeutPasLireLeCommentaire;
        var errors = string.Join(Environment.NewLine, _errorAdresse);
        // The addresses are joined one per line, so failures at two cells give a two-line detail
        // under the translated title.
        return _error = new RetourAvecErreur<string>(errorTitle, errors);
    }

    public IRetourAvecErreur<IReportDeTableur> GetCommentaire(IMyRange range)
    {
        StructureTableau structureTableau = new StructureTableau();
        // The structure is filled in place from the comment text; on failure it is discarded and
        // null is returned with the load's error information.
        var retour = _persistReport.Charger(structureTableau, range.Commentaire);
        if (!retour.IsOperationReussie)
        {
            AddError(range.AdresseAbsolue);
        }
        
        return new RetourAvecErreur<StructureTableau>(retour.IsOperationReussie ? structureTableau : null, retour);
    }

    public bool IsCommentaireTelbeZa(IMyRange range)
    {
        return PersistanceReport.IsCommentaireTelbeZa(range.Commentaire);
    }

    public RetourAvecErreur<Tuple<GroupePersistantDico,bool>> CreerGroupeDicoDepuisCommentaire(IMyRange range, bool isChargerStructure = false)
    {
        var result = _persistReport.CreerGroupeDicoDepuisCommentaire(range.Commentaire, isChargerStructure);
        if (!result.IsOperationReussie)
        {
            AddError(range.AdresseAbsolue);
        }
        return result;
    }
}
