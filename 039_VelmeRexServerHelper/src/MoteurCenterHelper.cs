/*
 * Keeps dashboard calculation engines (MoteurDashboard) in a shared memory cache, each under a
 * random numeric id, and gives callers static entry points to them. GetCalcul builds an engine for
 * a dashboard, stores it and returns its id. Every other public method looks that engine up by id,
 * makes one engine call, and turns the outcome into a RetourAvecCodeErreur. An id not found in the
 * cache gives code -20, or does nothing in the two Define setters. Engine failures become -26 when
 * flagged as remontee, -24 when flagged as a format or export exception, and -25 otherwise.
 */
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;
using VelmeRex.BI.Classe.DTO.Enum;
using VelmeRex.Engine.Interface;
using VelmeRex.Engine.Moteur;
using VelmeRex.Engine.Result;
using MyException.FW.Interface;
using MyIdentity.BI.Classe;
using MyIdentity.BI.Interface;
using MyKernel.BI.Enum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Securite.Classe;
using MyTranslation.FW;
using System.Security.Cryptography;

namespace VelmeRex.Server.Helper;

using Traduction = MyTranslation.FW.Traduction;

/// <summary>
/// The class holds no fields. All calculation state lives in the MemoryCacheMoteurDashboardHelper
/// cache, so every method except GetCalcul needs an id that GetCalcul handed out earlier.
/// </summary>
public static class MoteurCenterHelper
{
    #region Méthodes
    
    #region Publiques
    
    /// <summary>
    /// Passes the values for one condition to the cached engine. Nothing is returned, so with an
    /// unknown calculId the call does nothing and the caller cannot tell that the values were not
    /// applied.
    /// </summary>
    public static void DefineConditions(long calculId, string conditionId, List<object?> conditonValues)
    {
        if (!TryObtenirCalc(calculId, out var moteurDashboard))
        {
            return;
        }
        
        moteurDashboard.SetValeurCondition(conditionId, conditonValues);
    }
    
    /// <summary>
    /// Passes the master-detail values for a report to the cached engine, with the reinitialiser
    /// flag and the (Id, Valeur) pairs unchanged. Like DefineConditions, it silently does nothing
    /// when the id is not cached.
    /// </summary>
    public static void DefineMaitreDetail(long calculId, string reportId, bool reinitialiser, List<(string Id, string Valeur)> valeurs)
    {
        if (!TryObtenirCalc(calculId, out var moteurDashboard))
        {
            return;
        }
        
        moteurDashboard.SetValeurMaitreDetail(reportId, reinitialiser, valeurs);
    }
    
    /// <summary>
    /// Removes the engine from the cache. After this, every method here that is called with the
    /// same id takes its -20 branch.
    /// </summary>
    public static void DeleteCalcul(long calculId)
    {
        MemoryCacheMoteurDashboardHelper.GetInstance().Supprimer(new CleMemoryCacheMoteurDashboard(calculId));
    }
    
    /// <summary>
    /// On success the value is the engine's diagnostic text. On failure that diagnostic is still
    /// sent back as the value, and the engine's MessageErreur goes in the argument position that
    /// the -20 branch uses for its code.
    /// </summary>
    public static RetourAvecCodeErreur<string> EnregistrerAuditDashboard(long calculId, string tabName)
    {
        if (!TryObtenirCalc(calculId, out var moteurDashboard))
        {
            // The code is the class name plus a suffix, so it reads "MoteurCenterHelper-20". Every
            // method builds its codes the same way.
            const string codeErreur = $"{nameof(MoteurCenterHelper)}-20";
            return new RetourAvecCodeErreur<string>(string.Empty, false, codeErreur, Traduction.rs_ErreurCacheMoteur);
        }
        
        var result = moteurDashboard.EnregistrerAuditDashboard(tabName);
        // Uses the overload without a report id, as GetCalcul does, and not the per-report one
        // that the GetValeur methods use.
        var diagnostic = moteurDashboard.GetInfosDiagnostic();
        
        if (!result.IsOperationReussie)
        {
            return new RetourAvecCodeErreur<string>(diagnostic!, false, result.MessageErreur, null);
        }
        
        // Returns the plain string, which becomes a RetourAvecCodeErreur<string> through an
        // implicit conversion on that type. The tuple returns below rely on the same conversion.
        return diagnostic!;
    }

    /// <summary>
    /// The engine's Retour pairs the text result with a format-exception flag. There is no remontee
    /// flag here, so a failure can only map to -24 or -25.
    /// </summary>
    public static RetourAvecCodeErreur<(ResultText, string)> GetValeurTexte(long calculId, string reportId)
    {
        if (!TryObtenirCalc(calculId, out var moteurDashboard))
        {
            const string codeErreur = $"{nameof(MoteurCenterHelper)}-20";
            return new RetourAvecCodeErreur<(ResultText, string)>(codeErreur, Traduction.rs_ErreurCacheMoteur);
        }

        var result = moteurDashboard.GetValeurTexte(reportId);
        // The per-report diagnostic is read before success is checked, but it is only returned on
        // the success path.
        var diagnostic = moteurDashboard.GetInfosDiagnostic(reportId);
        
        if (!result.IsOperationReussie)
        {
            // On failure the result is discarded and only the flag is read to pick the code.
            var (_, isFormatException) = result.Retour;
            
            if (isFormatException)
            {
                // CodeErreurHelper.ToRetour turns the failed engine result into a failed
                // RetourAvecCodeErreur that carries the code given here.
                return CodeErreurHelper.ToRetour<(ResultText, string)>(result, $"{nameof(MoteurCenterHelper)}-24");
            }
            
            return CodeErreurHelper.ToRetour<(ResultText, string)>(result, $"{nameof(MoteurCenterHelper)}-25");
        }
        
        var (resultatText, _) = result.Retour;
        
        return (resultatText, diagnostic);
    }
    
    /// <summary>
    /// On success this also returns the engine found for the id, alongside the listing result and
    /// the diagnostic, so the caller can keep working with it.
    /// </summary>
    public static RetourAvecCodeErreur<(ResultEngine, string, MoteurDashboard)> GetValeurListing(long calculId, string reportId, bool isEmpty)
    {
        if (!TryObtenirCalc(calculId, out var moteurDashboard))
        {
            const string codeErreur = $"{nameof(MoteurCenterHelper)}-20";
            return new RetourAvecCodeErreur<(ResultEngine, string, MoteurDashboard)>(codeErreur, Traduction.rs_ErreurCacheMoteur);
        }
        
        var result = moteurDashboard.GetValeurListing(reportId, isEmpty);
        var diagnostic = moteurDashboard.GetInfosDiagnostic(reportId);
        
        if (!result.IsOperationReussie)
        {
            // The flags are tested in a fixed order. If a failure carries both isRemontee and
            // isFormatException, the result is -26, because remontee wins. Only when neither flag
            // is set does the code fall through to -25.
            var (_, isFormatException, isRemontee) = result.Retour;
            
            if (isRemontee)
            {
                return CodeErreurHelper.ToRetour<(ResultEngine, string, MoteurDashboard)>(result, $"{nameof(MoteurCenterHelper)}-26");
            }
            
            if (isFormatException)
            {
                return CodeErreurHelper.ToRetour<(ResultEngine, string, MoteurDashboard)>(result, $"{nameof(MoteurCenterHelper)}-24");
            }
            
            return CodeErreurHelper.ToRetour<(ResultEngine, string, MoteurDashboard)>(result, $"{nameof(MoteurCenterHelper)}-25");
        }
        
        var (resultatEngine, _, _) = result.Retour;
        
        return (resultatEngine, diagnostic, moteurDashboard);
    }

    
    /// <summary>
    /// Works like GetValeurListing, but isEmpty is passed to the engine by ref. Any change the
    /// engine makes to it stays inside this method and reaches neither the caller nor the returned
    /// tuple.
    /// </summary>
    public static RetourAvecCodeErreur<(ResultEngine, string, MoteurDashboard)> GetValeurTableauCroise(long calculId, string reportId, bool isEmpty)
    {
        if (!TryObtenirCalc(calculId, out var moteurDashboard))
        {
            const string codeErrueur = $"{nameof(MoteurCenterHelper)}-20";
            return new RetourAvecCodeErreur<(ResultEngine, string, MoteurDashboard)>(codeErrueur, Traduction.rs_ErreurCacheMoteur);
        }
        
        var result = moteurDashboard.GetValeurTableauCroise(reportId, ref isEmpty);
        var diagnostic = moteurDashboard.GetInfosDiagnostic(reportId);
        
        if (!result.IsOperationReussie)
        {
            // Uses the same precedence as the other GetValeur methods: remontee, then format
            // exception, then the -25 default.
            var (_, isFormatException, isRemontee) = result.Retour;
            
            if (isRemontee)
            {
                return CodeErreurHelper.ToRetour<(ResultEngine, string, MoteurDashboard)>(result, $"{nameof(MoteurCenterHelper)}-26");
            }
            
            if (isFormatException)
            {
                return CodeErreurHelper.ToRetour<(ResultEngine, string, MoteurDashboard)>(result, $"{nameof(MoteurCenterHelper)}-24");
            }
            
            return CodeErreurHelper.ToRetour<(ResultEngine, string, MoteurDashboard)>(result, $"{nameof(MoteurCenterHelper)}-25");
        }
        
        var (resultatEngine, _, _) = result.Retour;
        
        return (resultatEngine, diagnostic, moteurDashboard);
    }
    
    /// <summary>
    /// Gives the map result and the diagnostic, but does not return the engine, unlike listing,
    /// pivot table and chart.
    /// </summary>
    public static RetourAvecCodeErreur<(ResultMap, string)> GetValeurCarto(long calculId, string reportId, bool isEmpty)
    {
        if (!TryObtenirCalc(calculId, out var moteurDashboard))
        {
            const string codeErrueur = $"{nameof(MoteurCenterHelper)}-20";
            return new RetourAvecCodeErreur<(ResultMap, string)>(codeErrueur, Traduction.rs_ErreurCacheMoteur);
        }
        
        var result = moteurDashboard.GetValeurCarto(reportId, isEmpty);
        var diagnostic = moteurDashboard.GetInfosDiagnostic(reportId);
        
        if (!result.IsOperationReussie)
        {
            // Uses the same three-way mapping. The first tuple element, the map result, is ignored
            // on failure.
            var (_, isFormatException, isRemontee) = result.Retour;
            
            if (isRemontee)
            {
                return CodeErreurHelper.ToRetour<(ResultMap, string)>(result, $"{nameof(MoteurCenterHelper)}-26");
            }
            
            if (isFormatException)
            {
                return CodeErreurHelper.ToRetour<(ResultMap, string)>(result, $"{nameof(MoteurCenterHelper)}-24");
            }
            
            return CodeErreurHelper.ToRetour<(ResultMap, string)>(result, $"{nameof(MoteurCenterHelper)}-25");
        }
        
        var (resultatMap, _, _) = result.Retour;
        
        return (resultatMap, diagnostic);
    }
    
    /// <summary>
    /// The engine's Retour has five elements: report, default value, optional-type flag, then the
    /// format and remontee flags. Only the first three, plus the diagnostic, reach the caller on
    /// success.
    /// </summary>
    public static RetourAvecCodeErreur<(ReportCenter, object, bool, string)> GetValeurParDefautCondition(long calculId, string reportId)
    {
        if (!TryObtenirCalc(calculId, out var moteurDashboard))
        {
            const string codeErreur = $"{nameof(MoteurCenterHelper)}-20";
            return new RetourAvecCodeErreur<(ReportCenter, object, bool, string)>(codeErreur, Traduction.rs_ErreurCacheMoteur);
        }
        
        var result = moteurDashboard.GetValeurParDefautCondition(reportId);
        var diagnostic = moteurDashboard.GetInfosDiagnostic(reportId);
        
        if (!result.IsOperationReussie)
        {
            // The first three elements are discarded. Only the two trailing flags decide between
            // -26, -24 and -25.
            var (_, _, _, isFormatException, isRemontee) = result.Retour;
            
            if (isRemontee)
            {
                return CodeErreurHelper.ToRetour<(ReportCenter, object, bool, string)>(result, $"{nameof(MoteurCenterHelper)}-26");
            }
            
            if (isFormatException)
            {
                return CodeErreurHelper.ToRetour<(ReportCenter, object, bool, string)>(result, $"{nameof(MoteurCenterHelper)}-24");
            }
            
            return CodeErreurHelper.ToRetour<(ReportCenter, object, bool, string)>(result, $"{nameof(MoteurCenterHelper)}-25");
        }
        
        var (reportCenter, valeur, isTypeOptionnel, _, _) = result.Retour;
        
        return (reportCenter, valeur, isTypeOptionnel, diagnostic);
    }
    
    /// <summary>
    /// The recherche text is passed to the engine unchanged. The matching records come back as an
    /// IEnumerable, together with the report, the diagnostic and the engine.
    /// </summary>
    public static RetourAvecCodeErreur<(ReportCenter, IEnumerable<MyKernel.BI.Execution.Classe.Enregistrement>, string, MoteurDashboard)> GetValeurCondition(long calculId,
        string reportId, string recherche)
    {
        if (!TryObtenirCalc(calculId, out var moteurDashboard))
        {
            const string codeErreur = $"{nameof(MoteurCenterHelper)}-20";
            return new RetourAvecCodeErreur<(ReportCenter, IEnumerable<MyKernel.BI.Execution.Classe.Enregistrement>, string, MoteurDashboard)>(codeErreur, Traduction.rs_ErreurCacheMoteur);
        }
        
        var result = moteurDashboard.GetValeurCondition(reportId, recherche);
        var diagnostic = moteurDashboard.GetInfosDiagnostic(reportId);
        
        if (!result.IsOperationReussie)
        {
            // The four-element Retour ends with the format and remontee flags, tested in the same
            // order as elsewhere.
            var (_, _, isFormatException, isRemontee) = result.Retour;
            
            if (isRemontee)
            {
                return CodeErreurHelper.ToRetour<(ReportCenter, IEnumerable<MyKernel.BI.Execution.Classe.Enregistrement>, string, MoteurDashboard)>(result, $"{nameof(MoteurCenterHelper)}-26");
            }
            
            if (isFormatException)
            {
                return CodeErreurHelper.ToRetour<(ReportCenter, IEnumerable<MyKernel.BI.Execution.Classe.Enregistrement>, string, MoteurDashboard)>(result, $"{nameof(MoteurCenterHelper)}-24");
            }
            
            return CodeErreurHelper.ToRetour<(ReportCenter, IEnumerable<MyKernel.BI.Execution.Classe.Enregistrement>, string, MoteurDashboard)>(result, $"{nameof(MoteurCenterHelper)}-25");
        }
        
        var (reportCenter, enregistrements, _, _) = result.Retour;
        
        return (reportCenter, enregistrements, diagnostic, moteurDashboard);
    }
    
    /// <summary>
    /// Returns the KPI result and the diagnostic only. The isEmpty flag is passed through by value.
    /// </summary>
    public static RetourAvecCodeErreur<(ResultEngineKPI, string)> GetValeurKPI(long calculId, string reportId, bool isEmpty)
    {
        if (!TryObtenirCalc(calculId, out var moteurDashboard))
        {
            const string codeErrueur = $"{nameof(MoteurCenterHelper)}-20";
            return new RetourAvecCodeErreur<(ResultEngineKPI, string)>(codeErrueur, Traduction.rs_ErreurCacheMoteur);
        }
        
        var result = moteurDashboard.GetValeurKPI(reportId, isEmpty);
        var diagnostic = moteurDashboard.GetInfosDiagnostic(reportId);
        
        if (!result.IsOperationReussie)
        {
            var (_, isFormatException, isRemontee) = result.Retour;
            
            if (isRemontee)
            {
                return CodeErreurHelper.ToRetour<(ResultEngineKPI, string)>(result, $"{nameof(MoteurCenterHelper)}-26");
            }
            
            if (isFormatException)
            {
                return CodeErreurHelper.ToRetour<(ResultEngineKPI, string)>(result, $"{nameof(MoteurCenterHelper)}-24");
            }
            
            return CodeErreurHelper.ToRetour<(ResultEngineKPI, string)>(result, $"{nameof(MoteurCenterHelper)}-25");
        }
        
        var (resultatKPI, _, _) = result.Retour;
        
        return (resultatKPI, diagnostic);
    }
    
    /// <summary>
    /// Delegates to the engine's GetValeurChart. Like listing and pivot table, it also returns the
    /// engine on success.
    /// </summary>
    public static RetourAvecCodeErreur<(ResultEngine, string, MoteurDashboard)> GetValeurReportChart(long calculId, string reportId, bool isEmpty)
    {
        if (!TryObtenirCalc(calculId, out var moteurDashboard))
        {
            const string codeErreur = $"{nameof(MoteurCenterHelper)}-20";
            return new RetourAvecCodeErreur<(ResultEngine, string, MoteurDashboard)>(codeErreur, Traduction.rs_ErreurCacheMoteur);
        }
        
        var result = moteurDashboard.GetValeurChart(reportId, isEmpty);
        var diagnostic = moteurDashboard.GetInfosDiagnostic(reportId);
        
        if (!result.IsOperationReussie)
        {
            var (_, isFormatException, isRemontee) = result.Retour;
            
            if (isRemontee)
            {
                return CodeErreurHelper.ToRetour<(ResultEngine, string, MoteurDashboard)>(result, $"{nameof(MoteurCenterHelper)}-26");
            }
            
            if (isFormatException)
            {
                return CodeErreurHelper.ToRetour<(ResultEngine, string, MoteurDashboard)>(result, $"{nameof(MoteurCenterHelper)}-24");
            }
            
            return CodeErreurHelper.ToRetour<(ResultEngine, string, MoteurDashboard)>(result, $"{nameof(MoteurCenterHelper)}-25");
        }
        
        var (resultatChart, _, _) = result.Retour;
        
        return (resultatChart, diagnostic, moteurDashboard);
    }
    
    /// <summary>
    /// Does not read a diagnostic. The memory limit passed here is given to this export only,
    /// separate from the limit the engine received in GetCalcul.
    /// </summary>
    public static RetourAvecCodeErreur<(byte[], string, string)> ExportReport(long calculId, string reportId, EnumTypeExport format, int maxAllowedMemory)
    {
        if (!TryObtenirCalc(calculId, out var moteurDashboard))
        {
            const string codeErreur = $"{nameof(MoteurCenterHelper)}-20";
            return new RetourAvecCodeErreur<(byte[], string, string)>(codeErreur, Traduction.rs_ErreurCacheMoteur);
        }
        
        var result = moteurDashboard.ExporterReport(reportId, format, maxAllowedMemory);
        // The Retour is taken apart before success is checked. On failure only isExportException
        // is used, which picks -24; any other failure gives -25.
        var (fichier, extension, nomFichier, isExportException) = result.Retour;

        if (!result.IsOperationReussie)
        {
            if (isExportException)
            {
                return CodeErreurHelper.ToRetour<(byte[], string, string)>(result, $"{nameof(MoteurCenterHelper)}-24");
            }
            
            return CodeErreurHelper.ToRetour<(byte[], string, string)>(result, $"{nameof(MoteurCenterHelper)}-25");
        }
        
        // Returns the file bytes, the extension and the file name in that order. The export flag
        // is dropped.
        return (fichier, extension, nomFichier);
    }
    
    /// <summary>
    /// Returns only the generated comment text, with no diagnostic. A failure maps to -24 or -25
    /// according to the format flag.
    /// </summary>
    public static RetourAvecCodeErreur<string> GenererCommentairePourBuilder(long calculId, string reportId)
    {
        if (!TryObtenirCalc(calculId, out var moteurDashboard))
        {
            const string codeErreur = $"{nameof(MoteurCenterHelper)}-20";
            return new RetourAvecCodeErreur<string>(codeErreur, Traduction.rs_ErreurCacheMoteur);
        }
        
        var result = moteurDashboard.GenererCommentairePourBuilder(reportId);
        
        if (!result.IsOperationReussie)
        {
            var (_, isFormatException) = result.Retour;
            
            if (isFormatException)
            {
                return CodeErreurHelper.ToRetour<string>(result, $"{nameof(MoteurCenterHelper)}-24");
            }
            
            return CodeErreurHelper.ToRetour<string>(result, $"{nameof(MoteurCenterHelper)}-25");
        }
        
        var (commentaire, _) = result.Retour;
        
        return commentaire;
    }
    
    /// <summary>
    /// Computes a round of the calculation (MoteurDashboard.ExecuterRound) under its id. A failed round gives -25.
    /// </summary>
    public static RetourAvecCodeErreur<ResultatRound> ExecuterRound(long calculId, string onglet, string reportId, string conditionId, bool conditionsParDefaut, bool telecharger)
    {
        if (!TryObtenirCalc(calculId, out var moteurDashboard))
        {
            const string codeErreur = $"{nameof(MoteurCenterHelper)}-20";
            return new RetourAvecCodeErreur<ResultatRound>(codeErreur, Traduction.rs_ErreurCacheMoteur);
        }

        var result = moteurDashboard.ExecuterRound(onglet, reportId, conditionId, conditionsParDefaut, telecharger);
        // No flags are inspected here. Any failure that TryGetRetour reports maps straight to -25.
        if (!result.TryGetRetour(out var round))
        {
            return CodeErreurHelper.ToRetour<ResultatRound>(result, $"{nameof(MoteurCenterHelper)}-25");
        }

        return round;
    }

    /// <summary>
    /// This is the only method that creates an engine instead of looking one up. It is the required
    /// first call before any other method here can find an engine.
    /// </summary>
    public static RetourAvecCodeErreur<(CalculIdDTO calculIdDto, string)> GetCalcul(ProjetPage projet, Utilisateur utilisateur,
        PersistanceMySystemClientLecture persistanceMySystemClientLecture, string idDashboard, bool isEmbedded, IReadOnlyList<IAuthLicencePermissions> extensionsClaims,
        string? dashboardEmbeddedId, int maxAllowedMemory)
    {
        var retourDashboard = ProjetDashboardHelper.GetDashboardById(projet, utilisateur, isEmbedded, idDashboard, dashboardEmbeddedId);
        
        // A failure from GetDashboardById is forwarded through the copy constructor, so the caller
        // sees that helper's own code and not one of this class's codes.
        if (!retourDashboard.TryGetRetour(out var dashboard))
        {
            return new RetourAvecCodeErreur<(CalculIdDTO, string)>(retourDashboard);
        }
        
        // The user, the project's GestionUtilisateurs, the persistence reader, the claims and the
        // memory limit are fixed on the engine here. Every later call made with the returned id
        // uses them.
        var moteurDashboard = new MoteurDashboard(dashboard, projet.GestionUtilisateurs, utilisateur, isEmbedded, persistanceMySystemClientLecture, extensionsClaims, maxAllowedMemory);
        // The id is drawn before the engine is cached, so the collision check in GenererCalculId
        // only looks at engines already in the cache.
        var nouveauCalculId = GenererCalculId();
        // The id goes back to the client as a string inside the DTO. The other methods take it
        // back as a long.
        var calculId = nouveauCalculId.ToString();
        MemoryCacheMoteurDashboardHelper.AddToMemoryCache(new CleMemoryCacheMoteurDashboard(nouveauCalculId), moteurDashboard);
        // Reads the engine-wide diagnostic, with no report id, right after the engine is created.
        var diagnostic = moteurDashboard.GetInfosDiagnostic();
        
        return (new CalculIdDTO { CalculId = calculId }, diagnostic);
    }
    
    #endregion

    #region Privées

    /// <summary>
    /// Wraps the cache lookup with a key built from the id. The out value is marked with the
    /// null-forgiving operator, so callers use it only when this returns true, as every caller here
    /// does.
    /// </summary>
    private static bool TryObtenirCalc(long calculId, out MoteurDashboard result)
    {
        return MemoryCacheMoteurDashboardHelper.GetInstance().TryGetValue(new CleMemoryCacheMoteurDashboard(calculId), out result!);
    }

    /// <summary>
    /// Draws random ids until one is non-zero and not already cached. Each result lies between 1
    /// and long.MaxValue.
    /// </summary>
    private static long GenererCalculId()
    {
        long calculId;
        
        do
        {
            // Eight bytes from RandomNumberGenerator are read as a long in machine byte order,
            // then masked to clear the sign bit. For example, bytes giving -5 (0xFFFFFFFFFFFFFFFB)
            // become 0x7FFFFFFFFFFFFFFB, which is 9223372036854775803. This keeps every id
            // non-negative.
            calculId = BitConverter.ToInt64(RandomNumberGenerator.GetBytes(sizeof(long))) & long.MaxValue;
        }
        while (calculId == 0 || TryObtenirCalc(calculId, out _));
        
        return calculId;
    }

    #endregion

    #endregion
}
