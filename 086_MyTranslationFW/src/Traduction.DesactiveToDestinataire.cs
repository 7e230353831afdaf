/*
 * Exposes a run of read-only static string properties on the partial class Traduction, one per
 * lookup, from rs_Desactive through rs_DestinataireInactifNonInclusDansLaDiffusion. Each getter is
 * a single expression. It calls StateHolder.iih with that property's own negative integer literal
 * and ResourceStrings.iir(), passes both results to GetRessource, and returns whatever
 * GetRessource gives back. Nothing is cached or stored, so every read repeats all three calls. The
 * entries share no state among themselves and need no call order. The only thing that tells one
 * property from another is its literal, since the second argument is the same
 * ResourceStrings.iir() call in every entry.
 */
namespace MyTranslation.FW;

public static partial class Traduction
{

#region external properties

    /// <summary>
    /// Properties are in alphabetical order of name, ignoring case, and a new entry belongs at its
    /// sorted place. Each one is get-only and expression-bodied, so it has no setter and no backing
    /// field, and callers reach it as Traduction.rs_Desactive and so on.
    /// </summary>
    public static string rs_Desactive => GetRessource(StateHolder.iih(-2147028133), ResourceStrings.iir());
    /// <summary>
    /// The lowercase d in rs_desactived is part of the declared name. C# lookup is case-sensitive,
    /// so callers must write it exactly so. It is a separate member from rs_Desactive and
    /// rs_Desactivee, and each of the three passes its own literal.
    /// </summary>
    public static string rs_desactived => GetRessource(StateHolder.iih(-2147028108), ResourceStrings.iir());
    /// <summary>
    /// C# evaluates arguments left to right. A read of rs_Desactivee therefore calls
    /// StateHolder.iih(-2147028864) first, then ResourceStrings.iir(), and only then GetRessource
    /// with both results. Nothing here catches an exception from any of the three, so it reaches
    /// whoever read the property.
    /// </summary>
    public static string rs_Desactivee => GetRessource(StateHolder.iih(-2147028864), ResourceStrings.iir());
    /// <summary>
    /// Because nothing is cached, reading rs_DesactiveMsg twice makes both lookups twice. Code that
    /// uses the same text many times, as in a loop, can keep the returned string in a local instead
    /// of re-reading the property.
    /// </summary>
    public static string rs_DesactiveMsg => GetRessource(StateHolder.iih(-2147028836), ResourceStrings.iir());
    /// <summary>
    /// There is no null check or fallback text here. Whatever GetRessource returns, null included,
    /// is handed unchanged to the caller of rs_Desactiver.
    /// </summary>
    public static string rs_Desactiver => GetRessource(StateHolder.iih(-2147028822), ResourceStrings.iir());
    /// <summary>
    /// Names holding a capital X or Y, such as this one, still return the string just as
    /// GetRessource yields it. No formatting or replacement happens in the getter, and it takes no
    /// arguments, so any values a caller wants in the text must be put in after the read.
    /// </summary>
    public static string rs_DesactiverEnvoiDiffusionXDansProgrammation => GetRessource(StateHolder.iih(-2147028794), ResourceStrings.iir());
    public static string rs_DesactiverLicence => GetRessource(StateHolder.iih(-2147028750), ResourceStrings.iir());
    public static string rs_DesactiverLicenceManuellement => GetRessource(StateHolder.iih(-2147028969), ResourceStrings.iir());
    public static string rs_DesactiverLicenceXSurGroupeY => GetRessource(StateHolder.iih(-2147028932), ResourceStrings.iir());
    public static string rs_DesactiverManuellement => GetRessource(StateHolder.iih(-2147028902), ResourceStrings.iir());
    public static string rs_DesactiverPodium => GetRessource(StateHolder.iih(-2147028870), ResourceStrings.iir());
    /// <summary>
    /// Being properties rather than const fields, none of these can appear where C# demands a
    /// compile-time constant, such as a case label, an attribute argument, a const initializer or
    /// an optional parameter's default.
    /// </summary>
    public static string rs_DesactiverRecurrence => GetRessource(StateHolder.iih(-2147028580), ResourceStrings.iir());
    public static string rs_DesactiverSynchronisation => GetRessource(StateHolder.iih(-2147028558), ResourceStrings.iir());
    /// <summary>
    /// The literals don't follow the order of the names. This entry passes -2147028513, while
    /// rs_DesactiverSynchronisation just above passes -2147028558 and rs_Descendre just below
    /// passes -2147028486, so the number for a new property can't be inferred from its neighbours.
    /// </summary>
    public static string rs_DesaffectionDeLaPageXAuMotY => GetRessource(StateHolder.iih(-2147028513), ResourceStrings.iir());
    public static string rs_Descendre => GetRessource(StateHolder.iih(-2147028486), ResourceStrings.iir());
    /// <summary>
    /// Renaming a property leaves the text it returns unchanged, as the name takes no part in the
    /// lookup. Altering its literal is what points it at a different entry, and callers keep
    /// compiling with no sign of the change.
    /// </summary>
    public static string rs_DescendreFiltre => GetRessource(StateHolder.iih(-2147028713), ResourceStrings.iir());
    public static string rs_DescendreRequete => GetRessource(StateHolder.iih(-2147028690), ResourceStrings.iir());
    /// <summary>
    /// This entry sorts after rs_DescendreRequete because case is ignored: descendre and deschamps
    /// first differ at the fifth letter, where e comes before h.
    /// </summary>
    public static string rs_DesChampsReportSontEnErreurX => GetRessource(StateHolder.iih(-2147028672), ResourceStrings.iir());
    public static string rs_DesColonnesDans => GetRessource(StateHolder.iih(-2147028626), ResourceStrings.iir());
    public static string rs_DesColonnesParRapportA => GetRessource(StateHolder.iih(-2147029375), ResourceStrings.iir());
    /// <summary>
    /// This starts the largest block, the rs_Description entries running down to
    /// rs_DescriptionZoneTexte. A read here traces as StateHolder.iih(-2147029343), then
    /// ResourceStrings.iir(), then GetRessource with those two results, the same steps as every
    /// other entry with only the literal changed.
    /// </summary>
    public static string rs_Description => GetRessource(StateHolder.iih(-2147029343), ResourceStrings.iir());
    public static string rs_DescriptionAbs => GetRessource(StateHolder.iih(-2147029316), ResourceStrings.iir());
    /// <summary>
    /// The seven rs_DescriptionAjoute entries cover Annee, Heure, Jour, Minute, Mois, Seconde and
    /// Semaine, each with its own literal. Their numbers run -2147029292, -2147029260, then
    /// -2147029484, so even within one group they aren't sequential.
    /// </summary>
    public static string rs_DescriptionAjouteAnnee => GetRessource(StateHolder.iih(-2147029292), ResourceStrings.iir());
    public static string rs_DescriptionAjouteHeure => GetRessource(StateHolder.iih(-2147029260), ResourceStrings.iir());
    public static string rs_DescriptionAjouteJour => GetRessource(StateHolder.iih(-2147029484), ResourceStrings.iir());
    public static string rs_DescriptionAjouteMinute => GetRessource(StateHolder.iih(-2147029451), ResourceStrings.iir());
    public static string rs_DescriptionAjouteMois => GetRessource(StateHolder.iih(-2147029420), ResourceStrings.iir());
    public static string rs_DescriptionAjouteSeconde => GetRessource(StateHolder.iih(-2147029387), ResourceStrings.iir());
    public static string rs_DescriptionAjouteSemaine => GetRessource(StateHolder.iih(-2147029097), ResourceStrings.iir());
    public static string rs_DescriptionAleatoire => GetRessource(StateHolder.iih(-2147029071), ResourceStrings.iir());
    public static string rs_DescriptionAnnee => GetRessource(StateHolder.iih(-2147029033), ResourceStrings.iir());
    public static string rs_DescriptionAnneeEntre => GetRessource(StateHolder.iih(-2147029015), ResourceStrings.iir());
    public static string rs_DescriptionArrondit => GetRessource(StateHolder.iih(-2147029234), ResourceStrings.iir());
    public static string rs_DescriptionArronditA => GetRessource(StateHolder.iih(-2147029203), ResourceStrings.iir());
    public static string rs_DescriptionArronditInferieur => GetRessource(StateHolder.iih(-2147029181), ResourceStrings.iir());
    public static string rs_DescriptionArronditSuperieur => GetRessource(StateHolder.iih(-2147029143), ResourceStrings.iir());
    /// <summary>
    /// The same seven suffixes, Booleen, Date, DateHeure, Decimal, Entier, Heure and Texte, recur
    /// as full sets under rs_DescriptionAttribut, rs_DescriptionExcel, rs_DescriptionSQL and
    /// rs_DescriptionZone. A suffix added to one set has no counterpart in the others until a
    /// property is declared there too, and any caller naming a missing one fails to compile.
    /// </summary>
    public static string rs_DescriptionAttributBooleen => GetRessource(StateHolder.iih(-2147029865), ResourceStrings.iir());
    public static string rs_DescriptionAttributDate => GetRessource(StateHolder.iih(-2147029837), ResourceStrings.iir());
    public static string rs_DescriptionAttributDateHeure => GetRessource(StateHolder.iih(-2147029806), ResourceStrings.iir());
    public static string rs_DescriptionAttributDecimal => GetRessource(StateHolder.iih(-2147029768), ResourceStrings.iir());
    public static string rs_DescriptionAttributEntier => GetRessource(StateHolder.iih(-2147029980), ResourceStrings.iir());
    public static string rs_DescriptionAttributHeure => GetRessource(StateHolder.iih(-2147029951), ResourceStrings.iir());
    public static string rs_DescriptionAttributTexte => GetRessource(StateHolder.iih(-2147029917), ResourceStrings.iir());
    public static string rs_DescriptionAujourdhui => GetRessource(StateHolder.iih(-2147029619), ResourceStrings.iir());
    /// <summary>
    /// The three rs_DescriptionBooleenEn entries are independent lookups. No fields are declared
    /// here, so reading one neither fills in nor changes what another returns.
    /// </summary>
    public static string rs_DescriptionBooleenEnEntier => GetRessource(StateHolder.iih(-2147029598), ResourceStrings.iir());
    public static string rs_DescriptionBooleenEnNumerique => GetRessource(StateHolder.iih(-2147029554), ResourceStrings.iir());
    public static string rs_DescriptionBooleenEnTexte => GetRessource(StateHolder.iih(-2147029513), ResourceStrings.iir());
    /// <summary>
    /// rs_DescriptionBracket1 and rs_DescriptionBracket2 are distinct members with distinct
    /// literals; the trailing digit belongs to the name, as with rs_DescriptionDu0 below.
    /// </summary>
    public static string rs_DescriptionBracket1 => GetRessource(StateHolder.iih(-2147029744), ResourceStrings.iir());
    public static string rs_DescriptionBracket2 => GetRessource(StateHolder.iih(-2147029705), ResourceStrings.iir());
    public static string rs_DescriptionCapitaleDuPays => GetRessource(StateHolder.iih(-2147029686), ResourceStrings.iir());
    public static string rs_DescriptionCaractere => GetRessource(StateHolder.iih(-2147029641), ResourceStrings.iir());
    public static string rs_DescriptionCarre => GetRessource(StateHolder.iih(-2147030379), ResourceStrings.iir());
    public static string rs_DescriptionCherche => GetRessource(StateHolder.iih(-2147030353), ResourceStrings.iir());
    public static string rs_DescriptionChercheAPartir => GetRessource(StateHolder.iih(-2147030333), ResourceStrings.iir());
    public static string rs_DescriptionCodePostalExiste => GetRessource(StateHolder.iih(-2147030292), ResourceStrings.iir());
    public static string rs_DescriptionCommencePar => GetRessource(StateHolder.iih(-2147030517), ResourceStrings.iir());
    public static string rs_DescriptionCommuneExiste => GetRessource(StateHolder.iih(-2147030485), ResourceStrings.iir());
    public static string rs_DescriptionComprisEntre => GetRessource(StateHolder.iih(-2147030443), ResourceStrings.iir());
    public static string rs_DescriptionConcatene => GetRessource(StateHolder.iih(-2147030412), ResourceStrings.iir());
    public static string rs_DescriptionContient => GetRessource(StateHolder.iih(-2147030134), ResourceStrings.iir());
    public static string rs_DescriptionCorrespondance => GetRessource(StateHolder.iih(-2147030103), ResourceStrings.iir());
    public static string rs_DescriptionDateEnDateSAP => GetRessource(StateHolder.iih(-2147030070), ResourceStrings.iir());
    public static string rs_DescriptionDateEnTexte => GetRessource(StateHolder.iih(-2147030028), ResourceStrings.iir());
    /// <summary>
    /// rs_DescriptionDateETL and rs_DescriptionDateETLOK are separate entries with separate
    /// literals. Neither getter reads the other, so either can be changed without touching its
    /// neighbour.
    /// </summary>
    public static string rs_DescriptionDateETL => GetRessource(StateHolder.iih(-2147030252), ResourceStrings.iir());
    public static string rs_DescriptionDateETLOK => GetRessource(StateHolder.iih(-2147030232), ResourceStrings.iir());
    public static string rs_DescriptionDateHeureEnNumerique => GetRessource(StateHolder.iih(-2147030194), ResourceStrings.iir());
    public static string rs_DescriptionDateHeureEnTexte => GetRessource(StateHolder.iih(-2147030159), ResourceStrings.iir());
    public static string rs_DescriptionDateSAPEnDate => GetRessource(StateHolder.iih(-2147030884), ResourceStrings.iir());
    public static string rs_DescriptionDeLaDiffusion => GetRessource(StateHolder.iih(-2147030850), ResourceStrings.iir());
    public static string rs_DescriptionDesChampsX => GetRessource(StateHolder.iih(-2147030824), ResourceStrings.iir());
    public static string rs_DescriptionDifferentDe => GetRessource(StateHolder.iih(-2147030791), ResourceStrings.iir());
    public static string rs_DescriptionDroite => GetRessource(StateHolder.iih(-2147031015), ResourceStrings.iir());
    /// <summary>
    /// rs_DescriptionDu0 sits before rs_DescriptionDuChamp because the digit 0 sorts ahead of any
    /// letter, and ignoring case leaves digits as they are.
    /// </summary>
    public static string rs_DescriptionDu0 => GetRessource(StateHolder.iih(-2147030990), ResourceStrings.iir());
    public static string rs_DescriptionDuChamp => GetRessource(StateHolder.iih(-2147030966), ResourceStrings.iir());
    public static string rs_DescriptionDuChampX => GetRessource(StateHolder.iih(-2147030930), ResourceStrings.iir());
    public static string rs_DescriptionEgalA => GetRessource(StateHolder.iih(-2147030643), ResourceStrings.iir());
    public static string rs_DescriptionEncodeDate => GetRessource(StateHolder.iih(-2147030617), ResourceStrings.iir());
    public static string rs_DescriptionEncodeDateHeure => GetRessource(StateHolder.iih(-2147030588), ResourceStrings.iir());
    public static string rs_DescriptionEnregistrementPrecedent => GetRessource(StateHolder.iih(-2147030560), ResourceStrings.iir());
    public static string rs_DescriptionEstDateHeure => GetRessource(StateHolder.iih(-2147030764), ResourceStrings.iir());
    public static string rs_DescriptionEstDecimal => GetRessource(StateHolder.iih(-2147030729), ResourceStrings.iir());
    public static string rs_DescriptionEstEntier => GetRessource(StateHolder.iih(-2147030700), ResourceStrings.iir());
    public static string rs_DescriptionEstVide => GetRessource(StateHolder.iih(-2147030678), ResourceStrings.iir());
    public static string rs_DescriptionEt => GetRessource(StateHolder.iih(-2147031410), ResourceStrings.iir());
    public static string rs_DescriptionExcelBooleen => GetRessource(StateHolder.iih(-2147031385), ResourceStrings.iir());
    public static string rs_DescriptionExcelDate => GetRessource(StateHolder.iih(-2147031354), ResourceStrings.iir());
    public static string rs_DescriptionExcelDateHeure => GetRessource(StateHolder.iih(-2147031324), ResourceStrings.iir());
    public static string rs_DescriptionExcelDecimal => GetRessource(StateHolder.iih(-2147031551), ResourceStrings.iir());
    public static string rs_DescriptionExcelEntier => GetRessource(StateHolder.iih(-2147031520), ResourceStrings.iir());
    public static string rs_DescriptionExcelHeure => GetRessource(StateHolder.iih(-2147031488), ResourceStrings.iir());
    public static string rs_DescriptionExcelTexte => GetRessource(StateHolder.iih(-2147031455), ResourceStrings.iir());
    public static string rs_DescriptionExp => GetRessource(StateHolder.iih(-2147031162), ResourceStrings.iir());
    public static string rs_DescriptionExtrait => GetRessource(StateHolder.iih(-2147031138), ResourceStrings.iir());
    public static string rs_DescriptionExtraitDate => GetRessource(StateHolder.iih(-2147031118), ResourceStrings.iir());
    public static string rs_DescriptionExtraitHeure => GetRessource(StateHolder.iih(-2147031086), ResourceStrings.iir());
    public static string rs_DescriptionFaux => GetRessource(StateHolder.iih(-2147031043), ResourceStrings.iir());
    public static string rs_DescriptionFinitPar => GetRessource(StateHolder.iih(-2147031276), ResourceStrings.iir());
    public static string rs_DescriptionFonctionTelbeZa => GetRessource(StateHolder.iih(-2147031253), ResourceStrings.iir());
    public static string rs_DescriptionGauche => GetRessource(StateHolder.iih(-2147031210), ResourceStrings.iir());
    public static string rs_DescriptionGuillemet => GetRessource(StateHolder.iih(-2147031189), ResourceStrings.iir());
    public static string rs_DescriptionHeure => GetRessource(StateHolder.iih(-2147031927), ResourceStrings.iir());
    public static string rs_DescriptionHeureEnNumerique => GetRessource(StateHolder.iih(-2147031901), ResourceStrings.iir());
    public static string rs_DescriptionHeureEnTexte => GetRessource(StateHolder.iih(-2147031858), ResourceStrings.iir());
    public static string rs_DescriptionHeureEntre => GetRessource(StateHolder.iih(-2147031831), ResourceStrings.iir());
    public static string rs_DescriptionInferieurA => GetRessource(StateHolder.iih(-2147032050), ResourceStrings.iir());
    public static string rs_DescriptionInferieurOuEgalA => GetRessource(StateHolder.iih(-2147032017), ResourceStrings.iir());
    public static string rs_DescriptionInsere => GetRessource(StateHolder.iih(-2147031990), ResourceStrings.iir());
    public static string rs_DescriptionJour => GetRessource(StateHolder.iih(-2147031953), ResourceStrings.iir());
    /// <summary>
    /// rs_DescriptionJourDeLAnnee and rs_DescriptionJourDeLaSemaine sort as shown because case is
    /// ignored: after jourdela they differ at n against s.
    /// </summary>
    public static string rs_DescriptionJourDeLAnnee => GetRessource(StateHolder.iih(-2147031674), ResourceStrings.iir());
    public static string rs_DescriptionJourDeLaSemaine => GetRessource(StateHolder.iih(-2147031647), ResourceStrings.iir());
    public static string rs_DescriptionJourEntre => GetRessource(StateHolder.iih(-2147031603), ResourceStrings.iir());
    /// <summary>
    /// rs_DescriptionJoursDansLAnnee, JoursDansLeMois, JoursDansUneAnnee and JoursDansUnMois are
    /// four separate members whose names differ by a few letters. Each has its own literal, so
    /// picking the wrong one still compiles but reads a different entry.
    /// </summary>
    public static string rs_DescriptionJoursDansLAnnee => GetRessource(StateHolder.iih(-2147031581), ResourceStrings.iir());
    public static string rs_DescriptionJoursDansLeMois => GetRessource(StateHolder.iih(-2147031793), ResourceStrings.iir());
    public static string rs_DescriptionJoursDansUneAnnee => GetRessource(StateHolder.iih(-2147031765), ResourceStrings.iir());
    public static string rs_DescriptionJoursDansUnMois => GetRessource(StateHolder.iih(-2147031727), ResourceStrings.iir());
    public static string rs_DescriptionLongueur => GetRessource(StateHolder.iih(-2147031683), ResourceStrings.iir());
    /// <summary>
    /// Reading rs_DescriptionMaintenant traces as StateHolder.iih(-2147032432), then
    /// ResourceStrings.iir(), then GetRessource. As with every entry, the getter passes nothing
    /// else to the lookup.
    /// </summary>
    public static string rs_DescriptionMaintenant => GetRessource(StateHolder.iih(-2147032432), ResourceStrings.iir());
    public static string rs_DescriptionMajuscule => GetRessource(StateHolder.iih(-2147032399), ResourceStrings.iir());
    public static string rs_DescriptionMax => GetRessource(StateHolder.iih(-2147032361), ResourceStrings.iir());
    public static string rs_DescriptionMilieu => GetRessource(StateHolder.iih(-2147032337), ResourceStrings.iir());
    public static string rs_DescriptionMilliSeconde => GetRessource(StateHolder.iih(-2147032576), ResourceStrings.iir());
    public static string rs_DescriptionMin => GetRessource(StateHolder.iih(-2147032541), ResourceStrings.iir());
    public static string rs_DescriptionMinuscule => GetRessource(StateHolder.iih(-2147032517), ResourceStrings.iir());
    public static string rs_DescriptionMinute => GetRessource(StateHolder.iih(-2147032487), ResourceStrings.iir());
    public static string rs_DescriptionMinuteEntre => GetRessource(StateHolder.iih(-2147032462), ResourceStrings.iir());
    public static string rs_DescriptionMinutesDuJour => GetRessource(StateHolder.iih(-2147032174), ResourceStrings.iir());
    public static string rs_DescriptionMod => GetRessource(StateHolder.iih(-2147032132), ResourceStrings.iir());
    public static string rs_DescriptionMois => GetRessource(StateHolder.iih(-2147032108), ResourceStrings.iir());
    public static string rs_DescriptionMoisEntre => GetRessource(StateHolder.iih(-2147032081), ResourceStrings.iir());
    public static string rs_DescriptionNeCommencePasPar => GetRessource(StateHolder.iih(-2147032307), ResourceStrings.iir());
    public static string rs_DescriptionNeContientPas => GetRessource(StateHolder.iih(-2147032280), ResourceStrings.iir());
    public static string rs_DescriptionNeFinitPasPar => GetRessource(StateHolder.iih(-2147032246), ResourceStrings.iir());
    public static string rs_DescriptionNomBaseDeDonnee => GetRessource(StateHolder.iih(-2147032204), ResourceStrings.iir());
    public static string rs_DescriptionNomCommuneDepuisCodePostal => GetRessource(StateHolder.iih(-2147032944), ResourceStrings.iir());
    public static string rs_DescriptionNomCommuneExiste => GetRessource(StateHolder.iih(-2147032895), ResourceStrings.iir());
    public static string rs_DescriptionNomConnexion => GetRessource(StateHolder.iih(-2147032852), ResourceStrings.iir());
    public static string rs_DescriptionNomDepartementDepuisNumero => GetRessource(StateHolder.iih(-2147033073), ResourceStrings.iir());
    public static string rs_DescriptionNomDepartementExiste => GetRessource(StateHolder.iih(-2147033028), ResourceStrings.iir());
    public static string rs_DescriptionNomModele => GetRessource(StateHolder.iih(-2147032985), ResourceStrings.iir());
    public static string rs_DescriptionNomModeleComplet => GetRessource(StateHolder.iih(-2147032699), ResourceStrings.iir());
    public static string rs_DescriptionNomPaysExiste => GetRessource(StateHolder.iih(-2147032672), ResourceStrings.iir());
    public static string rs_DescriptionNomPropre => GetRessource(StateHolder.iih(-2147032638), ResourceStrings.iir());
    public static string rs_DescriptionNomRegionExiste => GetRessource(StateHolder.iih(-2147032608), ResourceStrings.iir());
    public static string rs_DescriptionNon => GetRessource(StateHolder.iih(-2147032820), ResourceStrings.iir());
    public static string rs_DescriptionNonComprisEntre => GetRessource(StateHolder.iih(-2147032796), ResourceStrings.iir());
    public static string rs_DescriptionNormalise => GetRessource(StateHolder.iih(-2147032768), ResourceStrings.iir());
    public static string rs_DescriptionNormaliseCommune => GetRessource(StateHolder.iih(-2147032730), ResourceStrings.iir());
    public static string rs_DescriptionNormaliseDepartement => GetRessource(StateHolder.iih(-2147033459), ResourceStrings.iir());
    public static string rs_DescriptionNormalisePays => GetRessource(StateHolder.iih(-2147033420), ResourceStrings.iir());
    public static string rs_DescriptionNormaliseRegion => GetRessource(StateHolder.iih(-2147033386), ResourceStrings.iir());
    public static string rs_DescriptionNumeriqueEnBooleen => GetRessource(StateHolder.iih(-2147033358), ResourceStrings.iir());
    public static string rs_DescriptionNumeriqueEnDate => GetRessource(StateHolder.iih(-2147033573), ResourceStrings.iir());
    public static string rs_DescriptionNumeriqueEnDateHeure => GetRessource(StateHolder.iih(-2147033529), ResourceStrings.iir());
    public static string rs_DescriptionNumeriqueEnHeure => GetRessource(StateHolder.iih(-2147033490), ResourceStrings.iir());
    public static string rs_DescriptionNumeriqueEnTexte => GetRessource(StateHolder.iih(-2147033195), ResourceStrings.iir());
    public static string rs_DescriptionNumeroDepartementDeCommune => GetRessource(StateHolder.iih(-2147033168), ResourceStrings.iir());
    public static string rs_DescriptionNumeroDepartementDepuisNom => GetRessource(StateHolder.iih(-2147033119), ResourceStrings.iir());
    public static string rs_DescriptionNumeroDepartementExiste => GetRessource(StateHolder.iih(-2147033322), ResourceStrings.iir());
    public static string rs_DescriptionNumeroLigne => GetRessource(StateHolder.iih(-2147033286), ResourceStrings.iir());
    public static string rs_DescriptionOu => GetRessource(StateHolder.iih(-2147033254), ResourceStrings.iir());
    public static string rs_DescriptionPrefectureDeDepartement => GetRessource(StateHolder.iih(-2147033229), ResourceStrings.iir());
    public static string rs_DescriptionPuissance => GetRessource(StateHolder.iih(-2147033945), ResourceStrings.iir());
    public static string rs_DescriptionRacineCarre => GetRessource(StateHolder.iih(-2147033915), ResourceStrings.iir());
    public static string rs_DescriptionReEncodeDate => GetRessource(StateHolder.iih(-2147033883), ResourceStrings.iir());
    /// <summary>
    /// rs_DescriptionRegExExtraire, rs_DescriptionRegExp and rs_DescriptionRegExRemplacer sort as
    /// e, p, r after regex once case is ignored, which is why RegExp sits between the other two.
    /// </summary>
    public static string rs_DescriptionRegExExtraire => GetRessource(StateHolder.iih(-2147034108), ResourceStrings.iir());
    public static string rs_DescriptionRegExp => GetRessource(StateHolder.iih(-2147034074), ResourceStrings.iir());
    public static string rs_DescriptionRegExRemplacer => GetRessource(StateHolder.iih(-2147034053), ResourceStrings.iir());
    public static string rs_DescriptionRegionDeDepartement => GetRessource(StateHolder.iih(-2147034012), ResourceStrings.iir());
    public static string rs_DescriptionRepeteDroite => GetRessource(StateHolder.iih(-2147033716), ResourceStrings.iir());
    public static string rs_DescriptionRepeteGauche => GetRessource(StateHolder.iih(-2147033681), ResourceStrings.iir());
    public static string rs_DescriptionSeconde => GetRessource(StateHolder.iih(-2147033650), ResourceStrings.iir());
    public static string rs_DescriptionSecondeDeLHeure => GetRessource(StateHolder.iih(-2147033630), ResourceStrings.iir());
    public static string rs_DescriptionSecondeEntre => GetRessource(StateHolder.iih(-2147033842), ResourceStrings.iir());
    public static string rs_DescriptionSemaine => GetRessource(StateHolder.iih(-2147033815), ResourceStrings.iir());
    public static string rs_DescriptionSemaineDuMois => GetRessource(StateHolder.iih(-2147033779), ResourceStrings.iir());
    public static string rs_DescriptionSemaineEntre => GetRessource(StateHolder.iih(-2147033745), ResourceStrings.iir());
    /// <summary>
    /// After si, the bare rs_DescriptionSi comes first, then Signe, SiSuccessif, SiVideZero and
    /// SiZeroVide by their next letters g, s, v and z. SiVideZero and SiZeroVide use the same words
    /// in swapped order but are two separate members with two literals.
    /// </summary>
    public static string rs_DescriptionSi => GetRessource(StateHolder.iih(-2147034482), ResourceStrings.iir());
    public static string rs_DescriptionSigne => GetRessource(StateHolder.iih(-2147034457), ResourceStrings.iir());
    public static string rs_DescriptionSiSuccessif => GetRessource(StateHolder.iih(-2147034439), ResourceStrings.iir());
    public static string rs_DescriptionSiVideZero => GetRessource(StateHolder.iih(-2147034407), ResourceStrings.iir());
    public static string rs_DescriptionSiZeroVide => GetRessource(StateHolder.iih(-2147034370), ResourceStrings.iir());
    /// <summary>
    /// Each rs_DescriptionSQL type has a WithAggreg twin: Booleen, Date, DateHeure, Decimal,
    /// Entier, Heure and Texte make seven pairs, fourteen properties in all. The twin is a separate
    /// lookup with its own literal, so changing one member of a pair leaves the other's text as it
    /// was.
    /// </summary>
    public static string rs_DescriptionSQLBooleen => GetRessource(StateHolder.iih(-2147034593), ResourceStrings.iir());
    public static string rs_DescriptionSQLBooleenWithAggreg => GetRessource(StateHolder.iih(-2147034564), ResourceStrings.iir());
    public static string rs_DescriptionSQLDate => GetRessource(StateHolder.iih(-2147034521), ResourceStrings.iir());
    public static string rs_DescriptionSQLDateHeure => GetRessource(StateHolder.iih(-2147034501), ResourceStrings.iir());
    /// <summary>
    /// Sorting puts rs_DescriptionSQLDateHeureWithAggreg ahead of rs_DescriptionSQLDateWithAggreg
    /// because, after sqldate, the next letters are h and w. A pair's twin therefore need not sit
    /// directly under its plain form.
    /// </summary>
    public static string rs_DescriptionSQLDateHeureWithAggreg => GetRessource(StateHolder.iih(-2147034214), ResourceStrings.iir());
    public static string rs_DescriptionSQLDateWithAggreg => GetRessource(StateHolder.iih(-2147034161), ResourceStrings.iir());
    public static string rs_DescriptionSQLDecimal => GetRessource(StateHolder.iih(-2147034123), ResourceStrings.iir());
    public static string rs_DescriptionSQLDecimalWithAggreg => GetRessource(StateHolder.iih(-2147034358), ResourceStrings.iir());
    public static string rs_DescriptionSQLEntier => GetRessource(StateHolder.iih(-2147034307), ResourceStrings.iir());
    public static string rs_DescriptionSQLEntierWithAggreg => GetRessource(StateHolder.iih(-2147034285), ResourceStrings.iir());
    public static string rs_DescriptionSQLHeure => GetRessource(StateHolder.iih(-2147034245), ResourceStrings.iir());
    public static string rs_DescriptionSQLHeureWithAggreg => GetRessource(StateHolder.iih(-2147034978), ResourceStrings.iir());
    public static string rs_DescriptionSQLTexte => GetRessource(StateHolder.iih(-2147034937), ResourceStrings.iir());
    public static string rs_DescriptionSQLTexteWithAggreg => GetRessource(StateHolder.iih(-2147034918), ResourceStrings.iir());
    /// <summary>
    /// rs_DescriptionSubstitue follows the SQL entries because, ignoring case, sq comes before su.
    /// </summary>
    public static string rs_DescriptionSubstitue => GetRessource(StateHolder.iih(-2147035133), ResourceStrings.iir());
    public static string rs_DescriptionSuperieurA => GetRessource(StateHolder.iih(-2147035103), ResourceStrings.iir());
    public static string rs_DescriptionSuperieurOuEgalA => GetRessource(StateHolder.iih(-2147035066), ResourceStrings.iir());
    public static string rs_DescriptionSupprime => GetRessource(StateHolder.iih(-2147035027), ResourceStrings.iir());
    public static string rs_DescriptionSupprimeEspace => GetRessource(StateHolder.iih(-2147034752), ResourceStrings.iir());
    public static string rs_DescriptionSupprimeEspaceDroite => GetRessource(StateHolder.iih(-2147034707), ResourceStrings.iir());
    public static string rs_DescriptionSupprimeEspaceGauche => GetRessource(StateHolder.iih(-2147034668), ResourceStrings.iir());
    /// <summary>
    /// rs_DescriptionTexte and the five rs_DescriptionTexteEn entries below it (Booleen, Date,
    /// DateHeure, Heure, Numerique) are separate lookups. They mirror the five
    /// rs_DescriptionNumeriqueEn entries (Booleen, Date, DateHeure, Heure, Texte), but no code
    /// links the two sets.
    /// </summary>
    public static string rs_DescriptionTexte => GetRessource(StateHolder.iih(-2147034625), ResourceStrings.iir());
    public static string rs_DescriptionTexteEnBooleen => GetRessource(StateHolder.iih(-2147034863), ResourceStrings.iir());
    public static string rs_DescriptionTexteEnDate => GetRessource(StateHolder.iih(-2147034830), ResourceStrings.iir());
    public static string rs_DescriptionTexteEnDateHeure => GetRessource(StateHolder.iih(-2147034798), ResourceStrings.iir());
    public static string rs_DescriptionTexteEnHeure => GetRessource(StateHolder.iih(-2147034759), ResourceStrings.iir());
    public static string rs_DescriptionTexteEnNumerique => GetRessource(StateHolder.iih(-2147035496), ResourceStrings.iir());
    public static string rs_DescriptionTronque => GetRessource(StateHolder.iih(-2147035449), ResourceStrings.iir());
    public static string rs_DescriptionTronqueA => GetRessource(StateHolder.iih(-2147035429), ResourceStrings.iir());
    public static string rs_DescriptionVide => GetRessource(StateHolder.iih(-2147035394), ResourceStrings.iir());
    public static string rs_DescriptionVrai => GetRessource(StateHolder.iih(-2147035631), ResourceStrings.iir());
    /// <summary>
    /// rs_DescriptionZone has no type suffix and sits just before the seven suffixed
    /// rs_DescriptionZone entries. It is an eighth, separate lookup rather than part of that set.
    /// </summary>
    public static string rs_DescriptionZone => GetRessource(StateHolder.iih(-2147035608), ResourceStrings.iir());
    public static string rs_DescriptionZoneBooleen => GetRessource(StateHolder.iih(-2147035581), ResourceStrings.iir());
    public static string rs_DescriptionZoneDate => GetRessource(StateHolder.iih(-2147035549), ResourceStrings.iir());
    public static string rs_DescriptionZoneDateHeure => GetRessource(StateHolder.iih(-2147035258), ResourceStrings.iir());
    public static string rs_DescriptionZoneDecimal => GetRessource(StateHolder.iih(-2147035232), ResourceStrings.iir());
    public static string rs_DescriptionZoneEntier => GetRessource(StateHolder.iih(-2147035200), ResourceStrings.iir());
    public static string rs_DescriptionZoneHeure => GetRessource(StateHolder.iih(-2147035167), ResourceStrings.iir());
    public static string rs_DescriptionZoneTexte => GetRessource(StateHolder.iih(-2147035385), ResourceStrings.iir());
    public static string rs_DeselectionDe => GetRessource(StateHolder.iih(-2147035355), ResourceStrings.iir());
    public static string rs_DeselectionnerTout => GetRessource(StateHolder.iih(-2147035342), ResourceStrings.iir());
    /// <summary>
    /// Past the rs_Description block the order picks up again with rs_DeselectionDe. This entry
    /// follows rs_DeselectionnerTout because, ignoring case, deselectionnertout and
    /// deselementsmettre first differ at the seventh letter, c against m.
    /// </summary>
    public static string rs_DesElementsMettreAJourOntPasEteRetrouves => GetRessource(StateHolder.iih(-2147035306), ResourceStrings.iir());
    public static string rs_DesElementsSontVerouilledParAutreUtilisateurImportImpossible => GetRessource(StateHolder.iih(-2147036032), ResourceStrings.iir());
    public static string rs_DesFiltreSontEnErreurX => GetRessource(StateHolder.iih(-2147035954), ResourceStrings.iir());
    /// <summary>
    /// Traduction is declared partial, so every part of the class forms one type. A property name
    /// added here must not match a member declared in any other part, or the class fails to
    /// compile.
    /// </summary>
    public static string rs_DesinstallationService => GetRessource(StateHolder.iih(-2147035922), ResourceStrings.iir());
    public static string rs_DesinstallationServiceEnCours => GetRessource(StateHolder.iih(-2147036146), ResourceStrings.iir());
    /// <summary>
    /// rs_Desinstaller sorts after the two rs_DesinstallationService entries because, after
    /// desinstall, a comes before e.
    /// </summary>
    public static string rs_Desinstaller => GetRessource(StateHolder.iih(-2147036105), ResourceStrings.iir());
    public static string rs_DesLiaisonsSemblentManquantesVVLesAjouter => GetRessource(StateHolder.iih(-2147036083), ResourceStrings.iir());
    public static string rs_DesLicencesLlibererPasRetrouvees => GetRessource(StateHolder.iih(-2147036034), ResourceStrings.iir());
    /// <summary>
    /// rs_DesLignesDans and rs_DesLignesParRapportA form a pair like the rs_DesColonnes pair above.
    /// The rs_DesSerie pair is spelled rs_DesSerieDans and rs_DesSeriesParRapportA, with and
    /// without the s, so callers must use each name exactly as declared.
    /// </summary>
    public static string rs_DesLignesDans => GetRessource(StateHolder.iih(-2147035744), ResourceStrings.iir());
    public static string rs_DesLignesParRapportA => GetRessource(StateHolder.iih(-2147035719), ResourceStrings.iir());
    public static string rs_DesOperationsSontEnCours => GetRessource(StateHolder.iih(-2147035681), ResourceStrings.iir());
    public static string rs_DesSerieDans => GetRessource(StateHolder.iih(-2147035655), ResourceStrings.iir());
    public static string rs_DesSeriesParRapportA => GetRessource(StateHolder.iih(-2147035881), ResourceStrings.iir());
    /// <summary>
    /// rs_Dest and rs_Destinataire share a prefix but pass different literals, -2147035851 and
    /// -2147035845, and neither is built from the other. The same holds for
    /// rs_DestinataireInactifNonInclusDansLaDiffusion below.
    /// </summary>
    public static string rs_Dest => GetRessource(StateHolder.iih(-2147035851), ResourceStrings.iir());
    public static string rs_Destinataire => GetRessource(StateHolder.iih(-2147035845), ResourceStrings.iir());
    /// <summary>
    /// The last entry sorts after rs_Destinataire because a longer name with the same start comes
    /// later. A new property whose name sorts past this one belongs below it, still inside the
    /// region.
    /// </summary>
    public static string rs_DestinataireInactifNonInclusDansLaDiffusion => GetRessource(StateHolder.iih(-2147035823), ResourceStrings.iir());

#endregion external properties
}
