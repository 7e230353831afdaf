using System;
using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Interface;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Moteur;
using MyBuilder.Engine.Moteur.Execution;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.Engine.Service;
using MyException.FW.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.Engine.Moteur.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.Engine.Processus
{
    /// <summary>
    /// Le tableau mis en forme d'une exécution, que la création de tableau (CreationTableau) demande : les tableaux
    /// calculés (un par valeur de rupture) passés à la mise en forme, dans le format du report (listing ou tableau
    /// croisé) ; la première erreur arrête. Un listing a d'abord son corps (une cellule par enregistrement) et ses totaux.
    /// </summary>
    public partial class ProcessusTableau
    {
        internal RetourAvecListErreurEtWarnings<RetourTableauTableur> CreerRetourTableur(EnumTableur tableur, DateTime? dateHorodate, RecuperateurValeurs recuperateur, bool isZoom, bool isViderReport)
        {
            RetourAvecErreur<System.Collections.Generic.List<Moteur.Tableau>> tableaux = CreerSousTableau(isViderReport, recuperateur, isZoom, true, false);
            if (!tableaux.IsOperationReussie)
                return new RetourAvecListErreurEtWarnings<RetourTableauTableur>(tableaux);

            var miseEnForme = new ReportMiseEnForme(_Report, GetFormatReport);
            var fusionneurFormat = new FusionneurFormat();
            var retour = new RetourAvecListErreurEtWarnings<RetourTableauTableur>(new RetourTableauTableur(), false);
            bool premier = true;
            foreach (Moteur.Tableau tableau in tableaux.Retour)
            {
                if (_Report.TypeReport == EnumTypeReport.Listing)
                    PreparerListing(tableau);
                else
                    foreach (Cellule cellule in tableau.GetCellsWithTotal())
                    {
                        // une cellule sans total sur un axe y tient une place, sans total à étaler : sa valeur seule
                        if (cellule.ReadOnlyTotauxLigne == null)
                            cellule.AddTotal(true, TotalDefaults.GetAucunTotal(), EqualityComparerTotal.Instance);
                        if (cellule.ReadOnlyTotauxColonne == null)
                            cellule.AddTotal(false, TotalDefaults.GetAucunTotal(), EqualityComparerTotal.Instance);
                    }
                RetourAvecListErreurEtWarnings<MyKernel.BI.Moteur.Classe.TableauTableurAvecRupture> tableauTableur = MoteurMiseEnForme<Cellule>.ExecuteMiseEnForme(tableur, tableau, miseEnForme, premier, dateHorodate, fusionneurFormat, _FiltreWherePourExecution, _Report.FiltreHaving);
                retour.Warnings.AddRange(tableauTableur.Warnings);
                if (!tableauTableur.IsOperationReussie)
                    return new RetourAvecListErreurEtWarnings<RetourTableauTableur>(tableauTableur);
                retour.Retour.GetTableaux().Add(tableauTableur.Retour);
                premier = false;
            }
            return retour;
        }

        /// <summary>
        /// Les enregistrements du listing en cellules de ligne sous la cellule totale ; celle-ci porte les totaux du
        /// listing, que MoteurCalculTotal agrège sur les enregistrements (les champs du listing), leur libellé à la place
        /// du premier champ.
        /// </summary>
        private void PreparerListing(Moteur.Tableau tableau)
        {
            Cellule totale = tableau.CelluleTotale;
            List<Enregistrement> enregistrements = tableau.GetTousLesEnregistrements().ToList();
            if (enregistrements.Count == 0 || totale.CelluleLigne?.Count > 0)
                return;
            totale.AddCells(true, enregistrements.Select(enregistrement => new Cellule(EnumTypeReport.Listing, enregistrement, 1, 0, null, null)));
            foreach (IReadOnlyTotal total in _Report.GetTotauxListing())
                totale.AddTotal(true, total, EqualityComparerTotal.Instance);
            if (totale.ReadOnlyTotauxLigne == null)
            {
                AppliquerOperationsListing(tableau);
                return;
            }

            // les champs agrégés (une agrégation que le moteur des totaux calcule), ou tous quand chaque total a la sienne ;
            // les autres restent vides sur la ligne de total
            static bool IsCalculable(MyKernel.BI.BI.MyEnum.EnumAgregation agregation) => agregation is >= MyKernel.BI.BI.MyEnum.EnumAgregation.Somme and <= MyKernel.BI.BI.MyEnum.EnumAgregation.NombreDeSansDoublon;
            List<ChampReport> champs = _Report.GetChampsReport(true, true, true);
            bool agregationGenerale = totale.ReadOnlyTotauxLigne.All(total => IsCalculable(total.AgregationGenerale));
            List<IMyIndex<IChampIndicateur>> indicateurs = champs.Select((champ, index) => (IMyIndex<IChampIndicateur>)new MyIndexItem<IChampIndicateur>(champ, index))
                .Where(indicateur => _Report.ChampListings.Contains((ChampReport)indicateur.Element) && (agregationGenerale || IsCalculable(indicateur.Element.Agregation))).ToList();
            // la cellule totale porte l'agrégat des enregistrements, comme celle d'un tableau croisé : un champ lu tel quel
            // dans sa source (EnumCalcul.Aucun), que le moteur des totaux laisse, y a son total
            totale.Enregistrement = new Enregistrement(MyKernel.BI.Moteur.MoteurAgregation.AgregerGeneric(enregistrements, indicateurs.Select(indicateur => (IMyIndex<ICalculExecution>)new MyIndexItem<ICalculExecution>(indicateur.Element.ToCalculExecution(), indicateur.Index)), champs.Count, false, e => e.GetEnregistrementsEnfants(), (e, i) => e.GetIsDupliqued(i)));
            foreach (IReadOnlyTotal total in totale.ReadOnlyTotauxLigne)
                foreach (int index in Enumerable.Range(0, champs.Count).Except(indicateurs.Select(indicateur => indicateur.Index)))
                    totale.SetValueForTotal(index, null, total);
            MoteurCalculTotal.ProcessReportTotal(_Report, tableau, indicateurs, [], [], false, true, () => _IsAnnule);
            MoteurCalculTotal.PropagateRowTotals(totale, [champs.IndexOf(_Report.ChampListings.First(champs.Contains))], 0, true);
            AppliquerOperationsListing(tableau);
        }

        /// <summary>
        /// Les opérations des champs du listing (cumul, différence ou variation, rang) sur ses lignes, une fois ses
        /// totaux calculés sur les valeurs des enregistrements, comme pour le tableau croisé.
        /// </summary>
        private void AppliquerOperationsListing(Moteur.Tableau tableau)
        {
            List<ChampReport> champs = _Report.GetChampsReport(true, true, true);
            foreach (ChampReport champ in _Report.ChampListings.Where(champs.Contains))
                foreach (IReadOnlyOperationIndicateur operation in MoteurOperation.GetOperations(champ))
                    MoteurOperation.ApplyOperation(operation, tableau, [], [], new MyIndexItem<IChampIndicateur>(champ, champs.IndexOf(champ)), true);
        }

        /// <summary>
        /// Les tableaux mis en forme que le zoom lit (positions de ses cellules et leurs enregistrements) : ceux de
        /// CreerRetourTableur calculés pour un zoom, sur les données (le report n'est pas vidé).
        /// </summary>
        private RetourAvecListErreurEtWarnings<RetourTableauTableur> GetPropriete_Tableaux(EnumTableur tableur, bool isViderReport, DateTime? dateHorodate, RecuperateurValeurs recuperateur, bool isZoom, bool isZoomEnCours, bool isMAJReport)
            => CreerRetourTableur(tableur, dateHorodate, recuperateur, isZoom, isViderReport);

        /// <summary>
        /// Les places d'une cellule de valeur du tableau croisé, sur la ligne puis sur la colonne : 0 une feuille, 1 un
        /// sous-total (la cellule a des enfants sur l'axe), 2 le total (profondeur nulle sur l'axe).
        /// </summary>
        private static readonly Dictionary<EnumDisposition, (int Ligne, int Colonne)> PlacesValeur = new()
        {
            [EnumDisposition.Fin_Sous_Disposition] = (0, 0), [EnumDisposition.Fin_Vide_Sous_Disposition] = (0, 1), [EnumDisposition.Fin_Vide_Sparadrap] = (0, 2),
            [EnumDisposition.Fin] = (1, 0), [EnumDisposition.Fin_Double_Sous_Disposition] = (1, 1), [EnumDisposition.Fin_Sparadrap] = (1, 2),
            [EnumDisposition.Fin_Vide] = (2, 0), [EnumDisposition.Fin_Sudivision] = (2, 1), [EnumDisposition.Fin_DoubleSparadrap] = (2, 2),
        };

        /// <summary>
        /// Les dispositions du format du tableau croisé pour ses valeurs, rangées comme dans son éditeur : la ligne des
        /// valeurs, des sous-totaux puis du total, croisée avec la colonne des valeurs, des sous-totaux puis du total.
        /// </summary>
        private static readonly EnumDisposition[,] DispositionsValeur =
        {
            { EnumDisposition.IndicateurValeur, EnumDisposition.LigneIndicateurSousTotal, EnumDisposition.LigneIndicateurTotal },
            { EnumDisposition.ColonneIndicateurSousTotal, EnumDisposition.IndicateurTotalCroise, EnumDisposition.LigneIndicateurSousTotalTotal },
            { EnumDisposition.ColonneIndicateurTotal, EnumDisposition.ColonneIndicateurSousTotalTotal, EnumDisposition.IndicateurTotalTotalCroise },
        };

        /// <summary>
        /// Le format complet d'une cellule : le format propre du report fusionné sur son modèle de format. Une cellule
        /// porte la disposition de sa place parmi les cellules, que le format du report range sous les siennes : pour un
        /// listing, l'en-tête, une ligne, un sous-total, la ligne du total ; pour un tableau croisé, les valeurs des
        /// champs en ligne (Livre) et en colonne (ColonneTotale), et chaque valeur d'indicateur à sa place sur les deux
        /// axes (un axe sans champ n'a que des feuilles). Une disposition que le format du report ne range pas n'a pas de format.
        /// </summary>
        private IReadOnlyFormat GetFormatReport(EnumDisposition disposition, FusionneurFormat fusionneur)
        {
            if (!_Report.TypeReport.IsFormatTableauCroise())
                disposition = disposition switch
                {
                    EnumDisposition.GeneralIndicateur => EnumDisposition.ListingLibelle,
                    EnumDisposition.Fin_Vide_Sparadrap => EnumDisposition.Ligne1,
                    EnumDisposition.Fin_Sparadrap => EnumDisposition.SousTotal,
                    EnumDisposition.Fin_DoubleSparadrap => EnumDisposition.Total,
                    _ => disposition,
                };
            else if (disposition == EnumDisposition.Livre)
                disposition = EnumDisposition.LigneValeur;
            else if (disposition == EnumDisposition.ColonneTotale)
                disposition = EnumDisposition.ColonneValeur;
            else if (PlacesValeur.TryGetValue(disposition, out var place))
                disposition = DispositionsValeur[_Report.ChampLignes.Count == 0 ? 0 : place.Ligne, _Report.ChampColonnes.Count == 0 ? 0 : place.Colonne];
            if (_Report is not IReportFormat report || report.GetFormat(disposition, false, fusionneur, report.TypeReport) == null)
                return null;
            return report.GetFullFormat(disposition, fusionneur);
        }
    }
}
