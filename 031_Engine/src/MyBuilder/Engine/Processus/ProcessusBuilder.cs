/*
 * Turns worksheet comments that mark table breaks into table structures, and picks out the values
 * of break fields. GetStructureTableau filters stored comment ranges by the report's break mode.
 * It then rebuilds a structure from each comment matching the report id in comment and pairs that
 * structure with its range. GetChampReportPourRupture yields, by position, the values of active
 * fields that break on value change.
 */
#region

using System.Collections;
using System.Collections.Generic;
using MyBuilder.Engine.Processus.LireClassurSur;
using MyBuilder.Engine.Processus.Struct;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Persistance.Helper;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.MyEnum;
using MyException.FW.Classe;
using MyException.FW.FW.Classe;
using MyException.FW.Helper;
using GalroVik.Enum;
using MyKernel.Engine.Classe;
using MyKernel.FW.Helper;
using MyPersistance.FW;
using MyTableur.FW.FW.Interface;
using StructureTableauTuple = System.Tuple<MyBuilder.BI.BI.Classe.StructureTableau, MyTableur.FW.FW.Interface.IMyRange>;
using MyIdentity.BI.FW.Classe;
using MyKernel.BI.FW.Classe;
using MyTranslation.FW.Classe;

#endregion

namespace MyBuilder.Engine.Processus;

public sealed partial class ProcessusBuilder
{
    private IEnumerable<StructureTableauTuple> GetStructureTableau(IMyRange ruptureLignes, IMyRange ruptureColonnes,
        string nomFeuille,
        IMyRange debutTableau)
    {
        foreach (var range in _Donnees.ListeCommentaire)
        {
            var estRuptureFeuille = false;
            // With sheet breaks every comment qualifies, whatever its sheet name.
            if (_Report.HasRuptureFeuille)
            {
                estRuptureFeuille = true;
            }
            else if (range.NomFeuille == nomFeuille)
            {
                if (_Report.HasRuptureColonne && _Report.HasRuptureLigne)
                {
                    // Inside the named sheet, row and column breaks together accept every comment,
                    // and with neither kind of break no comment qualifies.
                    estRuptureFeuille = true;
                }
                else if (_Report.HasRuptureLigne)
                {
                    // With debutTableau.Colonne 2 and ruptureColonnes.Colonne 3, a range at column
                    // 3 whose GetTailleMerge(true) is 2 reaches 5 and qualifies.
                    if (range.Colonne + range.GetTailleMerge(true) == debutTableau.Colonne + ruptureColonnes.Colonne)
                        estRuptureFeuille = true;
                }
                else if (_Report.HasRuptureColonne)
                {
                    if (range.Ligne == debutTableau.Ligne + ruptureLignes.Ligne)
                        estRuptureFeuille = true;
                }
            }

            if (!estRuptureFeuille)
                continue;

            var commentaire = range.Commentaire;
            if (PersistanceReportHelper.IsCommentaireIdentique(_Donnees.DonneesReportCommentaire.IdReportEnCommentaire, commentaire))
            {
                var structureTableau = FabriqueReport.CreerStructureTableauFromCommentaire(commentaire).Retour;
                yield return new StructureTableauTuple(structureTableau, range);
            }
        }
    }

    private IEnumerable<object> GetChampReportPourRupture(Dictionary<int, ChampReport> dicoChampBDD, SortedList listeValeurs)
    {
        // The keys of dicoChampBDD must run from 0 to Count-1, because a missing index makes the
        // indexer throw.
        for (var index = 0; index < dicoChampBDD.Count; index++)
        {
            var champ = dicoChampBDD[index];
            if (!champ.IsActif)
                continue;

            if (champ.Rupture == EnumRupture.ChangementValeur)
            {
                // listeValeurs is read by position, so its sorted order must match the field
                // indexes.
                yield return listeValeurs.GetByIndex(index);
            }
        }
    }
}
