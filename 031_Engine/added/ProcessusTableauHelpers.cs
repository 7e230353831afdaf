#pragma warning disable
using System;
using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Interface;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Moteur;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur;
using MyKernel.Engine.Moteur.Classe;
using MyTableur.FW.FW.Classe;
using MyTranslation.FW;

// Pièces du calcul d'un report que ProcessusTableau appelle :
// les filtres de l'exécution, la lecture des enregistrements par la couche de requête du noyau (063/064),
// leur répartition par valeur de rupture et la construction du tableau de chaque groupe.

/// <summary>
/// Les filtres où d'une exécution : ceux du modèle (droits de l'utilisateur) et du report, ou, sans utilisateur, les
/// seuls filtres actifs du report (la lecture applique le premier, qui les contient déjà).
/// </summary>
internal static class FiltreDelegates
{
    internal static FiltreGroupe GetFiltreWherePourExecution(ReportExecutableBase report, GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur)
    {
        return report.GetFiltreWherePourExecutionAPlat(true, gestionUtilisateurs, utilisateur);
    }

    internal static FiltreGroupe GetFiltreWherePourExecution(ReportExecutableBase report)
    {
        FiltreGroupe filtre = new FiltreGroupe(Guid.NewGuid().ToString(), null);
        filtre.Liste.AddRange(report.FiltreWhere.Enumerer().OfType<Filtre>().Where(x => x.IsActif));
        return filtre;
    }
}

/// <summary>
/// La lecture des enregistrements d'un report : ses champs (GetChampsReport, l'ordre des valeurs d'un enregistrement)
/// lus dans la source de son modèle par le générateur d'enregistrements du noyau, le filtre où appliqué, puis répartis
/// par valeur de leurs champs de rupture, dans l'ordre où chaque valeur paraît.
/// </summary>
internal static class RequeteHelper
{
    internal static RetourAvecErreur<IReadOnlyList<RuptureGroup>> EffectuerRequetes(ReportExecutableBase report, FiltreGroupe filtreWhere, FiltreGroupe filtreWhereEnregistrement, RecuperateurValeurs recuperateur, GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur, IdentifiantConnexion identifiantConnexion, Func<bool> isAnnule, int maxAllowedMemory, bool isZoneVideDonneAll, Audit audit, AuditParametres auditParametres, bool isAutoriserTableur)
    {
        List<ChampReport> champsReport = report.GetChampsReport(true, true, true);
        Modele modele = report.Modele as Modele;
        ConnexionBaseDeDonnee connexion = modele?.GetConnexionBaseDeDonneeModele(EnumTypeExecution.Report);
        if (connexion == null)
            return new RetourAvecErreur<IReadOnlyList<RuptureGroup>>(string.Format(Traduction.rs_LaConnexionNEstPasConfiguree, connexion?.Nom));

        var champs = new List<IFormuleExecutionBI<Champ>>();
        foreach (ChampReport champ in champsReport)
        {
            var retourFormule = GenererFormule(champ, report, modele, isAutoriserTableur, connexion.IsTraductionFonctionSQL);
            if (!retourFormule.IsOperationReussie)
                return retourFormule.ToRetour<IReadOnlyList<RuptureGroup>>();
            champs.Add(retourFormule.Retour);
        }

        var retour = GenerateurListeEnregistrementKernel.GenererListeEnregistrementModeleSimple(modele, connexion, connexion.BaseDeDonnees.FirstOrDefault(), champs, null, filtreWhere, null, false, null, false, null, false, false, false, EnumTypeExecution.Report, isAnnule);
        if (!retour.IsOperationReussie)
            return retour.ToRetour<IReadOnlyList<RuptureGroup>>();

        var enregistrements = new List<Enregistrement>();
        foreach (RetourAvecListErreur<Enregistrement> ligne in retour.Retour)
        {
            if (isAnnule())
                return RetourAvecErreurHelper.CreateAnnuled<IReadOnlyList<RuptureGroup>>();
            if (!ligne.IsOperationReussie)
                return ligne.ToRetour<IReadOnlyList<RuptureGroup>>();
            enregistrements.Add(ligne.Retour);
        }

        int[] indexRuptures = report.ChampRuptures.Select(x => champsReport.IndexOf(x)).Where(x => x >= 0).ToArray();
        var groupes = new List<RuptureGroup>();
        foreach (var groupe in enregistrements.GroupBy(e => new RecordKey(indexRuptures.Select(i => e[i]).ToArray()), new RowKeyComparer()))
            groupes.Add(new RuptureGroup(groupe.ToList(), ValeurRupture.Create(groupe.Key.Values), true));
        return new RetourAvecErreur<IReadOnlyList<RuptureGroup>>(groupes);
    }

    /// <summary>
    /// La formule d'exécution d'un champ du report, comme Champ.GenererFormule la fait, ses champs cherchés dans le
    /// report, puis dans son modèle et les tables du modèle (le report seul ne fournit que ses propres champs) ; elle
    /// reste en cache sur le champ avec son mode de calcul, que le noyau choisit (SQL, interne ou tableur).
    /// </summary>
    internal static IRetourAvecErreur<ChampFormuleExecutionBI<Champ>> GenererFormule(ChampReport champ, ReportExecutableBase report, Modele modele, bool isAutoriserTableur, bool isTraductionFonctionSQL)
    {
        var interpretation = Interpreteur.Interpreter(champ.TexteFormule, true, new ContainerGenerateurIdentifiantChamp(new IChampOwner[] { report, modele }.Concat(modele.Tables).ToArray()), null, null, null, null);
        if (!interpretation.IsOperationReussie)
            return interpretation.ToRetour<ChampFormuleExecutionBI<Champ>>();
        champ.FormuleTelbeZa = interpretation.Retour;
        champ.Calcul = ExecutionHelper.DetermineTypeCalcul(champ, champ.FormuleTelbeZa, isAutoriserTableur, true, modele, isTraductionFonctionSQL, EnumTypeExecution.Report);
        return RetourAvecErreurHelper.Create(new ChampFormuleExecutionBI<Champ>(champ, champ.FormuleTelbeZa, champ.Agregation, champ.Calcul));
    }
}

/// <summary>
/// Les enregistrements d'un groupe de rupture, tels que le tableau les présente ; un groupe vide n'en a aucun.
/// </summary>
internal readonly partial struct RuptureGroup
{
    internal IReadOnlyList<Enregistrement> EnregistrementsPourPresentation => records;

    internal bool IsVide() => records == null || records.Count == 0;
}

/// <summary>
/// Le tableau d'un groupe de rupture : un listing garde ses enregistrements ; un tableau croisé range ses
/// enregistrements en groupes, en ligne puis en colonne, un niveau par champ (GetGroupe), et fait une cellule par
/// couple (groupe de ligne, groupe de colonne), vide quand le couple n'a pas d'enregistrement, à chaque profondeur, ses
/// indicateurs agrégés par le moteur d'agrégation du noyau : la cellule totale (0, 0), ses cellules filles en ligne (un
/// niveau de ligne de plus) et en colonne (un de colonne de plus), une même cellule atteinte par les deux axes.
/// </summary>
internal static partial class GroupRecords
{
    internal static RetourAvecErreur<(List<MyGroupe>, List<MyGroupe>)> GetGroupe(ReportExecutableBase report, IReadOnlyList<Enregistrement> enregistrements, bool isViderReport, Func<bool> isAnnule)
    {
        List<ChampReport> champs = report.GetChampsReport(true, true, true);
        IReadOnlyList<Enregistrement> source = isViderReport ? new List<Enregistrement>() : enregistrements;
        List<MyGroupe> lignes = Grouper(source, report.ChampLignes.Select(x => champs.IndexOf(x)).Where(x => x >= 0).ToList(), 0);
        if (isAnnule())
            return RetourAvecErreurHelper.CreateAnnuled<(List<MyGroupe>, List<MyGroupe>)>();
        List<MyGroupe> colonnes = Grouper(source, report.ChampColonnes.Select(x => champs.IndexOf(x)).Where(x => x >= 0).ToList(), 0);
        return new RetourAvecErreur<(List<MyGroupe>, List<MyGroupe>)>((lignes, colonnes));
    }

    /// <summary>
    /// Un groupe par valeur du champ de ce niveau, dans l'ordre où elle paraît, ses sous-groupes au niveau suivant ;
    /// null sans champ sur l'axe.
    /// </summary>
    private static List<MyGroupe> Grouper(IReadOnlyList<Enregistrement> enregistrements, IReadOnlyList<int> index, int niveau)
    {
        if (index.Count == 0)
            return null;
        var groupes = new List<MyGroupe>();
        foreach (var valeur in enregistrements.GroupBy(e => e[index[niveau]]))
        {
            List<Enregistrement> membres = valeur.ToList();
            groupes.Add(niveau + 1 < index.Count
                ? new MyGroupe(Grouper(membres, index, niveau + 1), membres[0], niveau)
                : new MyGroupe(membres, membres[0], niveau));
        }
        return groupes;
    }

    internal static RetourAvecErreur<Tableau> GetTableauTableur(ReportExecutableBase report, IRowSource source, bool isViderReport, Func<bool> isAnnule, bool isZoom, RecuperateurValeurs recuperateur)
    {
        RuptureGroup groupe = (RuptureGroup)source;
        IEnumerable<Enregistrement> enregistrements = isViderReport ? Enumerable.Empty<Enregistrement>() : groupe.EnregistrementsPourPresentation;
        if (isAnnule())
            return RetourAvecErreurHelper.CreateAnnuled<Tableau>();
        return new RetourAvecErreur<Tableau>(new Tableau(enregistrements, report.TypeReport, groupe.GetKey()));
    }

    /// <summary>
    /// Le tableau d'une carte : ses enregistrements rangés par ses champs de ligne (les lieux), ses indicateurs agrégés
    /// dans chaque cellule de ligne, comme un tableau croisé sans colonne. Les propriétés de la jauge sont celles du
    /// graphique, que le tableau ne porte pas.
    /// </summary>
    internal static RetourAvecErreur<Tableau> GetTableauTableur(ReportExecutableBase report, IRowSource source, ProprieteJauge proprieteJauge, Func<bool> isAnnule)
    {
        RetourAvecErreur<(List<MyGroupe>, List<MyGroupe>)> groupes = GetGroupe(report, ((RuptureGroup)source).EnregistrementsPourPresentation, false, isAnnule);
        if (!groupes.IsOperationReussie)
            return groupes.ToRetour<Tableau>();
        return GetTableauTableur(groupes.Retour.Item1, groupes.Retour.Item2, report, source, isAnnule, false, null);
    }

    internal static RetourAvecErreur<Tableau> GetTableauTableur(List<MyGroupe> groupesLigne, List<MyGroupe> groupesColonne, ReportExecutableBase report, IRowSource source, Func<bool> isAnnule, bool isZoom, RecuperateurValeurs recuperateur)
    {
        RuptureGroup groupe = (RuptureGroup)source;
        List<ChampReport> champs = report.GetChampsReport(true, true, true);
        IReadOnlyCollection<IMyIndex<ICalculExecution>> indicateurs = report.ChampIndicateurs
            .Where(x => champs.Contains(x)).Select(x => (IMyIndex<ICalculExecution>)new MyIndexItem<ICalculExecution>(new ChampFormuleExecutionBI<Champ>(x, x.FormuleTelbeZa, x.Agregation, x.Calcul), champs.IndexOf(x))).ToList();
        var cellules = new Dictionary<(MyGroupe, MyGroupe), Cellule>();
        List<ChampReport> champsLigne = report.ChampLignes.Where(champs.Contains).ToList(), champsColonne = report.ChampColonnes.Where(champs.Contains).ToList();

        Cellule Creer(MyGroupe ligne, int profondeurLigne, MyGroupe colonne, int profondeurColonne, IReadOnlyList<Enregistrement> enregistrements)
        {
            if (cellules.TryGetValue((ligne, colonne), out Cellule existante))
                return existante;
            // une combinaison sans enregistrement : ses indicateurs vides, les valeurs de sa ligne et de sa colonne pour les en-têtes
            var enregistrement = new Enregistrement(enregistrements.Count > 0 || ligne == null
                ? MoteurAgregation.AgregerGeneric(enregistrements, indicateurs, champs.Count, false, e => e.GetEnregistrementsEnfants(), (e, i) => e.GetIsDupliqued(i))
                : champs.Select((champ, i) => champsLigne.Contains(champ) ? ligne.Key[i] : champsColonne.Contains(champ) ? colonne.Key[i] : null).ToArray());
            enregistrement.SetDetailsAgregation(enregistrements);
            var cellule = new Cellule(report.TypeReport, enregistrement, profondeurLigne, profondeurColonne, ligne, colonne);
            cellule.ChampReport = profondeurLigne > 0 ? champsLigne[profondeurLigne - 1] : profondeurColonne > 0 ? champsColonne[profondeurColonne - 1] : null;
            cellules[(ligne, colonne)] = cellule;
            foreach (MyGroupe fille in (ligne == null ? groupesLigne : ligne.Groupes) ?? Enumerable.Empty<MyGroupe>())
                cellule.AddCell(true, Creer(fille, profondeurLigne + 1, colonne, profondeurColonne, Communs(enregistrements, fille)));
            foreach (MyGroupe fille in (colonne == null ? groupesColonne : colonne.Groupes) ?? Enumerable.Empty<MyGroupe>())
                cellule.AddCell(false, Creer(ligne, profondeurLigne, fille, profondeurColonne + 1, Communs(enregistrements, fille)));
            return cellule;
        }

        Cellule totale = Creer(null, 0, null, 0, groupe.EnregistrementsPourPresentation);
        if (isAnnule())
            return RetourAvecErreurHelper.CreateAnnuled<Tableau>();
        var tableau = new Tableau(totale, groupe.GetKey());
        AttacherTotaux(report, tableau, champs, champsLigne, champsColonne, isAnnule);
        return new RetourAvecErreur<Tableau>(tableau);
    }

    /// <summary>
    /// Les totaux du tableau croisé : une cellule qui a des cellules filles sur un axe porte, à la profondeur 0, les
    /// totaux du report sur cet axe (en ligne : la ligne de total sous chaque colonne), plus bas les sous-totaux du
    /// champ de ses filles, rangés parmi ses totaux de l'autre axe, celui où la mise en forme les étale (une ligne de
    /// total parmi les totaux en colonne de la cellule) ; le moteur des totaux les calcule sur les cellules de détail,
    /// ceux qu'il recalcule sur la source restent vides, puis écrit leur libellé à la place du champ de la cellule.
    /// </summary>
    private static void AttacherTotaux(ReportExecutableBase report, Tableau tableau, List<ChampReport> champs, List<ChampReport> champsLigne, List<ChampReport> champsColonne, Func<bool> isAnnule)
    {
        static void Attacher(Cellule cellule, bool isLigne, int profondeur, List<ChampReport> champsAxe, IReadOnlyList<IReadOnlyTotal> totaux)
        {
            if ((isLigne ? cellule.CelluleLigne : cellule.CelluleColonne)?.Count > 0 && profondeur < champsAxe.Count)
                foreach (IReadOnlyTotal total in profondeur == 0 ? totaux : ((IChampSousTotal)champsAxe[profondeur]).ReadOnlyTotauxMoteur)
                {
                    cellule.AddTotal(!isLigne, total, EqualityComparerTotal.Instance);
                    // le total part de l'agrégat de la cellule : un indicateur lu tel quel dans sa source
                    // (EnumCalcul.Aucun), que le moteur des totaux laisse, y a son total
                    cellule.AddTotalRecord(total, new Enregistrement(cellule.Enregistrement));
                }
        }

        foreach (Cellule cellule in tableau.GetCellsWithTotal().Distinct(ReferenceEqualityComparer.Instance).Cast<Cellule>())
        {
            Attacher(cellule, true, cellule.ProfondeurLigne, champsLigne, report.GetTotauxLigne());
            Attacher(cellule, false, cellule.ProfondeurColonne, champsColonne, report.GetTotauxColonne());
        }
        var indicateurs = report.ChampIndicateurs.Where(champs.Contains).Select(x => (IMyIndex<IChampIndicateur>)new MyIndexItem<IChampIndicateur>(x, champs.IndexOf(x))).ToList();
        var lignes = champsLigne.Select((x, i) => (IMyIndex<IChampSousTotal>)new MyIndexItem<IChampSousTotal>(x, i)).ToList();
        var colonnes = champsColonne.Select((x, i) => (IMyIndex<IChampSousTotal>)new MyIndexItem<IChampSousTotal>(x, i)).ToList();
        MoteurCalculTotal.ProcessReportTotal(report, tableau, indicateurs, lignes, colonnes, false, true, isAnnule);
        MoteurCalculTotal.ProcessReportTotal(report, tableau, indicateurs, lignes, colonnes, false, false, isAnnule);
        MoteurCalculTotal.PropagateColumnTotals(tableau.CelluleTotale, champsLigne.Count, champsColonne.Count, true);
        // le waterfall lit lui-même la différence de son indicateur
        foreach (IMyIndex<IChampIndicateur> indicateur in report.TypeReport == EnumTypeReport.Waterfall ? [] : indicateurs)
            foreach (IReadOnlyOperationIndicateur operation in MoteurOperation.GetOperations(indicateur.Element))
                MoteurOperation.ApplyOperation(operation, tableau, champsLigne, champsColonne, indicateur, true);
    }

    /// <summary>
    /// Les enregistrements d'une cellule qui sont aussi dans le groupe.
    /// </summary>
    private static List<Enregistrement> Communs(IReadOnlyList<Enregistrement> enregistrements, MyGroupe groupe)
    {
        var membres = new HashSet<Enregistrement>(Feuilles(groupe), ReferenceEqualityComparer.Instance);
        return enregistrements.Where(membres.Contains).ToList();
    }

    private static IEnumerable<Enregistrement> Feuilles(MyGroupe groupe) => groupe.Enregistrements.Concat(groupe.Groupes.SelectMany(Feuilles));
}
