using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using System.Collections.Generic;
using System.Linq;
using TranslationMyKernel = MyTranslation.FW.Traduction;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Classe qui effectue les verifications des permissions associées aux licences
    /// </summary>
    public sealed class GestionPermissionsByLicences
    {
        #region Champ(s)

        private readonly EnumProduit _produit; //produit
        private readonly IReadOnlyList<IAuthLicencePermissions> _licences; //licences
        private readonly int _idUser; //idUser
        private readonly int _accountId; //accountId
        private readonly string _sidUser;//sidUser
        private readonly IReadOnlyList<ExtensionDTO> _extensions;//extensions pour créer des collaborations ou des liens de transfert 

        #endregion Champ(s)

        #region Constructeur(s)
        /// <summary>
        /// Constructeur
        /// </summary>
        public GestionPermissionsByLicences(int idUser, int accountId, string sidUser, IReadOnlyList<IAuthLicencePermissions> licences, EnumProduit produit, IReadOnlyList<ExtensionDTO> extensions)
        {
            _produit = produit;
            _idUser = idUser;
            _accountId = accountId;
            _sidUser = sidUser;

            _licences = licences;

            // A null extension list is replaced by an empty one, so the extension lookups simply
            // find nothing instead of throwing.
            _extensions = extensions ?? [];
        }
        #endregion

        #region Propriété(s)
        /// <summary>
        /// Permet de récupérer idUser 
        /// </summary>
        public int IdUser => _idUser;

        /// <summary>
        /// Permet de récupérer accountId 
        /// </summary>
        public int AccountId => _accountId;
        /// <summary>
        /// Permet de recuperer sidUser 
        /// </summary>
        public string SidUser => _sidUser;
        #endregion Propriété(s)

        #region Methode(s) Privée(s)

        /// <summary>
        ///  Permet de récupérer les extensions pour les collaborations ou les transferts 
        /// </summary>
        private IReadOnlyList<ExtensionDTO> GetExtensions() => _extensions;
        #endregion Methode(s) Privée(s)

        #region Public
        /// <summary>
        /// Fonction qui va permettre de récupérer les licences pour l'utilisateur actuellement actives
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IAuthLicencePermissions> GetLicencesActive()
        {
            // _licences is not null-checked in the constructor, so every permission check that
            // reaches this call needs a non-null list.
            return GetLicencesActive(_licences);
        }
        /// <summary>
        /// Fonction qui va permettre de récupérer les licences pour l'utilisateur actuellement actives
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<IAuthLicencePermissions> GetLicencesActive(IEnumerable<IAuthLicencePermissions> licences)
        {
            // A licence counts as active when its state is Ok, OkLocatif or OfflineExpiree, or
            // when IsOfflineLocatifActive is set whatever the state. OfflineExpiree is therefore
            // still active, and it is also reported as a warning by GetRetourEtatLicence.
            return licences.Where(x => x.EtatLicence == EnumErreurLicenceLocatives.Ok || x.EtatLicence == EnumErreurLicenceLocatives.OkLocatif 
            || x.EtatLicence == EnumErreurLicenceLocatives.OfflineExpiree || x.IsOfflineLocatifActive);
        }

        /// <summary>
        /// Permet de récupérer les extensions Inside pour les créations de modèles 
        /// </summary>
        private IReadOnlyList<ExtensionDTO> GetExtensionsInsidePourCreationModele() => GetExtensions().Where(IsExtensionInsideValide).ToList();

        /// <summary>
        /// Permet de récupérer les extensions Inside Plus présentes dans les extensions partagées (collaborations et lien de transfert)
        /// </summary>
        private IReadOnlyList<ExtensionDTO> GetExtensionsInsidePlus() => GetExtensions().Where(IsExtensionInsidePlusValide).ToList();

        /// <summary>
        ///  Pour obtenir une extension inside pour la création d'un modèle
        /// </summary>
        /// <returns>
        ///  Retourne null lorsqu'il n'y a pas de mce,
        /// sinon on retourne la première mce Inside presente
        /// </returns>
        public ExtensionDTO GetExtensionInsidePourCreationModele()
        {
            return GetExtensionsInsidePourCreationModele().FirstOrDefault();
        }
        /// <summary>
        /// Pour obtenir une extension inside plus pour la création d'une diffusion
        /// </summary>
        /// <returns>
        ///  Retourne null lorsqu'il n'y a pas de mce ou bien il y a une licence Inside en cours,
        /// sinon on retourne la première mce valide présente
        /// </returns>
        public ExtensionDTO GetExtensionInsidePlusPourCreationDiffusion()
        {
            // A user holding an active Inside licence gets no shared extension here, even if a
            // valid one exists.
            if (GetLicencesActive().Any(x => x.Inside == EnumInside.Inside))
            {
                return null;
            }

            // Only the first extension, in list order, that matches an active licence with the
            // same Inside value and a sharing licence type is returned.
            return GetExtensions().FirstOrDefault(IsExtensionPartageeValide);
        }
        /// <summary>
        /// Pour savoir si l'utilisateur a une licence active de type Inside
        /// </summary>
        /// <returns>
        /// true s'il y a une licence inside, false sinon
        /// </returns>
        public bool IsLicencesActiveInside()
        {
            return GetLicencesActive().Any(x => x.Inside == EnumInside.Inside);
        }

        /// <summary>
        /// Permet de savoir si l'utilisateur a le droit de créer un modèle de type Connexion
        /// </summary>
        /// <returns>
        /// Retourne True si l'utilisateur  a le droit de créer un modèle de type connexion sinon False
        /// </returns>
        public bool IsAutoriseCreerModeleConnexion(IEnumerable<IInfoExtension> listModel, bool isDatawarehouse)
        {
            // An active OutSide licence under GestionCommercial allows the creation outright,
            // before any extension is looked at.
            if (IsAutoriseCreerDossierOuConnexion())
                return true;

            if (EnumProduit.GestionCommercial == _produit && listModel != null && !isDatawarehouse)
            {
                foreach (var item in listModel)
                {
                    //#12884 - Autoriser la création d'un modèle de connexion à une base de données si la valeur est contenue dans les extensions
                    if (GetExtensionsInsidePourCreationModele().Any(x => x.IdExtension == item.InfoExtension.IdExtension))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Permet de savoir si l'utilisateur a le droit de créer un modèle de type Fichier
        /// </summary>
        /// <returns>
        /// Retourne True si l'utilisateur  a le droit de créer un modèle de type Fichier
        /// </returns>
        public bool IsAutoriseCreerModeleFichier(IEnumerable<IInfoExtension> listModel, bool isDatawarehouse)
        {
            if (IsAutoriseCreerDossierOuConnexion())
                return true;

            if (EnumProduit.GestionCommercial == _produit && listModel != null && !isDatawarehouse)
            {
                foreach (var item in listModel)
                {
                    //#12884 - Autoriser la création d'un modèle de fichier si la valeur est contenue dans les extensions
                    if (GetExtensionsInsidePlus().Any(x => x.IdExtension == item.InfoExtension.IdExtension))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        ///  Permet de savoir si l'utilisateur a le droit de créer :
        /// un modèle de type Connexion, un model de type fichier,
        /// un dossier, un raccourci vers connexion/model,
        /// une longcut
        /// </summary>
        /// <returns>
        /// Retourne True si l'utilisateur a le droit de créer un des éléments cités precedemment
        /// </returns>
        public bool IsAutoriseCreerDossierOuConnexion()
        {
            if (EnumProduit.GestionCommercial == _produit)
            {
                return GetLicencesActive().Any(x => x.Inside == EnumInside.Non);
            }

            return false;
        }
        /// <summary>
        /// Permet de savoir si l'utilisateur a le droit d'utiliser le messanger ou non 
        /// </summary>
        /// <returns>
        /// true si l'utilisateur a le droit d'utiliser le mesanger  false sinon
        /// </returns>
        public bool IsAutoriseUtiliserMessenger()
        {
            if (EnumProduit.CommunicationInstantanee == _produit)
            {
                return GetLicencesActive().Any(x => x.Type == EnumLicence.InstanteViewer);
            }

            return false;
        }

        /// <summary>
        /// Permet de savoir si l'utilisateur a le droit  d'exporter des modeles ou non
        /// </summary>
        /// <returns>
        /// Retourne true si l'utilisateur a le droit  d'exporter des modeles sinon false
        /// </returns>
        public bool IsAutoriseExporterModeles()
        {
            if (EnumProduit.PilotageSIDocumentaire == _produit)
            {
                return GetLicencesActive().Any(x => x.Type == EnumLicence.HubAdministrator || x.Type == EnumLicence.SiAdministrator);
            }

            return false;
        }

        /// <summary>
        /// Permet de savoir si l'utilisateur a le droit d'afficher un élément particulier ou non
        /// </summary>
        /// <returns>
        /// Retourne true si l'utilisateur a le droit d'afficher l'élément sinon false
        /// </returns>
        public bool IsAutoriserAfficherElement(IInfoExtension item)
        {
            var licences = GetLicencesActive().ToList();

            switch (_produit)
            {
                case EnumProduit.GestionCommercial:
                    // For Inside items under GestionCommercial, the licence that created the item
                    // grants display. Failing that, any active Inside licence does.
                    if (item.InfoExtension.IsInside)
                    {
                        if (!licences.Any(x => x.IdLicence == item.InfoExtension.IdLicence))
                        {
                            return licences.Any(x => x.Inside == EnumInside.Inside);
                        }
                        return true; // si pdf ou var alors l'element est bien present
                    }

                    // Non-Inside items under GestionCommercial need an active OutSide licence.
                    return licences.Any(x => x.Inside == EnumInside.Non);
                default:
                    if (item.InfoExtension.IsInside)
                    {
                        // Outside GestionCommercial, an Inside item is shown only to the holder of
                        // its own licence, and any other item needs an active licence with
                        // IsForBI.
                        return licences.Any(x => x.IdLicence == item.InfoExtension.IdLicence);
                    }
                    return licences.Any(x => x.IsForBI);
            }
        }

        /// <summary>
        /// Permet de savoir si l'utilisateur a le droit d'afficher un élément administrateur particulier ou non
        /// </summary>
        /// <returns>
        /// Retourne true si l'utilisateur a le droit d'afficher l'élément sinon false
        /// </returns>
        public bool IsAutoriserAfficherElementAdministrator(IInfoExtension item)
        {
            var licences = GetLicencesActive().ToList();

            // An active Administrator licence bypasses every per-item check.
            if (licences.Any(x => x.Type == EnumLicence.Administrator))
            {
                return true;
            }

            // Gestion ou pilotage, que la licence soit pour un élément Inside ou non
            if (item.InfoExtension.IsInside)
            {
                return licences.Any(x => x.IdLicence == item.InfoExtension.IdLicence);
            }

            // Without an Administrator licence, a non-Inside item is shown unless it is flagged as
            // commercially licensed. This holds even when the user has no active licence.
            return !item.InfoExtension.IsLicenceCommerciale;
        }

        /// <summary>
        /// Permet de savoir si l'utilisateur a le droit de modifier un élément particulier ou non
        /// </summary>
        /// <returns>
        /// Retourne true si l'utilisateur a le droit de modifier l'élément sinon false
        /// </returns>
        internal bool IsAutoriserModifierElement(IInfoExtension item)
        {
            var licences = GetLicencesActive().ToList();

            if (item.InfoExtension.IsInside)
            {
                if (!licences.Any(x => x.IdLicence == item.InfoExtension.IdLicence))
                {
                    // Without the item's own licence, only an active SiMaker licence allows the
                    // change.
                    return licences.Any(x => x.Type == EnumLicence.SiMaker);
                }
                return true; // On a la licence Inside qui a permis la creation de l'element
            }
            return licences.Any(x => x.Inside == EnumInside.Non);
        }

        /// <summary>
        ///  Permet de savoir si l'utilisateur a le droit d'importer des extensions sur un connexion ou un modèle de données
        /// </summary>
        /// <returns>
        /// Retourne true si l'utilisateur a le droit  d'importer des extensions sinon false
        /// </returns>
        public bool IsAutoriseImporterExtension(IInfoExtension item)
        {

            var licences = GetLicencesActive().ToList();

            if (item.InfoExtension.IsInside)
            {
                if (!licences.Any(x => x.IdLicence == item.InfoExtension.IdLicence))
                {
                    return licences.Any(x => x.Type == EnumLicence.SiMaker);
                }
                return true; // On a la licence Inside qui a permis la creation du modele
            }
            return licences.Any(x => x.Inside == EnumInside.Non);
        }
        /// <summary>
        ///  Permet de savoir si l'utilisateur a le droit d'enrichir un modèle
        /// </summary>
        /// <returns>
        /// Retourne true si l'utilisateur a le droit  d'enrichir un modèle sinon false
        /// </returns>
        public bool IsAutoriseEnrichirModele(EnumEditionProduit edition, IInfoExtension item)
        {

            var licences = GetLicencesActive().ToList();

            // Outside the Professionnel and Advanced editions, only non-Inside models can be
            // enriched, and only with an active OutSide licence.
            if (edition.IsIn(EnumEditionProduit.Professionnel, EnumEditionProduit.Advanced))
            {
                if (item.InfoExtension.IsInside)
                {
                    if (!licences.Any(x => x.IdLicence == item.InfoExtension.IdLicence))
                    {
                        return licences.Any(x => x.Type == EnumLicence.SiMaker);
                    }
                    return true; //la licence qui a permis la creation du modele
                }

                // In these editions a non-Inside model is also open to SiMaker, not only to
                // OutSide licences.
                return licences.Any(x => x.Type == EnumLicence.SiMaker || x.Inside == EnumInside.Non);
            }

            if (!item.InfoExtension.IsInside)
            {
                return licences.Any(x => x.Inside == EnumInside.Non);
            }

            return false;
        }
        /// <summary>
        ///  Permet de savoir si l'utilisateur a le droit de copier-coller Modeles et/ou  Champs-Colonnes
        /// </summary>
        /// <returns>
        /// Retourne true si l'utilisateur a le droit de copier-coller Modeles et Champs-Colonnes sinon false
        /// </returns>
        public bool IsAutoriseCopierCollerModelesEtChamps(IInfoExtension item)
        {

            var licences = GetLicencesActive().ToList();

            // Inside items can never be copied and pasted, whatever licences the user holds.
            if (!item.InfoExtension.IsInside)
            {
                return licences.Any(x =>
                    x.Type == EnumLicence.SiMaker ||
                    x.Type == EnumLicence.ClientSimpleCreate ||
                    x.Type == EnumLicence.InsideCreate ||
                    x.Type == EnumLicence.InsidePlusCreate);
            }

            return false;
        }
        /// <summary>
        ///  Permet de savoir si l'utilisateur a le droit d'ajouter des classeurs en inside+
        /// </summary>
        /// <returns>
        /// Retourne true si l'utilisateur a le droit  d'ajouter des classeurs inside plus sinon false
        /// </returns>
        public bool IsAutoriseAjouterClasseurInside()
        {
            if (EnumProduit.CommunicationInstantanee == _produit)
            {
                // All() over an empty sequence is true, so a user with no active licence at all
                // passes this check; any active licence of another type makes it false.
                return GetLicencesActive().All(x => x.Type == EnumLicence.InsidePlusCreate);
            }

            return false;
        }

        /// <summary>
        ///  Permet de savoir si l'utilisateur a le droit de voir un element de la diffusion
        /// </summary>
        /// <returns>
        /// Retourne true si l'utilisateur a le droit de voir un element de la diffusion sinon false
        /// </returns>
        public bool IsAutoriseVoirDiffusionInside(IInfoExtension item, bool hasAutorisationSurDiffusion)
        {

            // GetLicencesActive is evaluated twice here. ClientSimpleCreate is tested first, so it
            // denies the item even when the user also holds DiffusionCollaborateur.
            var grgCT = GetLicencesActive().Any(x => x.Type == EnumLicence.ClientSimpleCreate);
            var grpDC = GetLicencesActive().Any(x => x.Type == EnumLicence.DiffusionCollaborateur);

            if (grgCT)
            {
                return false;
            }

            if (grpDC)
            {
                // A DiffusionCollaborateur sees anything not created by a client, and
                // client-created items only with an explicit authorisation on the diffusion.
                return !item.InfoExtension.IsCreeParClient || hasAutorisationSurDiffusion;
            }

            // Without either licence type, the general display rule applies.
            return IsAutoriserAfficherElement(item);
        }

        /// <summary>
        /// Permet Retourner les licences actuel pour l'utilisateur en cours , les licences sont active s'il y a plus qu'une licence active on retourne un message d'avertissement 
        /// sinon un message d'erreur
        /// message sera Visible par l'utilisateur via la commande VerifierLicences
        ///
        ///       ///1 : Erreur Licence expirée
        ///       ///2 : Erreur Offline
        ///       ///3 : Erreur Verrouillage web
        ///
        ///     Avertissement
        ///       ///11 : Avertissement Licence expirée
        ///       ///12 : Avertissement Offline
        ///       ///13 : Avertissement location expirée
        /// </summary>
        /// <param name="login">login de l'utilisateur</param>
        /// <returns></returns>
        public RetourAvecListErreurEtWarnings VerifierEtatLicences(string login)
        {
            // Each licence is mapped to an error, a warning or an Ok result; Ok results are
            // counted but never listed.
            var erreursOuWarnings = new List<RetourAvecErreurEtWarning>();
            var hasLicenceActive = false;
            // Every stored licence is examined here, not only the active ones, so expired or ended
            // licences still produce their messages.
            foreach (var res in _licences.Select(e => GetRetourEtatLicence(e, login)))
            {
                if (res.Resultat == EnumRetour.Erreur)
                {
                    erreursOuWarnings.Add(res);
                }
                else if (res.Resultat == EnumRetour.WarningOuInfo)
                {
                    erreursOuWarnings.Add(res);
                    hasLicenceActive = true;
                }
                else
                {
                    hasLicenceActive = true;
                }
            }

            // If any licence came back as a warning or as Ok, the user still has a usable licence,
            // and every collected item, errors included, is reported as a warning. Only when all
            // licences failed are the items reported as errors. With no licences at all, both
            // lists stay empty.
            var retourVerificationLicence = new RetourAvecListErreurEtWarnings(false);

            if (hasLicenceActive)
                retourVerificationLicence.Warnings.AddRange(erreursOuWarnings.Select(x => new RetourAvecErreur(x)));

            else
                retourVerificationLicence.Erreurs.AddRange(erreursOuWarnings.Select(x => new RetourAvecErreur(x)));

            return retourVerificationLicence;
        }

        /// <summary>
        ///  fonction  qui associe une licence un retour  afin de connaitre le type de message envoyé (erreur , warnings , info)
        /// </summary>
        /// <param name="l">Licence courante</param>
        /// <param name="login">login utilisateur en cours</param>
        /// <returns></returns>
        private static RetourAvecErreurEtWarning GetRetourEtatLicence(IAuthLicencePermissions l, string login)
        {
            switch (l.EtatLicence)
            {
                //Si offline expiree
                case EnumErreurLicenceLocatives.OfflineExpiree:
                case EnumErreurLicenceLocatives.OkLocatif:
                    //Si une vérification à temps est active pour le dossier ou la collection
                    if (l is AuthLicenceDTO licence)
                    {
                        return new RetourAvecErreurEtWarning { Resultat = EnumRetour.WarningOuInfo, Message = licence.ErreurLicence, Description = string.Empty };
                    }

                    return new RetourAvecErreurEtWarning { Resultat = EnumRetour.WarningOuInfo, Message = string.Empty, Description = string.Empty };
                // Erreur Licence expirée
                case EnumErreurLicenceLocatives.OfflineTerminee:
                    return new RetourAvecErreurEtWarning
                    {
                        Resultat = EnumRetour.Erreur,
                        Message = string.Format(TranslationMyKernel.rs_OfflineLocatifTermined, login),
                        Description = string.Empty
                    };
                // Erreur location expirée
                case EnumErreurLicenceLocatives.LocationExpire:
                    string message;
                    // For an OutSide licence, the message names only the licence type. Otherwise,
                    // the Inside publisher name is added as a second argument.
                    if (l.Inside == EnumInside.Non)
                    {
                        message = string.Format(TranslationMyKernel.rs_DateFinLocationExpired, l.Type.GetFormattedLibelle());
                    }
                    else
                    {
                        message = string.Format(TranslationMyKernel.rs_DateFinLocationInsideExpired, l.Type.GetFormattedLibelle(), l.NomEditeurInside);
                    }

                    return new RetourAvecErreurEtWarning { Resultat = EnumRetour.Erreur, Message = message, Description = string.Empty };

                default:
                    // Any other state, including Ok, produces no message and counts as a licence
                    // still in use in VerifierEtatLicences.
                    return new RetourAvecErreurEtWarning { Resultat = EnumRetour.Ok, Message = string.Empty, Description = string.Empty };
            }
        }
        #endregion Public

        #region Method Priv

        /// <summary>
        /// Permet de recuperer les extensions valides pour une creation des modeles
        /// </summary>
        private bool IsExtensionInsideValide(ExtensionDTO extension)
        {
            if (extension.IsInside)
            {
                // An Inside extension qualifies only if it offers the ModeleCreate option and the
                // user has an active Inside licence. Non-Inside extensions never qualify.
                if (extension.Options.Exists(x => x == EnumOptionExtension.ModeleCreate))
                {
                    return GetLicencesActive().Any(x => x.Inside == EnumInside.Inside);
                }
            }

            return false;
        }
        /// <summary>
        /// Permet de recuperer les extensions valides inside plus pour une creation des modeles
        /// </summary>
        private bool IsExtensionInsidePlusValide(ExtensionDTO extension)
        {
            if (extension.IsInside)
            {
                if (extension.Options.Exists(x => x == EnumOptionExtension.ModeleCreate))
                {
                    return GetLicencesActive().Any(x => x.Type == EnumLicence.InsidePlusCreate);
                }
            }

            return false;
        }

        /// <summary>
        /// Permet de recuperer les actives
        /// </summary>
        private bool IsExtensionPartageeValide(ExtensionDTO extension)
        {
            // The licence's Inside value must equal the extension's own value, so an extension
            // only pairs with a licence on the same side.
            return GetLicencesActive().Any(x => x.Inside == extension.Inside && (x.Type == EnumLicence.ExtensionCAE || x.Type == EnumLicence.ExtensionVAR
            || x.Type == EnumLicence.ClientCreate || x.Type == EnumLicence.ClientSimpleCreate));
        }

        #endregion Method Priv
    }
}
