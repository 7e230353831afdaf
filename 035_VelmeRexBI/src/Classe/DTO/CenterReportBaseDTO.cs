/*
 * Provides the shared base for center report DTOs: the fields every report kind has, how they are
 * saved to and loaded from a GroupePersistantDico, and how they are copied.
 * TryChargerCenterReportBase looks through a group for the first known report key.
 * CreerAndChargerCenterReportDepuisCle then builds the matching subclass and calls Charger on it.
 * Charger and Enregistrer use the same keys and defaults, so a saved report loads back with equal
 * values. Initialiser sets every field to its default, and the list and FormatTitre instances it
 * creates are the ones later filled in place.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VelmeRex.BI.Classe.DTO.Enum;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>
    /// Each DataMember name is the same string that Charger and Enregistrer use as the group key.
    /// </summary>
    [DataContract]
    [ClasseAutomatized( Cle = "CenterReportBase" )]
    public abstract class CenterReportBaseDTO : ICopyable, IEnregistrable
    {
        //Constructeur
        public CenterReportBaseDTO()
        {
            // Initialiser is virtual, so in a subclass this call runs the override, which also
            // resets the subclass fields before that subclass's constructor body runs.
            Initialiser();
        }

        //Proprietes
        [DataMember( Name = "id" )]
        [ProprieteAutomatized( Cle = "id", ValeurParDefaut = null )]
        public string Id { get; set; }

        [DataMember( Name = "type" )]
        [ProprieteAutomatized( Cle = "type", ValeurParDefaut = null )]
        public EnumCenterReportDTO? Type { get; set; }

        [DataMember( Name = "idReferedReports" )]
        [ProprieteAutomatized( Cle = "idReferedReports", ValeurParDefaut = "$ new List<string>()$", TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase )]
        public List< string > IdReportAssocied { get; set; }

        [DataMember( Name = "isEmptyDetail" )]
        [ProprieteAutomatized( Cle = "isEmptyDetail", ValeurParDefaut = false )]
        public bool IsDetailVide { get; set; }

        [DataMember( Name = "deprecatedItems" )]
        [ProprieteAutomatized( Cle = "deprecatedItems", ValeurParDefaut = "$ _ => new ElementObsoleteDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet )]
        public List< ElementObsoleteDTO > ElementsObsoletes { get; set; }

        [DataMember( Name = "titleFormat" )]
        [ProprieteAutomatized( Cle = "titleFormat", ValeurParDefaut = "$ new FormatTitreDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsToujoursEnregistrer = true )]
        public FormatTitreDTO FormatTitre { get; set; }

        [DataMember( Name = "dateLastETLUpdate" )]
        [ProprieteAutomatized( Cle = "dateLastETLUpdate", ValeurParDefaut = null )]
        public string DateDernierMiseAJourDonnees { get; set; }

        [DataMember( Name = "etatHorodatage" )]
        [ProprieteAutomatized( Cle = "EtatHorodatage", ValeurParDefaut = EnumEtatHorodatageReport.DonneesDisponible )]
        public EnumEtatHorodatageReport EtatHorodatageReport { get; set; }

        public static RetourAvecErreur< CenterReportBaseDTO > TryChargerCenterReportBase( GroupePersistantDico groupe, EnumEnregistrerArgs args )
        {
            // Keys are tried in the order of ClesReportDTO and the first one that yields a group
            // wins, so at most one report is built per call.
            foreach( var cle in ClesReportDTO() )
            {
                // The group itself is the report when its own key matches. Otherwise the entry
                // under cle is fetched through GetDonneeAndRemove and kept only if it is a
                // GroupePersistantDico; if not, the cast gives null and the next key is tried.
                GroupePersistantDico grpCenterReport = ( groupe.Cle == cle ) ? groupe : groupe.GetDonneeAndRemove( cle ) as GroupePersistantDico;

                if( grpCenterReport != null )
                {
                    return CreerAndChargerCenterReportDepuisCle( args, cle, grpCenterReport );
                }
            }

            // When no key matches, an error result naming the group's key is returned instead of
            // throwing.
            return new RetourAvecErreur< CenterReportBaseDTO >( "CenterReportBaseDTO.TryChargerCenterReportBase.MarkNonTrouve " + groupe.Cle );
        }
        internal static RetourAvecErreur< CenterReportBaseDTO > CreerAndChargerCenterReportDepuisCle( EnumEnregistrerArgs args,
                                                                                                      string cle,
                                                                                                      GroupePersistantDico groupeDuReport )
        {
            CenterReportBaseDTO rb;

            // Each case string must match an entry of ClesReportDTO; for example
            // "CenterReportCroise" builds CenterReportTableauCroiseDTO.
            switch( cle )
            {
                case "CenterReportCarte":
                    rb = new CenterReportCarteDTO();
                    break;
                case "CenterReportChart":
                    rb = new CenterReportChartDTO();
                    break;
                case "CenterReportCondition":
                    rb = new CenterReportConditionDTO();
                    break;
                case "CenterReportCroise":
                    rb = new CenterReportTableauCroiseDTO();
                    break;
                case "CenterReportErreur":
                    rb = new CenterReportErreurDTO();
                    break;
                case "CenterReportKPI":
                    rb = new CenterReportKPIDTO();
                    break;
                case "CenterReportListing":
                    rb = new CenterReportListingDTO();
                    break;
                case "CenterReportTexte":
                    rb = new CenterReportTexteDTO();
                    break;
                default:
                    // An unknown key throws instead of returning an error result.
                    // TryChargerCenterReportBase never gets here, because it only passes keys from
                    // ClesReportDTO, all of which have a case.
                    throw new ArgumentOutOfRangeException( "CenterReportBaseDTO.CreerAndChargerCenterReportDepuisCle.Cle Non Gérée" );
            }

            // isChargerDepuisGray is always false on this path. Charger dispatches to the subclass
            // override, which loads the shared fields through base.Charger.
            rb.Charger( groupeDuReport, args, false );

            return rb;
        }
        public static List< string > ClesReportDTO()
        {
            // A new list is built on every call, so callers may change it; its order sets the
            // match priority in TryChargerCenterReportBase.
            return new List< string > { "CenterReportCarte",
                                        "CenterReportChart",
                                        "CenterReportCondition",
                                        "CenterReportCroise",
                                        "CenterReportErreur",
                                        "CenterReportKPI",
                                        "CenterReportListing",
                                        "CenterReportTexte" };
        }
        //Methode IEnregistrable
        public virtual RetourAvecListErreur Charger( GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray )
        {
            // Reset first so any key missing from the group leaves its field at the default, not
            // at a value from an earlier load. It also supplies the empty IdReportAssocied,
            // ElementsObsoletes and FormatTitre that the next lines fill in place.
            Initialiser();

            var result = new RetourAvecListErreur();
            Id = groupe.GetProprieteAndRemove( "id" );
            Type = groupe.GetProprieteAsNullableAndRemove< EnumCenterReportDTO >( "type" );
            groupe.FillIListAndRemove( IdReportAssocied, "idReferedReports" );
            IsDetailVide = groupe.GetProprieteAndRemove( "isEmptyDetail", false );
            // Only the errors from loading the deprecated items are gathered into result; the
            // other fields add nothing to it.
            result.AddRange( groupe.GetListAndRemove( ElementsObsoletes, isChargerDepuisGray, args, "deprecatedItems", null, _ => new ElementObsoleteDTO() ) );
            groupe.ChargerIEnregistrable( isChargerDepuisGray, args, FormatTitre, "titleFormat" );
            DateDernierMiseAJourDonnees = groupe.GetProprieteAndRemove( "dateLastETLUpdate" );
            EtatHorodatageReport = groupe.GetProprieteAndRemove( "etatHorodatage", EnumEtatHorodatageReport.DonneesDisponible );

            return result;
        }
        public virtual void Enregistrer( GroupePersistantDico groupe, EnumEnregistrerArgs args )
        {
            groupe.AjouterValeur( Id, "id" );
            // Type is written only when it has a value, so a report with no type loads back with
            // Type null.
            if( Type != null )
                groupe.AjouterValeur( Type.Value, "type" );
            groupe.AjouterFromIList( IdReportAssocied, "idReferedReports" );
            // The third argument is the same default Charger uses when the key is missing, so
            // saving and loading stay symmetric.
            groupe.AjouterValeur( IsDetailVide, "isEmptyDetail", false );
            groupe.AjouterFromList( args, ElementsObsoletes, "deprecatedItems" );
            groupe.AjouterIEnregistrable( args, FormatTitre, true, "titleFormat" );
            groupe.AjouterValeur( DateDernierMiseAJourDonnees, "dateLastETLUpdate" );
            groupe.AjouterValeur( EtatHorodatageReport, "etatHorodatage", EnumEtatHorodatageReport.DonneesDisponible );

        }

        //Methode ICopyable
        public virtual void Copy( ICopyable elementACopier, CopyArgs copyArgs )
        {
            var business = elementACopier as CenterReportBaseDTO;
            // A source that is not a CenterReportBaseDTO is rejected with InterneException naming
            // both runtime types.
            if( business == null )
            {
                throw new MyCore.FW.Classe.InterneException( "ReferentielExpert.TryCopy de " + elementACopier.GetType() + " vers " + GetType() );
            }
            Id = business.Id;
            Type = business.Type;
            // A new list is made so that later changes to either report's id list do not show up
            // in the other.
            IdReportAssocied = new List< string >( business.IdReportAssocied );
            IsDetailVide = business.IsDetailVide;
            // Obsolete items and the title format are copied into this instance's existing list
            // and object, so both must be non-null, which Initialiser ensures.
            Cloneur.CopyList( ElementsObsoletes, business.ElementsObsoletes, copyArgs );
            FormatTitre.Copy( business.FormatTitre, copyArgs );
            DateDernierMiseAJourDonnees = business.DateDernierMiseAJourDonnees;
            EtatHorodatageReport = business.EtatHorodatageReport;
        }
        /// <summary>
        /// Each concrete report returns a new empty instance of its own type.
        /// </summary>
        public abstract ICopyable CreerInstance();

        //Methode Propre
        protected virtual void Initialiser()
        {
            Id = null;
            Type = null;
            IdReportAssocied = new List< string >();
            IsDetailVide = false;
            ElementsObsoletes = new List< ElementObsoleteDTO >();
            FormatTitre = new FormatTitreDTO();
            DateDernierMiseAJourDonnees = null;
            EtatHorodatageReport = EnumEtatHorodatageReport.DonneesDisponible;
        }
        public virtual string Cle => "CenterReportCarte";
    }
}
