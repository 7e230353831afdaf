using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyTableur.FW.FW.Classe;

namespace MyBuilder.Engine.Moteur
{
    public class MoteurWaterfall
    {
        public MoteurWaterfall()
        {
        }

        /// <summary>
        /// Définition des propriétés du champ supplémentaire differences pour le waterfall
        /// </summary>
        public static void InitialiserReportWaterfall(ReportExecutableBase report)
        {
            // création du champ indicateur destiné à l'affichage des différences (variations) entre chaque champ lignes  pour créer les waterfalls
            ChampReport differences = FabriqueChampReport.Fabriquer<ChampReport>(report.ChampIndicateurs.First(x => x.CleLibelleNum == 1), report);
            // The difference field is a copy of the indicator with CleLibelleNum 1, and its
            // operation is set to difference.
            differences.SetVariationDifference(new OperationIndicateur(() => EnumOperation.Difference));

            // determination des opperations par défaut pour les difference
            if (differences.VariationDifference.GetOperation() != EnumOperation.Aucune)
            {
                differences.IsDifference = true;
                differences.VariationDifference.IsReferenceColonne = true;
            }

            // ajouter un sous total par défaut pour les champs lignes
            foreach (var champLigne in report.ChampLignes.Where(x => !(x.CleLibelleNum == 1)))
            {
                // Row fields other than the one with CleLibelleNum 1 receive a sum subtotal.
                champLigne.SousTotal.Totaux.Add(new Total(ProprieteTotal.GetLibelle(EnumAgregation.Somme, true)));
            }
           
            // ajout du champ indicateur differences en première position dans le rapport pour le waterfall
            report.ChampIndicateurs.Insert(0, differences);

            // ajout d'un sous total par défaut pour les champs colonnes
            report.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Add(new Total(ProprieteTotal.GetLibelle(EnumAgregation.Somme, false)));

            // la position du "Total" en dernier dans les colonnes
            report.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal = EnumPositionElement.Pied;
        }

        internal static Tableau BuildWaterfallTable(Tableau tableau, ReportExecutableBase report)
        {
            // The count adds one for the field excluded by the filter. With two other row fields
            // it is 3, so recursion runs from level 2 to 3.
            int nbChampsLignes = report.ChampLignes.Where(x => !(x.CleLibelleNum == 1)).Count() + 1;
            // declaration de la cellule totale ("total")
            var enr = tableau.CelluleTotale.Enregistrement;
            var celTotale = new Cellule(EnumTypeReport.Waterfall, enr);
            // The new table starts with a fresh break value and reuses the record of the original
            // total cell.
            var nouveauTableau = new Tableau(celTotale, ValeurRupture.Create());
           
            //déclaration d'une nouvelle cellule totale "celTotale1" pour reporté les valeurs de la traces de ligne du total initial   
            var celsTotaleLignes = tableau.CelluleTotale.CelluleColonne;
            // Nothing is built when there is exactly one column total cell, and the empty table is
            // returned.
            if (celsTotaleLignes.Count != 1)
            {            
                foreach (var celTot in celsTotaleLignes)
                {
                    // The first total record of the column is taken as the reference for the row
                    // total.
                    var enrRowTot = celTot.EnregistrementsAgregationTotalSsTotal.Values.First(); //enregistrement référence Total ligne
                    
                    var celTotale1 = new Cellule(EnumTypeReport.Waterfall, enrRowTot, 1, 0);
                    // on lance la recursive pour extraire les valeurs représentatives du waterfall 
                    RecursiveWaterfall(celTotale1, celTot.CelluleLigne, 2, nbChampsLignes); 
                    celTotale.AddCell(true, celTotale1);

                    // on inverse la dernière colonne de valeurs de la dernière ligne(qui fait office de contrôle à priori)
                    if (celTotale.CelluleLigne?.LastOrDefault()?.Enregistrement?.Count >= 2)
                    {
                        // The last value of the last row is copied into the slot before it. This
                        // runs after each column is added, so it always affects the latest last
                        // row.
                        celTotale.CelluleLigne[celTotale.CelluleLigne.Count - 1].Enregistrement[celTotale.CelluleLigne[celTotale.CelluleLigne.Count - 1].Enregistrement.Count - 2] = celTotale.CelluleLigne[celTotale.CelluleLigne.Count - 1].Enregistrement[celTotale.CelluleLigne[celTotale.CelluleLigne.Count - 1].Enregistrement.Count - 1];
                    }
                }
            }
            return nouveauTableau;
        }
        private static void RecursiveWaterfall(Cellule celTotale, IReadOnlyList<Cellule> celsDetail, int numChampLigne, int nbChampsLignes)
        {
            if (celsDetail == null)
                return;
            // Intermediate levels use the cell's first total record, while the last level uses the
            // detail record.
            if (numChampLigne < nbChampsLignes)
            {
                //continue sur les niveaux sous jaçent 
                foreach (var cel in celsDetail)
                {
                    var enr = cel.EnregistrementsAgregationTotalSsTotal.Values.First();
                    // A row is kept only when the second-to-last value is non-null, and the
                    // recursion skips its whole branch otherwise.
                    if (enr[enr.Count - 2] != null)
                    {
                        var enrTotal = new Cellule(EnumTypeReport.Waterfall, enr, numChampLigne, 0);
                        RecursiveWaterfall(enrTotal, cel.CelluleLigne, numChampLigne + 1, nbChampsLignes);
                        celTotale.AddCell(true, enrTotal);
                    }
                }
            }
            else
            {
                foreach (var cel in celsDetail)
                {
                    if (cel != null)
                    {
                        var enr = cel.Enregistrement;
                        if (enr[enr.Count - 2] != null)
                        {
                            var enrTotal = new Cellule(EnumTypeReport.Waterfall, cel.Enregistrement, numChampLigne, 0);
                            celTotale.AddCell(true, enrTotal);
                        }
                    }
                }
            }
        }
    }
}
