/*
 * Holds three lazy lookups for the report view model, each built as an iterator so nothing is read
 * until a caller enumerates the result. ListeClesFonction is static and maps a label function to
 * the label keys it affects. ListeChampsReport reads the selected report type when enumeration
 * starts and chains the field collections that belong to that type. It can then append the break
 * fields. ListeNomsZonesListing reads the bound business object instead of the view-model
 * collections and returns the zone names of its listing fields, but only for a listing report that
 * is not a page.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Le VueModele du Report.
    /// Hérite de <see cref="SelectedBaseVM{ReportExecutableBase}"/> afin de disposer de la sélection.
    /// </summary>
    public partial class ReportVM
        : SelectedBaseVM<ReportExecutableBase>,
        INom,
        GalroVik.FW.Interface.IIdentifiable,
        MyKernel.RUI.VueModele.Interface.IFiltreGestionOwnerLight,
        MyKernel.RUI.Vue.DragAndDropManager.IConteneurDraggable<IChampBaseComplementVM>,
        MyKernel.RUI.Vue.DragAndDropManager.IConteneurDraggable,
        MyKernel.RUI.Vue.DragAndDropManager.IConteneurDraggable<ChampReportVM>,
        MyKernel.RUI.Vue.DragAndDropManager.IConteneurDroppable<IChampBaseComplementVM>,
        MyKernel.RUI.Vue.DragAndDropManager.IConteneurDroppable,
        GalroVik.RUI.VueModele.Interface.ISelectionAnnulable
    {
        #region Handles

        #region ListeClesFonction()
        /// <summary>
        /// Définit les clés de libellés concernées par une fonction.
        /// </summary>
        /// <param name="fonction">La fonction.</param>
        public static IEnumerable<string> ListeClesFonction(EnumFonction fonction)
        {
            // Only the listed functions produce keys; any other enum value falls through the
            // switch, so the caller gets an empty sequence rather than an error. Because this is
            // an iterator, the switch runs only when the result is enumerated.
            switch (fonction)
            {
                case EnumFonction.TitreListing:
                    yield return cleListingTitre;
                    break;
                // The plain title function covers several report kinds at once: one key each for
                // chart, gauge and cell titles, plus four cross-table keys. That gives seven keys
                // in this fixed order.
                case EnumFonction.Titre:
                    yield return cleGraphiqueTitre;
                    yield return cleJaugeTitre;
                    yield return cleCelluleTitre;
                    yield return cleCroiseTitre;
                    yield return cleCroiseLigne;
                    yield return cleCroiseColonne;
                    yield return cleCroiseValeur;
                    break;
                // The table title function pairs the table title key with the cross-table subtitle
                // key, so a change to either title is reported for both.
                case EnumFonction.TitreTableau:
                    yield return cleTableauTitre;
                    yield return cleCroiseSousTitre;
                    break;
                case EnumFonction.DetailListing:
                    yield return cleListingDetail;
                    break;
                case EnumFonction.ValeurCellule:
                    yield return cleCelluleValeur;
                    break;
                case EnumFonction.GroupeFiltre:
                    yield return cleFiltreGroupe;
                    break;
                case EnumFonction.ValeurListeDeroulante:
                    yield return cleListeDeroulanteValeur;
                    break;
                case EnumFonction.OperateurFiltre:
                    yield return cleFiltreOperateur;
                    break;
                case EnumFonction.FondCellule:
                    yield return cleCelluleFond;
                    break;
            }
        }
        #endregion

        #region ListeChampsReport()
        /// <summary>
        /// Définit les champs utilisés par le report selon son type.
        /// </summary>
        /// <param name="avecRuptures">Ajoute les champs de ruptures.</param>
        public IEnumerable<ChampReportVM> ListeChampsReport(bool avecRuptures)
        {
            // The report type is read when enumeration begins, not when the method is called, so a
            // sequence enumerated after the type changes reflects the new type. A type with no
            // case yields no type-specific fields, but the break fields below are still appended
            // when requested.
            switch (SelectedTypeReportVM)
            {
                // The output order follows the collections: all row fields, then column fields,
                // then indicators. A field held in two collections is yielded twice, because
                // nothing removes duplicates.
                case EnumTypeReportVM.TableauCroise:
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsLignes)
                    {
                        yield return itemChampReportVM;
                    }
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsColonnes)
                    {
                        yield return itemChampReportVM;
                    }
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateurs)
                    {
                        yield return itemChampReportVM;
                    }
                    break;
                // This type takes the same three collections as the plain cross table and adds the
                // segment fields last.
                case EnumTypeReportVM.TableauCroiseTcd:
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsLignes)
                    {
                        yield return itemChampReportVM;
                    }
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsColonnes)
                    {
                        yield return itemChampReportVM;
                    }
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateurs)
                    {
                        yield return itemChampReportVM;
                    }
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsSegments)
                    {
                        yield return itemChampReportVM;
                    }
                    break;
                // All these single-series chart types share one layout: rows, columns, then the
                // graphic indicator collection. They do not use ListeChampsIndicateurs, which the
                // table types use.
                case EnumTypeReportVM.Histogramme:
                case EnumTypeReportVM.HistogrammeEmpile:
                case EnumTypeReportVM.HistogrammeEmpile100:
                case EnumTypeReportVM.Barre:
                case EnumTypeReportVM.BarreEmpile:
                case EnumTypeReportVM.BarreEmpile100:
                case EnumTypeReportVM.Courbe:
                case EnumTypeReportVM.CourbeEmpile:
                case EnumTypeReportVM.CourbeEmpile100:
                case EnumTypeReportVM.Aire:
                case EnumTypeReportVM.AireEmpile:
                case EnumTypeReportVM.AireEmpile100:
                case EnumTypeReportVM.Radar:
                case EnumTypeReportVM.Pyramide:
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsLignes)
                    { yield return itemChampReportVM; }

                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsColonnes)
                    { yield return itemChampReportVM; }

                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateursGraphiques)
                    { yield return itemChampReportVM; }
                    break;
                // Combined charts extend the chart layout with the secondary graphic indicators,
                // yielded after the primary ones.
                case EnumTypeReportVM.GraphiqueCombine:
                case EnumTypeReportVM.GraphiqueCombineEmpile:
                case EnumTypeReportVM.GraphiqueCombineEmpile100:
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsLignes)
                    { yield return itemChampReportVM; }
                    
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsColonnes)
                    { yield return itemChampReportVM; }
                    
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateursGraphiques)
                    { yield return itemChampReportVM; }
                    
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateursGraphiquesSecondaires)
                    { yield return itemChampReportVM; }


                    break;
                // These three types have no column axis here. They yield row fields and then the
                // general indicators.
                case EnumTypeReportVM.Camembert:
                case EnumTypeReportVM.Anneau:
                case EnumTypeReportVM.Compartimente:
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsLignes)
                    { yield return itemChampReportVM; }
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateurs)
                    { yield return itemChampReportVM; }

                    break;

                // A map has no column fields. After the rows come three separate indicator groups
                // in a fixed order: choropleth, marker, then tooltip.
                case EnumTypeReportVM.Carte:
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsLignes)
                    { yield return itemChampReportVM; }

                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateursChoroplethe)
                    { yield return itemChampReportVM; }

                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateursMarqueur)
                    { yield return itemChampReportVM; }

                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateursInfobulle)
                    { yield return itemChampReportVM; }

                    break;

                // A bubble report chains the most collections of any type here, six in all: rows,
                // columns, then primary, secondary and tertiary graphic indicators, then tooltip
                // fields.
                case EnumTypeReportVM.Bulle:
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsLignes)
                    { yield return itemChampReportVM; }

                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsColonnes)
                    { yield return itemChampReportVM; }

                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateursGraphiques)
                    { yield return itemChampReportVM; }

                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateursGraphiquesSecondaires)
                    { yield return itemChampReportVM; }

                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateursGraphiquesTertiaires)
                    { yield return itemChampReportVM; }

                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateursInfobulle)
                    { yield return itemChampReportVM; }
                    
                    break;
                

                // Point uses the bubble layout minus the tertiary indicators: rows, columns,
                // primary and secondary graphic indicators, then tooltip fields.
                case EnumTypeReportVM.Point:
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsLignes)
                    { yield return itemChampReportVM; }

                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsColonnes)
                    { yield return itemChampReportVM; }

                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateursGraphiques)
                    { yield return itemChampReportVM; }

                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateursGraphiquesSecondaires)
                    { yield return itemChampReportVM; }

                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateursInfobulle)
                    { yield return itemChampReportVM; }
                    

                    break;
                // A listing draws only on its own listing field collection, with no axis or
                // indicator collections.
                case EnumTypeReportVM.Listing:
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsListing)
                    { yield return itemChampReportVM; }
                    break;
                // The listing variant appends the segment fields after the listing fields,
                // matching how the cross-table variant extends its base type.
                case EnumTypeReportVM.ListingTcd:
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsListing)
                    { yield return itemChampReportVM; }
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsSegments)
                    { yield return itemChampReportVM; }
                    break;

                // A cell yields its cell fields, then the fields of SeuilBas, then those of
                // SeuilHaut. The threshold fields are therefore included whenever the cell fields
                // are requested.
                case EnumTypeReportVM.Cellule:
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsCellules)
                    { yield return itemChampReportVM; }
                    foreach (ChampReportVM itemChampReportVM in this.SeuilBas)
                    { yield return itemChampReportVM; }
                    foreach (ChampReportVM itemChampReportVM in this.SeuilHaut)
                    { yield return itemChampReportVM; }
                    break;
                // All three input-style types draw from the same drop-down list field collection.
                case EnumTypeReportVM.Liste:
                case EnumTypeReportVM.ListeDeroulante:
                case EnumTypeReportVM.SaisieLibre:
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsListeDeroulante)
                    { yield return itemChampReportVM; }
                    break;

                case EnumTypeReportVM.Invite:
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsInvite)
                    { yield return itemChampReportVM; }
                    break;
                // KPI reuses the cell field collection but, unlike the cell type, does not add the
                // threshold fields.
                case EnumTypeReportVM.KPI:
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsCellules)
                    { yield return itemChampReportVM; }

                    break;
                // Waterfall yields the same three collections, in the same order, as the plain
                // cross table.
                case EnumTypeReportVM.Waterfall:
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsLignes)
                    { yield return itemChampReportVM; }
                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsColonnes)
                    { yield return itemChampReportVM; }

                    foreach (ChampReportVM itemChampReportVM in this.ListeChampsIndicateurs)
                    { yield return itemChampReportVM; }
                    break;
            }
            // The break fields always come after the type-specific fields, whatever the type,
            // including a type with no case. For example, a Listing report called with true yields
            // every listing field and then every break field.
            if(avecRuptures)
            {
                foreach (ChampReportVM itemChampReportVM in this.ListeChampsRuptures)
                { yield return itemChampReportVM; }
            }
        }
        #endregion

        #region ListeNomsZonesListing()
        /// <summary>
        /// Définit les noms des zones des champs du listing, hors page.
        /// </summary>
        public IEnumerable<string> ListeNomsZonesListing()
        {
            // Both conditions must hold: a page, or any type other than the two listing types,
            // gives an empty sequence.
            if (!this.IsPage && (SelectedTypeReportVM == EnumTypeReportVM.Listing || SelectedTypeReportVM == EnumTypeReportVM.ListingTcd))
            {
                // This reads the business-model listing fields through a hard cast of ObjetBinded,
                // which throws at enumeration if the bound object is of another type. Fields whose
                // zone name is null or empty are skipped. Zone names are not made distinct, so two
                // fields in the same zone give that name twice.
                foreach (ChampReport itemChampReportVM in ((ReportExecutableBase)this.ObjetBinded).ChampListings.Where(c => !String.IsNullOrEmpty(c.NomZoneListing)))
                { yield return itemChampReportVM.NomZoneListing; }
            }
        }
        #endregion

        #endregion
    }
}
