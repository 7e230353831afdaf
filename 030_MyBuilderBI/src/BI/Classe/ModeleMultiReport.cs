using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Helper;
using System;
using GalroVik.FW.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Le modèle pour le report multi
    /// </summary>
    [MyKernel.BI.Attribut.ClasseAutomatizedAttribute(IsPersistable = false)]
    public sealed partial class ModeleMultiReport : IModeleSource, IGestionnaireChamp, IGenerateurIdentifiant<IChampBase>,
        IChampOwner, IIdentifiable, ICopyable
    {
        /// <summary>
        /// Holds the parent report, which most members read, so it must be set before they are
        /// used.
        /// </summary>
        private ReportExecutableBase _Report;

        private ModeleMultiReport()
        {
            // A new identifier is made on every construction, and Copy overwrites it.
            Constructeur();
        }

        /// <summary>
        /// Constructeur du modèle pour les rapport multi
        /// </summary>
        /// <param name="report">Le report parent</param>
        /// <remarks>Seuls les multi report peuvent le construire.</remarks>
        internal ModeleMultiReport(ReportExecutableBase report)
            : this()
        {
            _Report = report;
        }

        /// <summary>
        /// Identifiant du modèle.
        /// </summary>
        [MyKernel.BI.Attribut.ProprieteAutomatizedAttribute(TypeDeCopie = MyKernel.BI.Attribut.EnumCasDeCopie.TypeDeBase,
            ValeurParDefaut = "$Guid.NewGuid().ToString()$")]
        public string Identifiant { get; private set; }

        /// <summary>
        /// Fixe le report parent du modèle.
        /// </summary>
        /// <param name="report">Le report parent.</param>
        public void SetReport(ReportExecutableBase report)
        {
            // Lets a copy or reload point to another parent after Copy has kept the old one.
            _Report = report;
        }

        /// <summary>
        /// Retourne le report parent.
        /// </summary>
        /// <returns>Le report parent.</returns>
        public ReportExecutableBase GetReport()
        {
            return _Report;
        }

        /// <summary>
        /// On récupère le chmps dont les intentifiants correspond.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id">L'identifiant du champ.</param>
        /// <returns>Le champ associé à l'identifiant.</returns>
        public T GetChampByIdentifiant<T>(string id) where T : class, IChampBase
        {
            // ChampsDestinations yields only one null item, so this first search relies on how
            // EnumererArbreChamp handles a null item.
            var champs = ChampHelper.EnumererArbreChamp(ChampsDestinations()).OfType<T>();
            var resultat = IdentifiableHelper.GetByIdentifiant(champs, id);
            if (resultat != null)
            {
                return resultat;
            }
            // Throws if _Report is null, which is what a model from CreerInstance holds until a
            // copy or SetReport sets it.
            if (_Report.IsMultiReport && !_Report.IsSousReport)
            {
                // Only a top-level multi-report searches its link fields, and a sub-report never
                // reaches them.
                IEnumerable<T> champsLiaisons = _Report.ProprieteMultiReport.Liaisons.Select(l => l.GetChamp()).OfType<T>();
                resultat = IdentifiableHelper.GetByIdentifiant(champsLiaisons, id);
                if (resultat != null)
                {
                    return resultat;
                }
            }        
            // Null means the identifier matched neither the destination fields nor the link
            // fields.
            return null;
        }

        /// <summary>
        /// Retoune le champ associé à l'identifiant ainsi que son type.
        /// </summary>
        /// <param name="id">L'identifiant du champ.</param>
        /// <param name="type">Le type du champ.</param>
        /// <returns>Le champ associé à l'identifiant.</returns>
        public IChampBase GetByIdentifiant(string id, IChampBase type)
        {
            // The type argument is ignored, and the search is always done across all IChampBase
            // fields.
            return GetChampByIdentifiant<IChampBase>(id);
        }

        /// <summary>
        /// Donne le préfix d'identification du champ associé au type renseigné.
        /// </summary>
        /// <param name="type">Le type du champ.</param>
        /// <returns>Le préfix du type renseigné.</returns>
        public string GetPrefixeIdentifiant(IChampBase type)
        {
            // The prefix comes from the parent report, so the identifiers made here follow its
            // scheme.
            return _Report.GetPrefixeIdentifiant(type);
        }
        #region IModeleSource Membres

        /// <summary>
        /// On récupère la liste des champs de source du modèle d'un type de champ.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table">La table d'où provient les sources.</param>
        /// <returns>Liste des sources du modèle pour un type de champ.</returns>
        public IEnumerable<T> EnumererChampSource<T>(string table) where T : class, IChampBase
        {
            // The table argument is ignored, and source fields are the same as destination fields
            // in this model.
            return EnumererChampDest<T>();
        }

        /// <summary>
        /// On récupère le champ destination associé à l'identifiant.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id">L'identifiant du champ.</param>
        /// <returns>Le champ de destination associé à l'identifiant.</returns>
        public T GetChampDestByIdentifiant<T>(string id)
             where T : class, IChampBase
        {
            return GetChampByIdentifiant<T>(id);
        }

        /// <summary>
        /// Retourne le type du modèle.
        /// </summary>
        /// <returns>Le type du modèle.</returns>
        public EnumTypeModele GetTypeModele()
        {
            return EnumTypeModele.Simple;
        }

        /// <summary>
        /// Indique si le modèle sauvegarde tous ses champs dans le fichier.
        /// </summary>
        public bool IsModeleFichierSansChargement
        {
            get { return false; }
        }

        /// <summary>
        /// Type du requeteur du modèle.
        /// </summary>
        public EnumTypeRequeteur TypeRequeteur
        {
            get { return EnumTypeRequeteur.SQL; }
        }

        /// <summary>
        /// Indique si le modèle est requetable sur la Dw.
        /// </summary>
        /// <param name="execution">Le type d'execution.</param>
        /// <returns>True si requetable sur la Dw, False en cas contraire.</returns>
        public bool IsRequeteSurDW(EnumTypeExecution execution)
        {
            return false;
        }

        /// <summary>
        /// Indique si le mode est traductible.
        /// </summary>
        /// <param name="execution">Le type d'exécution.</param>
        /// <returns>True s'il est traducible, False en cas contraire.</returns>
        public bool IsTraductionSQLPossible(EnumTypeExecution execution)
        {
            return false;
        }

        /// <summary>
        /// Retourne tous les champs de destinations.
        /// </summary>
        /// <returns>L'ensemble des champs.</returns>
        public IEnumerable<ChampBase> ChampsDestinations()
        {
            // Always yields exactly one null item and no real field, so any caller that goes
            // through the items has to cope with null.
            yield return null;
        }

        /// <summary>
        /// Remplit le filtre Where pour un select.
        /// </summary>
        /// <param name="parent">Le filtre parent.</param>
        /// <param name="gestionUtilisateurs">Gestion des utilisateurs pour savoir quels filtres utilisateurs on rajoute.</param>
        /// <param name="utilisateur">Permet de récupérer toutes les restrictions de l'utilisateur choisi.</param>
        /// <param name="isAvecFiltreDeleteInsert">True si l'on doit récupérer les filtres DeleteInsert(On ne les remplis que dans le where (et pas dans having) de base).</param>
        /// <param name="isAvecFiltreUtilisateur">True si l'on doit récupérer les filtres Utilisateurs(On ne les remplis que dans le where (et pas dans having) de base).</param>
        public void RemplirFiltreWherePourSelect(FiltreGroupe parent, GestionUtilisateurs gestionUtilisateurs, 
            Utilisateur utilisateur, bool isAvecFiltreDeleteInsert, bool isAvecFiltreUtilisateur)
        {
        }

        /// <summary>
        /// Permet d'obtenir la liste des filtres a plat pour le where.
        /// </summary>
        /// <param name="gestionUtilisateurs">Gestion des utilisateurs pour savoir quels filtres utilisateurs on rajoute.</param>
        /// <param name="utilisateur">Permet de récupérer toutes les restrictions de l'utilisateur choisi.</param>
        /// <param name="isAvecFiltreDeleteInsert">True si l'on doit récupérer les filtres DeleteInsert(On ne les remplis que dans le where (et pas dans having) de base).</param>
        /// <param name="isAvecFiltreUtilisateur">True si l'on doit récupérer les filtres Utilisateurs(On ne les remplis que dans le where (et pas dans having) de base).</param>
        /// <returns>La liste des filtres.</returns>
        public IEnumerable<Filtre> GetFiltreWherePourSelectAPlat(GestionUtilisateurs gestionUtilisateurs,
            Utilisateur utilisateur, bool isAvecFiltreDeleteInsert, bool isAvecFiltreUtilisateur)
        {
            // yield break makes this an empty sequence and never null.
            yield break;
        }

        /// <summary>
        /// Remplit le filtre Having pour un select.
        /// </summary>
        /// <param name="parent">Le filtre parent.</param>
        public void RemplirFiltreHavingPourSelect(FiltreGroupe parent)
        {
        }
        #endregion

        /// <summary>
        /// Retourne le projet du source modèle ou null si non présent.
        /// </summary>
        /// <returns>Le projet du source modèle ou null si non présent.</returns>
        public Projet GetProjet()
        {
            // This model has no project, so callers have to cope with a null result.
            return null;
        }

        /// <summary>
        /// Retourne tous les champs de destinations d'un type.
        /// </summary>
        /// <typeparam name="T">Le type du champ.</typeparam>
        /// <returns>Liste des champs de destinations.</returns>
        public IEnumerable<T> EnumererChampDest<T>() where T : class, IChampBase
        {
            return ChampHelper.EnumererArbreChamp(this.ChampsDestinations()).OfType<T>();
        }

        /// <summary>
        /// Indique s'il est autorisée l'utilisation de la double crochet dans les formules.
        /// </summary>
        public bool IsUtiliseDoubleCrochet
        {
            get
            {
                // Formula rules such as double brackets come from the parent report and are never
                // set on the model itself.
                return _Report.IsUtiliseDoubleCrochet;
            }
        }

        /// <summary>
        /// Indique s'il est ajouté la double crochet dans les formules pour les noms des champs.
        /// </summary>
        /// <param name="champ">Le champ.</param>
        /// <returns>True si l'on ajoute Double crochet, False en cas contraire.</returns>
        public bool IsAjouterDoubleCrochet(IChampBase champ)
        {
            return _Report.IsAjouterDoubleCrochet(champ);
        }

        /// <summary>
        /// Indique si la source du modèle est une source Locale ou autre.
        /// </summary>
        public bool IsModeleMySystem
        {
            get { return false; }
        }

        /// <summary>
        /// Indique si le modèle provient d'une source Multi Requete.
        /// </summary>
        public bool IsSourceMultiRequete
        {
            get { return false; }
        }

        /// <summary>
        /// Permet de vérifier si les champs des requêtes sont différentes
        /// </summary>
        /// <param name="champs">Les champs à vérifier</param>
        /// <returns>True si ils proviennent de la même requête</returns>
        public bool IsChampsRequetesDifferentes(IEnumerable<Champ> champs)
        {
            return false;
        }

        /// <summary>
        /// Permet de savoir si la Sql est calculable.
        /// </summary>
        /// <param name="execution">Le type d'execution.</param>
        /// <returns>True en cas où la Sql est calculable. False en cas contraire.</returns>
        public bool IsAutoriserCalculSQL(EnumTypeExecution execution)
        {
            return false;
        }

        /// <summary>
        /// Retourn le commentaire si disponible dans la connection sinon retourn null.
        /// </summary>
        /// <returns>Retourne le commentaire</returns>
        public string GetConnexionName()
        {
            // Gives an empty string and not the null that the summary talks about.
            return string.Empty;
        }

        /// <summary>
        /// Retourn le commentaire si disponible dans le champ commentaire de l'onglet propriété de la source sinon retourn null.
        /// </summary>
        /// <returns>Retourne le commentaire</returns>
        public string GetModelName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Retourn le nom sql généré par le moteur du modèle de la source sinon retourn null.
        /// </summary>
        /// <returns>Retourne le commentaire en</returns>
        public string GetModelFullName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Retourn la date lors d'un traçage 9999 sinon retourn null.
        /// </summary>
        /// <returns>Retourne la date.</returns>
        public DateTime? GetETLDate()
        {
            // Always null, so this model never reports an ETL date.
            return null;
        }

        /// <summary>
        /// Retourn la date lors d'un traçage 9999 sinon retourn null.
        /// </summary>
        /// <returns>Retourne la date.</returns>
        public DateTime? GetETLDateOK()
        {
            return null;
        }

        /// <summary>
        /// Vérifie que le modèle est chargé.
        /// </summary>
        /// <returns>True si le modèle est chargé, false en cas contraire.</returns>
        public bool IsModeleCharged()
        {
            // Always false, whatever has been loaded.
            return false;
        }

        #region ICopyable Membres

        /// <summary>
        /// Création d'une nouvelle instance compatible pour la copie.
        /// </summary>
        /// <returns>Le résultat de la copie.</returns>
        public ICopyable CreerInstance()
        {
            // Starts with a null report and a new identifier until Copy fills them.
            return new ModeleMultiReport();
        }

        /// <summary>
        /// Copie de l'élément par paramètre dans cet élément.
        /// </summary>
        /// <param name="elementACopier">l'élément à copier dans cet élément.</param>
        /// <param name="copyArgs">Les arguments pour la copie.</param>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            ModeleMultiReport autre = elementACopier as ModeleMultiReport;
            if (autre == null)
            {
                throw new MyCore.FW.Classe.InterneException("Impossible de copier la classe depuis le type '" + elementACopier.GetType() + "' dans le type '" + GetType() + "'.");
            }
            // The report is copied by reference and the identifier is copied as it stands, so the
            // copy gets the same identity and the same parent as the source.
            _Report = autre._Report;
            Identifiant = autre.Identifiant;
        }
        #endregion        

        /// <summary>
        /// Initialise le modèle avec ses valeurs par défaut.
        /// </summary>
        private void Constructeur()
        {
            // The report is only set by the internal constructor, SetReport or Copy.
            _Report = null;
            Identifiant = Guid.NewGuid().ToString();
        }
    }
}
