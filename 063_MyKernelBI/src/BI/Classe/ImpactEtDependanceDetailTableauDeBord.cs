/*
 * Holds one dashboard's usage details for an impact and dependency report: its name, its id, its
 * model id, the user of the last log entry, its owners, a refresh count and the time it was last
 * used. It can be built from values given one by one, or from a DetailedFieldLogsDTO plus a count,
 * in which case the owner list starts empty. AddProprietaires adds owners after construction.
 * Serialization goes through the private readonly fields, since the public members are read-only
 * properties with no setters.
 */
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// The DataMember attributes sit on the private fields, so the serializer reads and writes the
    /// fields directly and does not need the getter-only properties.
    /// </summary>
    [DataContract(Name = "ImpactEtDependanceDetailTableauDeBord", Namespace = "TelbeZa.DataContract")]
    public sealed class ImpactEtDependanceDetailTableauDeBord
    {
        [DataMember(Name = "TableauDeBordNom")]    private readonly string                     _tableauDeBordNom;
        [DataMember(Name = "IdTableauDeBord")]     private readonly string                     _idTableauDeBord;
        [DataMember(Name = "IdentifiantModele")]   private readonly string                     _identifiantModele;
        [DataMember(Name = "Utilisateur")]         private readonly AuditUtilisateur           _utilisateur;
        [DataMember(Name = "Proprietaires")]       private readonly List<AuditUtilisateur>     _proprietaires;
        [DataMember(Name = "NombreDeRafraichissement")] private readonly int                            _nombreDeRafraichissement;
        [DataMember(Name = "DateDerniereUtilisation")]   private readonly DateTime _dateDerniereUtilisation;

        public ImpactEtDependanceDetailTableauDeBord(string tableauDeBordNom, string idTableauDeBord, string identifiantModele
                                   , AuditUtilisateur utilisateur, List<AuditUtilisateur> proprietaires, int nombreDeRafraichissement, DateTime dateDerniereUtilisation)
        {
            this._tableauDeBordNom = tableauDeBordNom;
            this._idTableauDeBord = idTableauDeBord;
            this._identifiantModele = identifiantModele;
            this._utilisateur = utilisateur;
            this._proprietaires = proprietaires;
            this._nombreDeRafraichissement = nombreDeRafraichissement;
            this._dateDerniereUtilisation              = dateDerniereUtilisation;
        }
        
        public string TableauDeBordNom => this._tableauDeBordNom;

        public string IdTableauDeBord => this._idTableauDeBord;

        public string IdentifiantModele => this._identifiantModele;

        public AuditUtilisateur Utilisateur => this._utilisateur;

        public List<AuditUtilisateur> Proprietaires => this._proprietaires;
        

        /// <summary>
        /// Adds to the list already held in _proprietaires, because readonly fixes only the
        /// reference and not the contents. With the first constructor that list is the caller's own
        /// list, so the caller sees the added owners as well.
        /// </summary>
        public void AddProprietaires(List<AuditUtilisateur> proprietaires)
        {
            this.Proprietaires.AddRange(proprietaires);
        }

        public int NombreDeRafraichissement => this._nombreDeRafraichissement;

        public DateTime DateDerniereUtilisation => this._dateDerniereUtilisation;

        /// <summary>
        /// Name, ids, user and date all come from the same log entry, and the date is that entry's
        /// DatetimeLog. Owners start as a new empty list so that AddProprietaires can fill it in
        /// later.
        /// </summary>
        public ImpactEtDependanceDetailTableauDeBord(DetailedFieldLogsDTO dernierLogChamp, int nombreDeRafraichissement)
        {
            this._tableauDeBordNom           = dernierLogChamp.DashboardName;
            this._idTableauDeBord              = dernierLogChamp.DashboardId;
            this._identifiantModele            = dernierLogChamp.ModelId;
            this._utilisateur          = new AuditUtilisateur(dernierLogChamp);
            this._nombreDeRafraichissement = nombreDeRafraichissement;
            this._proprietaires = new List<AuditUtilisateur>();
            this._dateDerniereUtilisation = dernierLogChamp.DatetimeLog;
        }
    }
}
