using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.Interface;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.Generateur;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MyBuilder.Engine.Classe;

/// <summary>
/// One master row. Entry i holds the value for field i of GetChampsReport(true, true, true) on the
/// master report, and CreateDetailFilters reads it by that index.
/// </summary>
public sealed class MaitreDetailEnregistremet : List<MaitreDetailValeur>
{
    public MaitreDetailEnregistremet(IEnumerable<MaitreDetailValeur> enregistrment)
        : base(enregistrment)
    {
    }
}

public static partial class MaitreDetailHelper
{
    /// <summary>
    /// WHERE and HAVING are handled the same way. If the detail report has no group of that kind
    /// yet, one is created and stored on it.
    /// </summary>
    public static void AppliquerFiltresMaitreDetail(ReportExecutableBase report, ReportExecutableBase reportDetail, Dictionary<ReportExecutableBase, FiltreGroupe> filtresWhere, Dictionary<ReportExecutableBase, FiltreGroupe> filtresHaving)
    {
#if AUTRE_VERSION_REPORT
        ApplyDetailFilters(report, reportDetail, filtresWhere, (ReportExecutableBase z) => z.FiltreWhere ?? (z.FiltreWhere = FiltreGroupe.FiltrePourWhere));
        ApplyDetailFilters(report, reportDetail, filtresHaving, (ReportExecutableBase z) => z.FiltreHaving ?? (z.FiltreHaving = FiltreGroupe.FiltrePourHaving));
#else
        ApplyDetailFilters(report, reportDetail, filtresWhere, (ReportExecutableBase z) => z.FiltreWhere);
        ApplyDetailFilters(report, reportDetail, filtresHaving, (ReportExecutableBase z) => z.FiltreHaving);
#endif
    }

    private static void ApplyDetailFilters(ReportExecutableBase report, ReportExecutableBase reportDetail, Dictionary<ReportExecutableBase, FiltreGroupe> filtres, Func<ReportExecutableBase, FiltreGroupe> getGroupe)
    {
        // Nothing happens unless the detail report is a key in the dictionary.
        ReportExecutableBase? filtreReport = filtres.Select((KeyValuePair<ReportExecutableBase, FiltreGroupe> z) => z.Key).FirstOrDefault((ReportExecutableBase z) => z == reportDetail);
        if (filtreReport != null)
        {
            // A clone is attached, so the group in the dictionary stays untouched and can be
            // applied again.
            FiltreGroupe filtreGroup = filtres[filtreReport].Cloner();
            // Each AND and OR subgroup gets a new identifier with a random 4-character suffix. The
            // list is materialised first so renaming does not disturb the enumeration.
            foreach (FiltreGroupe item in filtreGroup.Enumerer().OfType<FiltreGroupe>().Where((FiltreGroupe z) => z.Operateur == EnumOperateurLogique.And).ToReadOnlyList())
            {
                GenerateurIdentifiant.ModifierId<FiltreBase>(report, item, IdStringCache.ahf(-1608179821) + StringHelper.GenererChaineAleatoire(4), isValiderUnicite: false);
            }

            foreach (FiltreGroupe item2 in filtreGroup.Enumerer().OfType<FiltreGroupe>().Where((FiltreGroupe z) => z.Operateur == EnumOperateurLogique.Or)
                .ToReadOnlyList())
            {
                GenerateurIdentifiant.ModifierId<FiltreBase>(report, item2, IdStringCache.ahf(-1608179826) + StringHelper.GenererChaineAleatoire(4), isValiderUnicite: false);
            }

            FiltreGroupe groupe = getGroupe(reportDetail);
            // A placeholder filter on ChampPasDApplication is dropped so the real master filters
            // take its place.
#if AUTRE_VERSION_REPORT
            FiltreBase? firstOrDefault = groupe.Enumerer().FirstOrDefault((FiltreBase z) => z is Filtre filtre && filtre.Champ == FiltreBase.ChampPasDApplication);
            if (firstOrDefault != null)
            {
                groupe.Liste.Remove(firstOrDefault);
            }
#endif

            groupe.Liste.Add(filtreGroup);
            filtreGroup.Parent = groupe;
            IEnumerable<ChampReport> collection = from z in filtreGroup.Enumerer().OfType<Filtre>().Where((Filtre z) => ((Filtre)z).Champ is ChampReport)
                select (ChampReport)((Filtre)z).Champ;
            // Records which master fields the detail now depends on.
            reportDetail.ChampMaitre.AddRange(collection);
        }
    }

    /// <summary>
    /// Creates one AND group per detail report. Each master row adds its own subgroup to that
    /// group. Only after all rows are processed is each AND group attached under the matching group
    /// in wheres. The result holds the models touched by each row, and a model can appear once per
    /// row.
    /// </summary>
    public static IEnumerable<IGestionnaireChamp> GenererFiltresMaitreDetail(ReportExecutableBase reportMaitre, IReadOnlyDictionary<ReportExecutableBase, FiltreGroupe> wheres, IEnumerable<MaitreDetailEnregistremet> enregistrements)
    {
        Dictionary<ReportExecutableBase, FiltreGroupe> dictionary = new Dictionary<ReportExecutableBase, FiltreGroupe>();
        foreach (KeyValuePair<ReportExecutableBase, FiltreGroupe> where in wheres)
        {
            FiltreGroupe filtreGroup = new FiltreGroupe(GenerateurIdentifiant.GenererIdentifiant<FiltreBase>(reportMaitre, false, FiltreGroupe.IdentifiantParDefaut, true, null, 6), null)
            {
                Operateur = EnumOperateurLogique.And
            };
            dictionary.Add(where.Key, filtreGroup);
        }

        List<IGestionnaireChamp> list = new List<IGestionnaireChamp>();
        foreach (MaitreDetailEnregistremet enregistrement in enregistrements)
        {
            list.AddRange(CreateDetailFilters(enregistrement, reportMaitre, dictionary));
        }

        foreach (KeyValuePair<ReportExecutableBase, FiltreGroupe> item in dictionary)
        {
            FiltreGroupe value = item.Value;
            FiltreGroupe filtreGroupe = wheres[item.Key];
            value.Parent = filtreGroupe;
            filtreGroupe.Liste.Add(value);
        }

        return list;
    }

    /// <summary>
    /// Builds the filters for one master row, with one new group per detail report. Aggregated
    /// fields are skipped, but index i still advances, so values stay aligned with fields.
    /// </summary>
    private static IEnumerable<IGestionnaireChamp> CreateDetailFilters(MaitreDetailEnregistremet enregistrement, ReportExecutableBase reportMaitre, Dictionary<ReportExecutableBase, FiltreGroupe> groupes)
    {
        HashSet<IGestionnaireChamp> hashSet = new HashSet<IGestionnaireChamp>();
        Dictionary<ReportExecutableBase, FiltreGroupe> dictionary = new Dictionary<ReportExecutableBase, FiltreGroupe>();
        foreach (KeyValuePair<ReportExecutableBase, FiltreGroupe> item in groupes)
        {
            FiltreGroupe value = new FiltreGroupe(BuildUniqueFilterName(reportMaitre, item.Value), null);
            dictionary.Add(item.Key, value);
        }

        List<ChampReport> champsReport = reportMaitre.GetChampsReport(true, true, true);
        for (int i = 0; i < champsReport.Count; i++)
        {
            if (!champsReport[i].Agregation.IsAgreged())
            {
                List<string> list = enregistrement[i].GetValueStrings();
                foreach (Tuple<Champ, ReportExecutableBase> item2 in ResolveSourceChamps(champsReport[i], reportMaitre))
                {
                    hashSet.Add(item2.Item2.Modele);
                    // A single empty value adds no filter for this field, though its model is
                    // still counted.
                    if (list.Count != 1 || !(list[0] == ""))
                    {
                        FiltreGroupe filtreGroup = dictionary[item2.Item2];
                        string text = BuildUniqueFilterName(item2.Item2, filtreGroup);
                        Champ item = item2.Item1;
                        Filtre filtreReport = new FiltreReport(item2.Item2, text, filtreGroup)
                        {
                            Champ = item
                        };
                        filtreReport.Champ.Agregation = EnumAgregation.Aucune;
                        filtreGroup.Liste.Add(filtreReport);
                        // This branch is reached with no values at all, or with several values
                        // whose first one is empty.
                        if (list.Count == 0 || string.IsNullOrEmpty(list[0]))
                        {
                            filtreReport.Valeur1.Add("Me");
                        }
                        else
                        {
                            filtreReport.EnteteLibelle = filtreReport.CalculerEnteteLibelle();
                            foreach (string item3 in list)
                            {
                                filtreReport.Valeur1.Add(FormaterValeurFiltre(item3, item));
                            }

                            filtreReport.EnteteValeur = filtreReport.CalculeValeurAffichage();
                        }

                        GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltre(filtreReport, false);
                    }
                }
            }
        }

        // Groups left without filters are not attached, so rows without values add no empty nodes.
        foreach (KeyValuePair<ReportExecutableBase, FiltreGroupe> item4 in dictionary)
        {
            if (item4.Value.Liste.Any())
            {
                FiltreGroupe filtreGroupe = groupes.FirstOrDefault((KeyValuePair<ReportExecutableBase, FiltreGroupe> z) => z.Key == item4.Key).Value;
                filtreGroupe.Liste.Add(item4.Value);
                item4.Value.Parent = filtreGroupe;
            }
        }

        return hashSet;
    }

    /// <summary>
    /// Turns a value parsed in the current culture into a culture-independent literal. A DateTime
    /// becomes yyyy-MM-dd HH:mm:ss, a date becomes yyyy-MM-dd, and a time uses the "c" form,
    /// [-][d.]hh:mm:ss[.fffffff]. A value that fails to parse is returned unchanged.
    /// </summary>
    public static string FormaterValeurFiltre(string valeur, Champ champFiltred)
    {
        switch (champFiltred.TypeAvecAgregation)
        {
            case EnumChamp.DateHeure:
                {
                    if (!DateTime.TryParse(valeur, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime result2))
                    {
                        return valeur;
                    }

                    return result2.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
            case EnumChamp.Date:
                {
                    if (!DateTime.TryParse(valeur, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime result))
                    {
                        return valeur;
                    }

                    return result.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                }
            case EnumChamp.Heure:
                {
                    if (!TimeSpan.TryParse(valeur, CultureInfo.CurrentCulture, out TimeSpan result3))
                    {
                        return valeur;
                    }

                    return result3.ToString("c", CultureInfo.InvariantCulture);
                }
            default:
                return valeur;
        }
    }

    /// <summary>
    /// Tries the base name first, then the base followed by 2, 3 and so on, until no node under the
    /// group carries that identifier.
    /// </summary>
    private static string BuildUniqueFilterName(ReportExecutableBase report, FiltreGroupe groupe)
    {
        int num = 0;
        string a = report.GetPrefixeIdentifiant(Filtre.FiltrePourGetByIdentifiant) + groupe.Identifiant + Filtre.IdentifiantParDefaut;
        string text;
        do
        {
            num++;
            text = a;
            if (num != 1)
            {
                text += num;
            }
        }
        while (groupe.Enumerer().FirstOrDefault((FiltreBase z) => z.Identifiant == text) != null);

        return text;
    }

    /// <summary>
    /// Finds the underlying field and report to filter on. For a multi-report field with a source,
    /// it recurses through links whose remote report equals their report. If those give nothing, it
    /// falls back to the source's owner. A plain report field with a source yields that source
    /// paired with the given report. Otherwise the field itself is used.
    /// </summary>
    private static IEnumerable<Tuple<Champ, ReportExecutableBase>> ResolveSourceChamps(ChampReport champ, ReportExecutableBase report)
    {
        ReportExecutableBase? reportExecutableBase = ((ChampBase)champ).Owner as ReportExecutableBase;
        if (reportExecutableBase != null && reportExecutableBase.IsMultiReport)
        {
            if (champ.ChampSource != null)
            {
                List<Tuple<Champ, ReportExecutableBase>> allChampsAscendant = new List<Tuple<Champ, ReportExecutableBase>>();
#if AUTRE_VERSION_REPORT
                foreach (Liaison liaison in CreateLiaisons(champ.ChampSource, report))
                {
                    foreach (LiaisonDetail item in from s in liaison.LiaisonDetails
                                                   where s.ReportRemote == s.Report
                                                   select s)
                    {
                        allChampsAscendant.AddRange(ResolveSourceChamps((ChampReport)item.Champ, item.Report));
                    }
                }
#endif

                if (allChampsAscendant.Count > 0)
                {
                    return allChampsAscendant;
                }

                return ResolveSourceChamps((ChampReport)champ.ChampSource, (ReportExecutableBase)((ChampBase)champ.ChampSource).Owner);
            }

            return EnumerableHelper.ToEnumerable(new Tuple<Champ, ReportExecutableBase>(champ, report));
        }

        if (((ChampBase)champ).Owner is ReportExecutableBase)
        {
            if (champ.ChampSource != null)
            {
                return EnumerableHelper.ToEnumerable(Tuple.Create(champ.ChampSource, report));
            }

            return EnumerableHelper.ToEnumerable(new Tuple<Champ, ReportExecutableBase>(champ, report));
        }

        return EnumerableHelper.ToEnumerable(new Tuple<Champ, ReportExecutableBase>(champ, report));
    }
}

/// <summary>
/// Null values read as empty strings.
/// </summary>
public readonly struct MaitreDetailValeur
{
    private readonly object[] valeurs;

    public MaitreDetailValeur(object valeur)
    {
        this.valeurs = new object[1] { valeur };
    }

    public MaitreDetailValeur(object[] valeurs)
    {
        this.valeurs = valeurs;
    }

    internal List<string> GetValueStrings()
    {
        return valeurs.Select((object z) => z?.ToString() ?? "").ToList();
    }

    public override string ToString()
    {
        if (GetValueStrings().Count == 0)
        {
            return string.Empty;
        }

        // Several values are joined with "_".
        return string.Join("_", GetValueStrings());
    }
}
