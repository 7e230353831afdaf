/*
 * Holds a map report, which adds to the shared fields of CenterReportBaseDTO: location fields,
 * tooltips, an optional choropleth indicator, an optional marker indicator, zoom, centering and
 * legend settings. Charger first lets the base reset and load, then reads the map keys, creating
 * each optional indicator only when its key is in the group. Enregistrer writes the base keys and
 * then the map keys with matching defaults, and Copy runs the base copy before deep-copying the
 * map fields. Initialiser leaves IndicateurChoroplethe untouched and sets IndicateurMarqueur to
 * null, so both indicators stay unset unless loaded or copied.
 */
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
    /// This Cle matches the Cle property and the switch case in CenterReportBaseDTO that builds
    /// this class.
    /// </summary>
    [DataContract]
    [ClasseAutomatized( Cle = "CenterReportCarte", HasPostCharger = true, HasPostCopy = true, HasPreCharger = true )]
    public sealed class CenterReportCarteDTO : CenterReportBaseDTO, ICopyable, IEnregistrable
    {
        public CenterReportCarteDTO()
        {
            // The base constructor has already run this override once through virtual dispatch;
            // this second call only assigns the same defaults again.
            Initialiser();
        }

        [DataMember( Name = "location" )]
        [ProprieteAutomatized( Cle = "location", ValeurParDefaut = "$_ => new CenterChampLocalisationDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet )]
        public List< CenterChampLocalisationDTO > ChampsLocalisation { get; set; }

        [DataMember( Name = "choroplethIndicator" )]
        [ProprieteAutomatized( Cle = "choroplethIndicator", ValeurParDefaut = "$new CenterChampIndicateurChoroplethesDTO()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet, IsInitialiser = false, ConditionEnregistrer = "IndicateurChoroplethe != null", ConditionCharger = "false" )]
        public CenterChampIndicateurChoroplethesDTO IndicateurChoroplethe { get; set; }

        [DataMember( Name = "markerIndicator" )]
        [ProprieteAutomatized( Cle = "markerIndicator", IsCopyable = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = null, ConditionCharger = "IndicateurMarqueur is not null" )]
        public CenterChampIndicateurMarqueurDTO IndicateurMarqueur { get; set; }

        [DataMember( Name = "tooltips" )]
        [ProprieteAutomatized( Cle = "tooltips", ValeurParDefaut = "$_ => new CenterChampIndicateurInfobulleDTO()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet )]
        public List< CenterChampIndicateurInfobulleDTO > InfoBulles { get; set; }

        [DataMember( Name = "zoom" )]
        [ProprieteAutomatized( Cle = "zoom", ValeurParDefaut = 0 )]
        public int Zoom { get; set; }

        [DataMember( Name = "centering" )]
        [ProprieteAutomatized( Cle = "centering", ValeurParDefaut = null )]
        public string Centrage { get; set; }

        [DataMember( Name = "isDisplayLegend" )]
        [ProprieteAutomatized( Cle = "isDisplayLegend", ValeurParDefaut = false )]
        public bool IsAfficherLegende { get; set; }

        [DataMember( Name = "postionLegende" )]
        [ProprieteAutomatized( Cle = "postionLegende", ValeurParDefaut = EnumPositionLegendeGraphiqueDTO.AGauche )]
        public EnumPositionLegendeGraphiqueDTO PositionLegende { get; set; }

        RetourAvecListErreur TryChargerIndicateurChoroplethe( GroupePersistantDico x, EnumEnregistrerArgs args, bool isChargerDepuisGray )
        {
            var result = new RetourAvecListErreur();

            // The indicator object is created only when the key is present. When the key is
            // absent, IndicateurChoroplethe keeps whatever value it had, since Initialiser does
            // not reset it.
            if( x.Contains( "choroplethIndicator" ) )
            {
                IndicateurChoroplethe = new CenterChampIndicateurChoroplethesDTO();
                x.ChargerIEnregistrable( isChargerDepuisGray, args, IndicateurChoroplethe, "choroplethIndicator" );
            }

            // result is never added to here, so this method reports no errors of its own.
            return result;
        }
        RetourAvecErreur TryChargerIndicateurMarqueur( GroupePersistantDico x, EnumEnregistrerArgs args, bool isChargerDepuisGray )
        {
            // This only allocates an empty indicator; Charger fills its contents later, after the
            // location list has been read.
            if( x.Contains( "markerIndicator" ) )
            {
                IndicateurMarqueur = new CenterChampIndicateurMarqueurDTO();
            }

            // It always reports success, so the early return in Charger is not taken with this
            // implementation.
            return RetourAvecErreur.OperationReussie;
        }
        void PostCopyIndicateurMarqueur( CenterReportCarteDTO x, CopyArgs y )
        {
            // When the source has no marker, the target's own marker is left as it is instead of
            // being cleared.
            if( x.IndicateurMarqueur != null )
            {
                IndicateurMarqueur = new CenterChampIndicateurMarqueurDTO();
                IndicateurMarqueur.Copy( x.IndicateurMarqueur, y );
            }
        }
        public override ICopyable CreerInstance()
        {
            return new CenterReportCarteDTO();
        }

        public override RetourAvecListErreur Charger( GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray )
        {
            var result = new RetourAvecListErreur();

            // Loading the base calls Initialiser, which dispatches to this class's override, so
            // the map fields are also reset before they are read.
            var baseResult = base.Charger( groupe, args, isChargerDepuisGray );
            // A failed base load is returned as it is, and none of the map keys are read.
            if( !baseResult.IsOperationReussie ) return baseResult;

            RetourAvecErreur deprecatedMarkerIndicationResult = TryChargerIndicateurMarqueur( groupe, args, isChargerDepuisGray );

            if( !deprecatedMarkerIndicationResult.IsOperationReussie )
            {
                result.Add( deprecatedMarkerIndicationResult );
                return result;
            }

            result.AddRange( groupe.GetListAndRemove( ChampsLocalisation, isChargerDepuisGray, args, "location", null, _ => new CenterChampLocalisationDTO() ) );

            // IndicateurMarqueur is non-null only when TryChargerIndicateurMarqueur found the key,
            // so an absent key leaves it null and nothing is loaded.
            if( IndicateurMarqueur != null )
            {
                groupe.ChargerIEnregistrable( isChargerDepuisGray, args, IndicateurMarqueur, "markerIndicator" );
            }

            result.AddRange( groupe.GetListAndRemove( InfoBulles, isChargerDepuisGray, args, "tooltips", null, _ => new CenterChampIndicateurInfobulleDTO() ) );

            // The defaults 0, false and AGauche are the values Initialiser sets and Enregistrer
            // passes.
            Zoom = groupe.GetProprieteAndRemove( "zoom", 0 );
            Centrage = groupe.GetProprieteAndRemove( "centering" );
            IsAfficherLegende = groupe.GetProprieteAndRemove( "isDisplayLegend", false );
            PositionLegende = groupe.GetProprieteAndRemove( "postionLegende", EnumPositionLegendeGraphiqueDTO.AGauche );

            // The choropleth indicator is read last, after all other map keys have been taken from
            // the group.
            RetourAvecListErreur choroplethesIndicatorResult = TryChargerIndicateurChoroplethe( groupe, args, isChargerDepuisGray );

            if( !choroplethesIndicatorResult.IsOperationReussie )
            {
                result.AddRange( choroplethesIndicatorResult );
            }

            return result;
        }
        public override void Enregistrer( GroupePersistantDico groupe, EnumEnregistrerArgs args )
        {
            base.Enregistrer( groupe, args );
            groupe.AjouterFromList( args, ChampsLocalisation, "location" );
            // It is written only when present, so a report without it saves no choroplethIndicator
            // key.
            if( IndicateurChoroplethe != null )
            {
                groupe.AjouterIEnregistrable( args, IndicateurChoroplethe, false, "choroplethIndicator" );
            }
            groupe.AjouterIEnregistrable( args, IndicateurMarqueur, false, "markerIndicator" );
            groupe.AjouterFromList( args, InfoBulles, "tooltips" );
            groupe.AjouterValeur( Zoom, "zoom", 0 );
            groupe.AjouterValeur( Centrage, "centering" );
            groupe.AjouterValeur( IsAfficherLegende, "isDisplayLegend", false );
            groupe.AjouterValeur( PositionLegende, "postionLegende", EnumPositionLegendeGraphiqueDTO.AGauche );

        }

        public override void Copy( ICopyable elementACopier, CopyArgs copyArgs )
        {
            // The base copy runs first and throws on any source that is not a center report; the
            // check below then rejects other report kinds.
            base.Copy( elementACopier, copyArgs );

            var business = elementACopier as CenterReportCarteDTO;
            if( business == null )
            {
                throw new MyCore.FW.Classe.InterneException( "ReferentielExpert.TryCopy de " + elementACopier.GetType() + " vers " + GetType() );
            }

            Cloneur.CopyList( ChampsLocalisation, business.ChampsLocalisation, copyArgs );
            // The choropleth indicator gets a new object so the copy shares no instance with the
            // source; a null source clears it.
            if( business.IndicateurChoroplethe != null )
            {
                IndicateurChoroplethe = new CenterChampIndicateurChoroplethesDTO();
                IndicateurChoroplethe.Copy( business.IndicateurChoroplethe, copyArgs );
            }
            else
            {
                IndicateurChoroplethe = null;
            }
            Cloneur.CopyList( InfoBulles, business.InfoBulles, copyArgs );
            Zoom = business.Zoom;
            Centrage = business.Centrage;
            IsAfficherLegende = business.IsAfficherLegende;
            PositionLegende = business.PositionLegende;

            // The marker indicator is copied last, by PostCopyIndicateurMarqueur.
            PostCopyIndicateurMarqueur( business, copyArgs );
        }


        protected override void Initialiser()
        {
            // Base fields are reset first. IndicateurChoroplethe is not reset here, so a value set
            // earlier survives a later Charger whose group lacks the key.
            base.Initialiser();
            ChampsLocalisation = new List< CenterChampLocalisationDTO >();
            IndicateurMarqueur = null;
            InfoBulles = new List< CenterChampIndicateurInfobulleDTO >();
            Zoom = 0;
            Centrage = null;
            IsAfficherLegende = false;
            PositionLegende = EnumPositionLegendeGraphiqueDTO.AGauche;
        }
        /// <summary>
        /// This is the same key as the ClasseAutomatized attribute and the
        /// CreerAndChargerCenterReportDepuisCle case that creates this class.
        /// </summary>
        public override string Cle => "CenterReportCarte";
    }
}
