/*
 * Extension helpers on users and user groups: they build display names, read and write the
 * per-product permission flags, and resolve or combine authorisation levels for models, fields,
 * ETL jobs and diffusions. Each lookup passes one of the user's own authorisation lists to
 * GetAutorisation from AutorisationHelper. A missing entry yields Herited, except for base groups
 * resolving a field, which climb the field's parents. Levels gathered from several sources can
 * then be merged by EvaluateAutorisations into a yes/no answer or by AgregerAutorisationModele
 * into a single level.
 */
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Enum;
using MyPersistance.FW.Persistance.Classe;
using System;
using System.Collections.Generic;
using System.Linq;
using static MyKernel.BI.Securite.Classe.Utilisateur;
using static MyKernel.BI.Helper.AutorisationHelper;


namespace MyKernel.BI.Helper
{
    public static partial class GestionUtilisateursHelper
    {
        /// <summary>
        /// Default display form: the login is shown in parentheses and the surname comes before the
        /// first name.
        /// </summary>
        public static string GetNomAffiched(this UtilisateurBase u)
        {
            return GetNomAffichedModulable(u, true, false);
        }
        /// <summary>
        /// Plain users are formatted from their login and names, groups show their Nom, and any
        /// other subtype gets an empty string.
        /// </summary>
        public static string GetNomAffichedModulable(this UtilisateurBase u, bool isAfficherLoginUtilisateur, bool isAfficherPrenomEnPremier)
        {
            if (u is Utilisateur utilisateur)
            {
                return GetNomAffichedModulable(utilisateur.Login,utilisateur.NomUtilisateur, utilisateur.Prenom, isAfficherLoginUtilisateur, isAfficherPrenomEnPremier);
            }

            if (u is UtilisateurGroupe grpU)
            {
                return grpU.Nom;
            }

            return string.Empty;
        }

        /// <summary>
        /// The name is built by prepending pieces to txtLogin, so the piece added last ends up
        /// first. Example with login "jd", nom "Doe" and prenom "John": with
        /// isAfficherPrenomEnPremier false the result is "Doe John (jd)", with true it is "John Doe
        /// (jd)". With the login hidden they become "Doe John" and "John Doe".
        /// </summary>
        public static string GetNomAffichedModulable(string login,string nomUtilisateur, string prenom, bool isAfficherLoginUtilisateur, bool isAfficherPrenomEnPremier)
        {
            var txtLogin = string.Empty;
            if (isAfficherLoginUtilisateur)
            {
                // The parentheses are added even when login is null or empty, giving "()".
                txtLogin = "(" + login + ")";
            }
            // The surname is prepended first so that the first name, prepended next, lands in
            // front of it.
            if (isAfficherPrenomEnPremier)
            {
                if (!string.IsNullOrEmpty(nomUtilisateur))
                {
                    // A space is inserted only when something is already there, so a lone surname
                    // carries no trailing space.
                    txtLogin = nomUtilisateur + (!string.IsNullOrEmpty(txtLogin) ? " " : string.Empty) + txtLogin ;
                }
                if (!string.IsNullOrEmpty(prenom))
                {
                    txtLogin = prenom + (!string.IsNullOrEmpty(txtLogin) ? " " : string.Empty) + txtLogin;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(prenom))
                {
                    txtLogin = prenom + (!string.IsNullOrEmpty(txtLogin) ? " " : string.Empty) + txtLogin;
                }
                if (!string.IsNullOrEmpty(nomUtilisateur))
                {
                    txtLogin = nomUtilisateur + (!string.IsNullOrEmpty(txtLogin) ? " " : string.Empty) + txtLogin;
                }
            }

            // This is reached only when the login was not requested and both names are null or
            // empty, so it yields the raw login, which may itself be null.
            if (string.IsNullOrEmpty(txtLogin))
            {
                txtLogin = string.IsNullOrEmpty(nomUtilisateur) && string.IsNullOrEmpty(prenom) ? login : string.IsNullOrEmpty(nomUtilisateur) ? prenom : (string.IsNullOrEmpty(prenom) ? nomUtilisateur : prenom + " " + nomUtilisateur);
            }

            return txtLogin;
        }

        #region Autorisations
        /// <summary>
        /// Returns the level held by the entry GetAutorisation finds in the user's Autorisations
        /// for this model, or Herited when none is found.
        /// </summary>
        public static EnumAutorisation Autorisation(this UtilisateurBase utilisateurBase, Modele modele)
        {
            var autorisation = GetAutorisation(utilisateurBase.Autorisations, modele, false);
            return autorisation?.Autorised ?? EnumAutorisation.Herited;
        }

        /// <summary>
        /// Maps each product option to the matching nullable flag on the user, where null means the
        /// flag is not set. An enum value without a case throws ArgumentOutOfRangeException, so a
        /// new option needs a case here and in SetAutorisationProduit.
        /// </summary>
        public static bool? AutorisationProduit(this UtilisateurBase utilisateurBase, BI.MyEnum.EnumProduitsOptions produitOption)
        {
            switch (produitOption)
            {
                case BI.MyEnum.EnumProduitsOptions.AccesData:
                    return utilisateurBase.IsAccesAdministrator;
                case BI.MyEnum.EnumProduitsOptions.LancementETL:
                    return utilisateurBase.IsLancementETL;
                case BI.MyEnum.EnumProduitsOptions.BuilderCreation:
                    return utilisateurBase.IsBuilderCreation;
                case BI.MyEnum.EnumProduitsOptions.BuilderVisualisation:
                    // Creation implies visualisation: a true creation flag gives true, otherwise
                    // the visualisation flag is returned as is, null included.
                    return (utilisateurBase.IsBuilderCreation.HasValue && utilisateurBase.IsBuilderCreation.Value) ? true : utilisateurBase.IsBuilderVisualisation;
                case BI.MyEnum.EnumProduitsOptions.ViewerPlus:
                    return utilisateurBase.IsViewerPlus;
                case BI.MyEnum.EnumProduitsOptions.AccesMessenger:
                    return utilisateurBase.IsAccesMessenger;
                case BI.MyEnum.EnumProduitsOptions.MessengerRun:
                    return utilisateurBase.IsMessengerRun;
                case BI.MyEnum.EnumProduitsOptions.AccesAdministrator:
                    return utilisateurBase.IsAccesDataAdmin;
                case BI.MyEnum.EnumProduitsOptions.CenterVisualisation:
                    return utilisateurBase.IsCenterVisualisation;
                case BI.MyEnum.EnumProduitsOptions.CenterCreation:
                    return utilisateurBase.IsCenterCreation;
                case BI.MyEnum.EnumProduitsOptions.Center:
                    return utilisateurBase.IsCenter;
                case BI.MyEnum.EnumProduitsOptions.CenterEmbedded:
                    return utilisateurBase.IsCenterEmbedded;
                case BI.MyEnum.EnumProduitsOptions.PaletteProjet:
                    return utilisateurBase.IsPaletteProjet;
                case BI.MyEnum.EnumProduitsOptions.ExtensionManager:
                    return utilisateurBase.IsExtensionManager;
                default:
                    throw new ArgumentOutOfRangeException(nameof(produitOption), produitOption, null);
            }
        }

        /// <summary>
        /// Writes the flag that AutorisationProduit reads for the same option. BuilderVisualisation
        /// is stored on its own, so the rule that creation implies visualisation is applied only
        /// when reading.
        /// </summary>
        public static void SetAutorisationProduit(this UtilisateurBase utilisateur, BI.MyEnum.EnumProduitsOptions produitsOptions, bool? value)
        {
            switch (produitsOptions)
            {
                case BI.MyEnum.EnumProduitsOptions.AccesData:
                    utilisateur.IsAccesAdministrator = value;
                    break;
                case BI.MyEnum.EnumProduitsOptions.LancementETL:
                    utilisateur.IsLancementETL = value;
                    break;
                case BI.MyEnum.EnumProduitsOptions.BuilderCreation:
                    utilisateur.IsBuilderCreation = value;
                    break;
                case BI.MyEnum.EnumProduitsOptions.BuilderVisualisation:
                    utilisateur.IsBuilderVisualisation = value;
                    break;
                case BI.MyEnum.EnumProduitsOptions.ViewerPlus:
                    utilisateur.IsViewerPlus = value;
                    break;
                case BI.MyEnum.EnumProduitsOptions.AccesMessenger:
                    utilisateur.IsAccesMessenger= value;
                    break;
                case BI.MyEnum.EnumProduitsOptions.MessengerRun:
                    utilisateur.IsMessengerRun = value;
                    break;
                case BI.MyEnum.EnumProduitsOptions.AccesAdministrator:
                    utilisateur.IsAccesDataAdmin = value;
                    break;
                case BI.MyEnum.EnumProduitsOptions.CenterVisualisation:
                    utilisateur.IsCenterVisualisation = value;
                    break;
                case BI.MyEnum.EnumProduitsOptions.CenterCreation:
                    utilisateur.IsCenterCreation = value;
                    break;
                case BI.MyEnum.EnumProduitsOptions.Center:
                    utilisateur.IsCenter = value;
                    break;
                case BI.MyEnum.EnumProduitsOptions.CenterEmbedded:
                    utilisateur.IsCenterEmbedded = value;
                    break;
                case BI.MyEnum.EnumProduitsOptions.PaletteProjet:
                    utilisateur.IsPaletteProjet = value;
                    break;
                case BI.MyEnum.EnumProduitsOptions.ExtensionManager:
                    utilisateur.IsExtensionManager = value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(produitsOptions), produitsOptions, null);
            }
        }
        /// <summary>
        /// Resolves the level for one field. For a base group with no entry for the field, the
        /// search recurses to champ.Parent, and a root field with no entry anywhere up the chain
        /// gives AutorisedModification. For any other user or group, a missing entry gives Herited
        /// and parents are not consulted. The modele argument is only passed along in the
        /// recursion.
        /// </summary>
        public static EnumAutorisation AutorisationChamp(this UtilisateurBase utilisateurBase, Modele modele, ChampBase champ)
        {
            var autorisation = GetAutorisation(utilisateurBase.AutorisationsChamp, champ, false);
            if (utilisateurBase is UtilisateurGroupe g && g.IsGroupeBase)
            {
                if (autorisation == null)
                {
                    if (champ.Parent != null)
                    {
                        return AutorisationChamp(utilisateurBase, modele, champ.Parent);
                    }

                    return EnumAutorisation.AutorisedModification;
                }
                return autorisation.Autorised;
            }
            return autorisation?.Autorised ?? EnumAutorisation.Herited;

        }

        /// <summary>
        /// Combines authorisations into a yes/no answer. The fallback valeurParDefaut is returned when the list
        /// is null, empty, or all Herited. Otherwise the result is true only if every non-Herited
        /// value is exactly Autorised; for example, {Herited, Autorised, AutorisedConsommation}
        /// gives false.
        /// </summary>
        internal static bool EvaluateAutorisations(this IEnumerable<EnumAutorisation> autorisations, bool valeurParDefaut)
        {
            // The list is materialised once so that the checks below do not enumerate the source
            // several times.
            var liste = autorisations?.ToList();
            if (liste == null || !liste.Any() || liste.All(x => x == EnumAutorisation.Herited))
            {
                return valeurParDefaut;
            }
            if (liste.Where(x => x != EnumAutorisation.Herited).ToList().All(x => x == EnumAutorisation.Autorised))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Base groups and other users get the same answer here: the stored level, or Herited when
        /// no entry exists.
        /// </summary>
        public static EnumAutorisation AutorisationEtl(this UtilisateurBase utilisateurBase, IProgrammable etl)
        {
            var autorisation = GetAutorisation(utilisateurBase.AutorisationsEtl,etl, false);
            if (utilisateurBase is UtilisateurGroupe g && g.IsGroupeBase)
            {
                return autorisation?.Autorised ?? EnumAutorisation.Herited;
            }
            return autorisation?.Autorised ?? EnumAutorisation.Herited;
        }

        /// <summary>
        /// Same resolution as AutorisationEtl, reading from AutorisationsDiffusions.
        /// </summary>
        public static EnumAutorisation AutorisationDiffusion(this UtilisateurBase utilisateurBase, IProgrammable diffusion)
        {
            var autorisation = GetAutorisation(utilisateurBase.AutorisationsDiffusions, diffusion, false);
            if (utilisateurBase is UtilisateurGroupe g && g.IsGroupeBase)
            {
                return autorisation?.Autorised ?? EnumAutorisation.Herited;
            }
            return autorisation?.Autorised ?? EnumAutorisation.Herited;
        }

        /// <summary>
        /// Merges several levels into one and ignores Herited. Any Interdit returns Interdit at
        /// once, and any AutorisedConsommation lowers the result from AutorisedModification. A
        /// sequence that is empty or holds only Herited gives Interdit. Examples: {Herited,
        /// AutorisedModification, AutorisedConsommation} gives AutorisedConsommation, and
        /// {Autorised} gives AutorisedModification. A null sequence throws from Where.
        /// </summary>
        public static EnumAutorisation AgregerAutorisationModele(this IEnumerable<EnumAutorisation> autorisations)
        {
            // ilya records whether any non-Herited value was seen, which separates "no decision at
            // all" from an explicit permission.
            var ilya = false;
            var resultat = EnumAutorisation.AutorisedModification;
            foreach (var autorisation in autorisations.Where(x => x != EnumAutorisation.Herited))
            {
                if (autorisation == EnumAutorisation.Interdit)
                {
                    return EnumAutorisation.Interdit;
                }
                if (autorisation == EnumAutorisation.AutorisedConsommation)
                {
                    resultat = EnumAutorisation.AutorisedConsommation;
                }
                ilya = true;
            }
            if (ilya)
            {
                return resultat;
            }
            return EnumAutorisation.Interdit;
        }
        #endregion

        /// <summary>
        /// True only when the group dictionary holds an IsAdmin property whose value is true. A
        /// missing property counts as false instead of reaching GetPropriete.
        /// </summary>
        internal static bool IsGroupeActive(GroupePersistantDico groupe)
        {
            return groupe.Contains(nameof(UtilisateurGroupe.IsAdmin)) && groupe.GetPropriete<bool>(nameof(UtilisateurGroupe.IsAdmin));
        }
    }
}
