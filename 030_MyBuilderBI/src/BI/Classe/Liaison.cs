using System;
using System.Diagnostics;
using MyCore.FW.Helper;
using MyException.FW.Interface;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyCore.FW.Classe;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    ///     Liaison présent dans le report pour créer un champ dans le model utilisé avec
    ///     l'entité LiaisonDetail
    /// </summary>
    [DebuggerDisplay("Nom = {Nom}")]
    [ClasseAutomatized(Cle = "Liaison")]
    public sealed partial class Liaison : INom, ICopyable, IEnregistrable
    {
        /// <summary>
        /// The model is neither initialised nor persisted; it comes from the constructor or from
        /// Copy.
        /// </summary>
        [ProprieteAutomatized(IsInitialiser = false, IsPersistant = false)]
        private IModeleSource _model;

        /// <summary>
        /// Makes the one-time setup in InitChamp run only once per instance; Charger and Copy do
        /// not reset it.
        /// </summary>
        private bool isDejaInitierLeChamp;
        [ProprieteAutomatized(Cle = "FieldLiaison", ValeurParDefaut = "$new Champ(_Modele)$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)] 
        private Champ _monChamp;
        private string _nom;
        private List<LiaisonDetail> _mesLiaisonDetails;

        /// <summary>
        ///     Constructeur Pour la sérialisation
        /// </summary>
        private Liaison()
        {
            Initialiser();
        }

        public Liaison(ReportExecutableBase reportFinal, IModeleSource modele) : this()
        {
            _report = reportFinal;
            _model = modele;
        }

        /// <summary>
        /// Regenerates the formula on every call so the returned field reflects the current
        /// details.
        /// </summary>
        public Champ GetChamp()
        {
            RegenererFormuleChamp();
            return _monChamp;
        }

        public void InitChamp()
        {
            if (!isDejaInitierLeChamp)
            {
                _monChamp.Nom = Nom;
                // Type and qualification come from the first detail that has a field; details with
                // a null field are skipped everywhere.
                var firstLiaisonDetail = LiaisonDetails.FirstOrDefault(x => x.Champ != null);
                Champ champDetail = null;
                if (firstLiaisonDetail != null)
                {
                    champDetail = firstLiaisonDetail.Champ;
                }
                if (champDetail != null)
                {
#if AUTRE_VERSION_REPORT
                    // A FICTIF first field becomes FAIT when any linked field is FAIT; otherwise
                    // it stays FICTIF.
                    if (champDetail.Type != EnumChamp.FICTIF)
                        _monChamp.Type = champDetail.Type;
                    else if (LiaisonDetails.Any(x => x.Champ != null && x.Champ.Type == EnumChamp.FAIT))
                        _monChamp.Type = EnumChamp.FAIT;
                    else
#endif
                        _monChamp.Type = champDetail.Type;
                }

                FixerQualification();

                // Detaching from the source and moving to this model must happen before an id is
                // generated, so the id belongs to the right owner.
                _monChamp.ChampSource = null;
                _monChamp.ChangeOwner(_model, false);
                if (string.IsNullOrEmpty(_monChamp.Identifiant))
                    _model.GenererEtModifierId(_monChamp, false, Nom);
                _monChamp.IsChampLiaison = true;
                isDejaInitierLeChamp = true;
            }

            RegenererFormuleChamp();
            if (_monChamp.FormuleTelbeZa != null)
            {
                foreach (var formule in _monChamp.FormuleTelbeZa.EnumererFormulesChamp())
                {
                    // Rebinds each field reference in the formula to the owner's field of the same
                    // identifier; an unknown identifier gives null.
                    formule.Champ = _monChamp.Owner.GetChampByIdentifiant<Champ>(formule.Identifiant);
                }
            }
        }

        /// <summary>
        /// With no detail fields the existing formula, type and calculation are left untouched.
        /// </summary>
        public void RegenererFormuleChamp()
        {
            var champsOk = LiaisonDetails.Where(x => x.Champ != null).ToList();
            if (champsOk.Any())
            {
                if (champsOk.Count == 1)
                {
                    // A single field gives the formula "[Id|Nom]" and the field takes that field's
                    // aggregated type.
                    var keyPair = $"[{champsOk[0].Champ.Identifiant}|{champsOk[0].Champ.Nom}]";
                    _monChamp.TexteFormule.SetTexte(keyPair, _monChamp.TexteFormule.Langue, _monChamp.Owner);
                    _monChamp.Type = ((ChampReport)champsOk[0].Champ).TypeAvecAgregation;
                }
                else
                {
#if AUTRE_VERSION_REPORT
                    var nomFormuleSi = FormuleBIHelper.GetNomFormule(EnumFormule.Si, _monChamp.TexteFormule.Langue);
                    var nomFormuleEt = FormuleBIHelper.GetNomFormule(EnumFormule.ET, _monChamp.TexteFormule.Langue);
                    var nomFormuleAlors = FormuleBIHelper.GetNomFormule(EnumFormule.Alors, _monChamp.TexteFormule.Langue);
                    var chaine = string.Empty;
                    const string espace = " ";
                    // For fields A, B, C the text is: Si ET Alors [A]<>[A] ET Alors [B]<>[B] [C]
                    // Alors; the last field is appended without a comparison.
                    foreach (var liaisonDetail in champsOk.SaufDernier())
                    {
                        if (!string.IsNullOrEmpty(chaine))
                        {
                            chaine += espace;
                        }
                        var keyPair = $"[{liaisonDetail.Champ.Identifiant}|{liaisonDetail.Champ.Nom}]";
                        chaine += nomFormuleEt + espace + nomFormuleAlors + espace + keyPair + "<>" + keyPair;
                    }
                    var dernier = champsOk[champsOk.Count - 1];
                    chaine += espace + $"[{dernier.Champ.Identifiant}|{dernier.Champ.Nom}]";
                    // The closing word is the translated keyword, like the other terms.
                    _monChamp.TexteFormule.SetTexte(nomFormuleSi + espace + chaine + espace + nomFormuleAlors, _monChamp.TexteFormule.Langue, _monChamp.Owner);
#endif
                }
                FixerQualification();
                
                _monChamp.Calcul = EnumCalcul.Interne;
            }
        }

        #region Liaison Nom

        /// <summary>
        ///     Nom de la liaison
        /// </summary>
        [ProprieteAutomatized(Cle = "NomLiaison", ValeurParDefaut = "", TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        public string Nom
        {
            get { return _nom; }
            set
            {
                _nom = value;
                // Keeps the generated field's name in step with the link name; _monChamp can be
                // null before Initialiser runs.
                if (_monChamp != null)
                {
                    _monChamp.Nom = value;
                }
            }
        }
        #endregion
                      
        /// <summary>
        ///     Liste des champs lié pour faire la liaison
        /// </summary>
        [ProprieteAutomatized(Cle = "LiaisonDetails", ValeurParDefaut = "$c => new LiaisonDetail(_ReportFinal, _Modele)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<LiaisonDetail> LiaisonDetails
        {
            get { return _mesLiaisonDetails; }
            private set { _mesLiaisonDetails = value; }
        }

        private void FixerQualification()
        {
            if (LiaisonDetails.Any(d => d.Champ != null && d.Champ.Qualification == EnumQualification.Indicateur))
                _monChamp.Qualification = EnumQualification.Indicateur;
            else
                _monChamp.Qualification = EnumQualification.Dimension;
        }

        #region ICopyable

        public ICopyable CreerInstance()
        {
            return new Liaison();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();
            var retourErreur = new RetourAvecListErreur();
            // Initialiser recreates the field with the current _model before loading, so _model
            // must already be set on this instance.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, _monChamp, "Champ");
            Nom = groupe.GetProprieteAndRemove("Libelle", defaut: string.Empty, convert: x => x);
            retourErreur.AddRange(groupe.GetListAndRemove(LiaisonDetails, isChargerDepuisGray, args, "LiaisonDetail", cleGray: null, valeurParDefaut: CreerLiaisonDetail));
            return retourErreur;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterIEnregistrable(args, _monChamp, false, "Champ");
            groupe.AjouterValeur(Nom, "Libelle", defaut: string.Empty);
            groupe.AjouterFromList(args, LiaisonDetails, "LiaisonDetail");
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var liaison = elementACopier as Liaison;
            if (liaison == null)
            {
                throw new InterneException("Impossible de faire une copie du type " + elementACopier.GetType() +
                                           " vers le type " + GetType());
            }
            _model = liaison._model;
            // Copies into the existing field instead of taking the source's instance, so the two
            // links do not share a field.
            _monChamp.Copy(liaison._monChamp, copyArgs);
            Nom = liaison.Nom;
            Cloneur.CopyList(LiaisonDetails, liaison.LiaisonDetails, copyArgs);
        }

        private void Initialiser()
        {
            // In the parameterless constructor _model is still null here, so the field is created
            // without a model until InitChamp calls ChangeOwner.
            _monChamp = new Champ(_model);
            Nom = string.Empty;
            LiaisonDetails = new List<LiaisonDetail>();
        }

        public string Cle => "Liaison";
        #endregion

        /// <summary>
        ///     Créer une liaisonDetail rattachée au report et au modèle de cette liaison.
        /// </summary>
        /// <returns>La référence de la liaisonDetail créée</returns>
        private LiaisonDetail CreerLiaisonDetail(GroupePersistantDico dico)
        {
            return new LiaisonDetail(_report, _model);
        }

    }
}
