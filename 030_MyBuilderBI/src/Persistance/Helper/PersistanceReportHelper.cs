using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Persistance.Classe;
using MyBuilder.BI.Persistance.Fabrique;
using MyBuilder.BI.Persistance.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Helper;

namespace MyBuilder.BI.Persistance.Helper;

/// <summary>
/// Entry points for saving and loading reports as comment text, and for comparing two saved
/// definitions.
/// </summary>
public static class PersistanceReportHelper
{
    /// <summary>Keys of a report's model in its saved group, as the batch edit (ModificationParLotHelper) writes them.</summary>
    public const string NOM_PROPRIETE_ID_MODELE = "IdModele";
    public const string NOM_PROPRIETE_NOM_MODELE = "NomModele";

    #region Méthodes internes

    internal static IRetourAvecErreur Charger(StructureTableau structureTableau, string commentaire)
    {
        // A new persistence object is built for every load, as in every other method here.
        var pr = FabriquePersistanceReport.Fabriquer();
        return pr.Charger(structureTableau, commentaire);
    }

    internal static IRetourAvecErreur Charger(StructureGraphique structureGraphique, string commentaire)
    {
        var pr = FabriquePersistanceReport.Fabriquer();
        return pr.Charger(structureGraphique, commentaire);
    }
    #endregion

    #region Méthodes publiques

    /// <summary>
    /// Le chargement du report à partir de son commentaire
    /// </summary>
    public static IRetourAvecErreur ChargerReport(ReportBuilder report, string commentaire)
    {
        var pr = FabriquePersistanceReport.Fabriquer();
        return pr.Charger(report, commentaire);
    }
    /// <summary>
    /// Le Commentaire du report.
    /// </summary>
    public static string CommentaireReport(StructureTableau structureTableauCommentaire, ReportExecutableBase report)
    {
        var pr = FabriquePersistanceReport.Fabriquer();
        return pr.Enregistrer(structureTableauCommentaire, report);
    }

    /// <summary>
    /// RemovePropertySpecifique
    /// </summary>
    private static void RemovePropertySpecifique(GroupePersistantDico gp)
    {
#if AUTRE_VERSION_REPORT
        //IsFiltreUtilisateur
        if (gp.Contains(Persistance.Constante.Constante.STRINGISFILTREUTILISATEUR))
        {
            // Only the top-level keys of gp are removed; nested groups keep any copies of these
            // keys. Each key is checked with Contains first, so an absent key is skipped.
            gp.Remove(Persistance.Constante.Constante.STRINGISFILTREUTILISATEUR);
        }
        //Limite
        if (gp.Contains(Fabrique.ConstantePersistance.ConstanteReportBuilder.STRINGVERIFICATIONLIGNELIMITE))
        {
            gp.Remove(Fabrique.ConstantePersistance.ConstanteReportBuilder.STRINGVERIFICATIONLIGNELIMITE);
        }
        //TabStrip
        if (gp.Contains(Fabrique.ConstantePersistance.ConstanteReportBuilder.STRINGINDEXTABSTRIPSELECTED))
        {
            gp.Remove(Fabrique.ConstantePersistance.ConstanteReportBuilder.STRINGINDEXTABSTRIPSELECTED);
        }
        //PreSynthese 
        if (gp.Contains(Constante.Constante.STRINGPRESYNTHESEVARIABLE1))
        {
            gp.Remove(Constante.Constante.STRINGPRESYNTHESEVARIABLE1);
        }
        if (gp.Contains(Constante.Constante.STRINGPRESYNTHESEVARIABLE2))
        {
            gp.Remove(Constante.Constante.STRINGPRESYNTHESEVARIABLE2);
        }
        if (gp.Contains(Constante.Constante.STRINGPRESYNTHESELIBELLE))
        {
            gp.Remove(Constante.Constante.STRINGPRESYNTHESELIBELLE);
        }
        if (gp.Contains(Constante.Constante.STRINGTYPEPRESYNTHESE))
        {
            gp.Remove(Constante.Constante.STRINGTYPEPRESYNTHESE);
        }
        //DebutExport
        if (gp.Contains(Constante.Constante.STRINGDEBUTEXPORT))
        {
            gp.Remove(Constante.Constante.STRINGDEBUTEXPORT);
        }
        //FenetrePrincipaleIsMaximized
        if (gp.Contains(Constante.Constante.STRINGFENETREPRINCIPALEISMAXIMIZED))
        {
            gp.Remove(Constante.Constante.STRINGFENETREPRINCIPALEISMAXIMIZED);
        }
        //ModeleMultiReport
        if (gp.Contains(Constante.Constante.STRINGMODELEMULTIREPORT))
        {
            gp.Remove(Constante.Constante.STRINGMODELEMULTIREPORT);
        }
        //AfficheFormeGeometrique
        if (gp.Contains(Constante.Constante.STRINGAFFICHEFORMEGEOMETRIQUE))
        {
            gp.Remove(Constante.Constante.STRINGAFFICHEFORMEGEOMETRIQUE);
        }
        //Source
        if (gp.Contains(Fabrique.ConstantePersistance.ConstanteSourceBase.STRINGCHAINECONNEXION))
        {
            // Connection strings, the SQL command text and project initialisation are dropped, so
            // two reports that differ only in their source compare equal.
            gp.Remove(Fabrique.ConstantePersistance.ConstanteSourceBase.STRINGCHAINECONNEXION);
        }
        if (gp.Contains(Fabrique.ConstantePersistance.ConstanteSourceBase.STRINGCHAINECONNEXIONAVECMOT))
        {
            gp.Remove(Fabrique.ConstantePersistance.ConstanteSourceBase.STRINGCHAINECONNEXIONAVECMOT);
        }
        if (gp.Contains(Fabrique.ConstantePersistance.ConstanteProjetInitialiseur.STRINGCOMMANDETEXTSQL))
        {
            gp.Remove(Fabrique.ConstantePersistance.ConstanteProjetInitialiseur.STRINGCOMMANDETEXTSQL);
        }
        if (gp.Contains(Fabrique.ConstantePersistance.ConstanteProjetInitialiseur.STRINGINITIALISATIONPROJET))
        {
            gp.Remove(Fabrique.ConstantePersistance.ConstanteProjetInitialiseur.STRINGINITIALISATIONPROJET);
        }
        //CarteMonde
        if (gp.Contains(Fabrique.ConstantePersistance.ConstanteReportCarteMonde.STRINGFONDCARTE))
        {
            gp.Remove(Fabrique.ConstantePersistance.ConstanteReportCarteMonde.STRINGFONDCARTE);
        }
        //ModeFinAccueillant
        if (gp.Contains(Fabrique.ConstantePersistance.ConstanteReportCarteMonde.STRINGMODEFINACCUEILLANT))
        {
            gp.Remove(Fabrique.ConstantePersistance.ConstanteReportCarteMonde.STRINGMODEFINACCUEILLANT);
        }
        //HauteurFiltreParReportPanelAgrandi
        if (gp.Contains(Constante.Constante.STRINGHAUTEUR_FILTRE_PAR_REPORT_PANEL_AGRANDI))
        {
            gp.Remove(Constante.Constante.STRINGHAUTEUR_FILTRE_PAR_REPORT_PANEL_AGRANDI);
        }
        //TreeState
        if (gp.Contains(Constante.Constante.STRINGTREESTATE))
        {
            gp.Remove(Constante.Constante.STRINGTREESTATE);
        }
        //TypePremiereVueParReport
        if (gp.Contains(Constante.Constante.STRINGTYPEPREMIEREVUE))
        {
            gp.Remove(Constante.Constante.STRINGTYPEPREMIEREVUE);
        }
        //TypePremiereVueParReportUser
        if (gp.Contains(Constante.Constante.STRINGTYPEPREMIEREVUEUSER))
        {
            gp.Remove(Constante.Constante.STRINGTYPEPREMIEREVUEUSER);
        }
        //SystemeCentral
        if (gp.Contains(Constante.Constante.STRINGSYSTEMECENTRAL))
        {
            gp.Remove(Constante.Constante.STRINGSYSTEMECENTRAL);
        }
        //UUID
        if (gp.Contains(Constante.Constante.STRINGUUID))
        {
            gp.Remove(Constante.Constante.STRINGUUID);
        }
        //Webservice
        if (gp.Contains(Fabrique.ConstantePersistance.ConstanteSourceWebService.STRINGADRESSEBASE))
        {
            // Web service addresses, authentication, initialisation and the map display style are
            // dropped for the same reason.
            gp.Remove(Fabrique.ConstantePersistance.ConstanteSourceWebService.STRINGADRESSEBASE);
        }
        if (gp.Contains(Fabrique.ConstantePersistance.ConstanteSourceWebService.STRINGADRESSECOMPLEMENTQUERY))
        {
            gp.Remove(Fabrique.ConstantePersistance.ConstanteSourceWebService.STRINGADRESSECOMPLEMENTQUERY);
        }
        if (gp.Contains(Fabrique.ConstantePersistance.ConstanteSourceWebService.STRINGADRESSECOMPLEMENTSQL))
        {
            gp.Remove(Fabrique.ConstantePersistance.ConstanteSourceWebService.STRINGADRESSECOMPLEMENTSQL);
        }
        if (gp.Contains(Fabrique.ConstantePersistance.ConstanteSourceWebService.STRINGAUTHENTIFICATIONOUTLOOK365))
        {
            gp.Remove(Fabrique.ConstantePersistance.ConstanteSourceWebService.STRINGAUTHENTIFICATIONOUTLOOK365);
        }
        if (gp.Contains(Fabrique.ConstantePersistance.ConstanteSourceWebService.STRINGINITIALISATION))
        {
            gp.Remove(Fabrique.ConstantePersistance.ConstanteSourceWebService.STRINGINITIALISATION);
        }
        if (gp.Contains(Fabrique.ConstantePersistance.ConstanteProprieteCarteMonde.STRINGSTYLEREPRESENTATIONCARTE))
        {
            gp.Remove(Fabrique.ConstantePersistance.ConstanteProprieteCarteMonde.STRINGSTYLEREPRESENTATIONCARTE);
        }
#endif
    }

    /// <summary>
    /// IsCommentaireIdentique
    /// </summary>
    public static bool IsCommentaireIdentique(string commentaire1, string commentaire2)
    {
        // Both texts are parsed with the same persistence object before comparing.
        IPersistanceReport pf = FabriquePersistanceReport.Fabriquer();
        RetourAvecErreur<Tuple<GroupePersistantDico, bool>> retour1 = pf.CreerGroupeDicoDepuisCommentaire(commentaire1);
        RetourAvecErreur<Tuple<GroupePersistantDico, bool>> retour2 = pf.CreerGroupeDicoDepuisCommentaire(commentaire2);
        // Any parse failure gives false, even when the two strings are identical.
        if (!retour1.IsOperationReussie || !retour2.IsOperationReussie)
        {
            return false;
        }

        // Only the parsed group (Item1) is compared; the flag in Item2 is ignored.
        return IsCommentaireIdentique(pf, retour1.Retour.Item1, retour2.Retour.Item1);
    }

    /// <summary>
    /// IsCommentaireIdentique
    /// </summary>
    public static bool IsCommentaireIdentique(IPersistanceReport pf, GroupePersistantDico gp1, GroupePersistantDico gp2)
    {
        // The copies keep only dictionary groups, lists and properties; any other kind of entry is
        // dropped and so cannot affect the result.
        gp1 = CreerCopieGroupeSansSet(gp1);
        gp2 = CreerCopieGroupeSansSet(gp2);
        // Removal acts on the copies, so the caller's groups keep their keys.
        RemovePropertySpecifique(gp1);
        RemovePropertySpecifique(gp2);
        // Equality is by generated text, so two groups match exactly when GenererCommentaire
        // writes the same string for both.
        return pf.GenererCommentaire(gp1) == pf.GenererCommentaire(gp2);
    }


    /// <summary>
    /// Copie un Groupe sans les Set, afin de ne pas le modifier
    /// </summary>
    private static GroupePersistantDico CreerCopieGroupeSansSet(GroupePersistantDico gp1)
    {
        // The copy keeps the key and adds entries in the order the source enumerates them.
        var gp3 = new GroupePersistantDico(gp1.Cle);
        foreach (var dp in gp1)
        {
            var dp2 = CreerCopieGroupeSansSet(dp);
            // A null result is an entry kind that is not handled, and it is left out.
            if (dp2 != null)
            {
                gp3.Add(dp2);
            }
        }
        return gp3;
    }

    /// <summary>
    /// CreerCopieGroupeSansSet
    /// </summary>
    private static GroupePersistantList CreerCopieGroupeSansSet(GroupePersistantList gpl)
    {
        // Null items are dropped. The other items are kept as the same instances and are not
        // recursed into, so entries nested inside a list item stay as they are.
        var gpls = gpl.Select(x => x).Where(x => x != null).ToList();

        // Capacity is set to the filtered count, e.g. a list of 5 with 2 nulls gets capacity 3.
        var resultat = new GroupePersistantList(gpl.Cle, gpls.Count);
        resultat.AddRange(gpls);
        return resultat;
    }
    /// <summary>
    /// CreerCopieGroupeSansSet
    /// </summary>
    private static DonneePersistanteBase CreerCopieGroupeSansSet(DonneePersistanteBase dp)
    {
        switch (dp)
        {
            //DDP
            case GroupePersistantDico gpd:
                return CreerCopieGroupeSansSet(gpd);
            //ProprietePersistante
            case ProprietePersistanteBase pp:
                // Properties are returned as the same instance, not copied.
                return pp;
            //ListeDP 
            case GroupePersistantList gpl:
                return CreerCopieGroupeSansSet(gpl);
        }
        // Every other type returns null, and the caller skips it.
        return null;
    }

    #endregion
}
