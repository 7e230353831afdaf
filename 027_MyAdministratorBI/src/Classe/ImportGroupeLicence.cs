/*
 * Imports a CSV of groups, each row carrying a name and six licence flags, and makes the account's
 * groups match those flags on the server. VerifierEtTransformerLignes runs first: it resets the
 * duplicate-name state, runs the base validation (per-line checks in TransformerLigne), checks
 * that the names exist in the identity provider and stores the provider's groups. Importer then
 * turns the imported rows into licence DTOs and works out which provider groups have no system
 * group yet. It runs ImportGroupesAsync synchronously, which adds or removes each of six licence
 * categories per group through ApplyLicenceGroupAsync, ApplyLicenceAsync and ApplyLicenceChange.
 * The account's Groupes and Utilisateurs collections are changed in place as the server calls
 * succeed, and a per-licence count of affected users is returned with a translated report when any
 * step failed.
 */
using MyAdministrator.BI.Interface;
using MyAdministrator.BI.MyEnum;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEnum;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Service.Classe;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyAdministrator.BI.Classe
{
    /// <summary>
    /// Implements IRepositoryCompte so that ImportGroupeLicenceHelper can look up and register
    /// users on this instance's account while it pulls a group's members.
    /// </summary>
    public sealed class ImportGroupeLicence : ImportCsvBase<StructureGroupeLicence, GroupeSysteme, GroupeLicenceImport>, IRepositoryCompte<UtilisateurSysteme>
    {
        /// <summary>
        /// Names seen so far in the current validation pass, compared without regard to case;
        /// VerifierEtTransformerLignes recreates it before each pass.
        /// </summary>
        private List<string> seenNames;
        /// <summary>
        /// Names already reported as duplicates, so each repeated name produces a single error
        /// however many times it recurs.
        /// </summary>
        private List<string> duplicateNames;
        /// <summary>
        /// Account being edited; its Groupes and Utilisateurs lists are updated only after the
        /// matching server call succeeds.
        /// </summary>
        private readonly CompteSysteme account;
        private readonly ServiceSerialisationClient serialisationService;
        /// <summary>
        /// Groups fetched from the identity provider during validation; it starts empty, so
        /// Importer does nothing for groups until VerifierEtTransformerLignes has run and filled
        /// it.
        /// </summary>
        private List<InfoGroupeIdentityProvider> identityProviderGroups = new List<InfoGroupeIdentityProvider>();

        public ImportGroupeLicence(MyKernel.BI.BI.Classe.ConfigurationServeur configServeur,
                                   ServiceSerialisationClient serviceSerialisation,
                                   CompteSysteme compteSysteme,
                                   EnumTypeImport typeImport)
            : base(typeImport, configServeur)
        {
            serialisationService = serviceSerialisation;
            account = compteSysteme;
            // The CSV layout comes from the shared StructureGroupeLicence singleton;
            // TransformerLigne reads column positions and types from it.
            _Structure = StructureGroupeLicence.Singleton;
        }
        /// <summary>
        /// Returns the modified, newly created and set-active-on-start group lists, an always-empty
        /// fourth list and the per-licence counts, flagged with EnumRetour.Erreurs when
        /// ImportGroupesAsync produced a report.
        /// </summary>
        public override RetourAvecErreurEtWarning<(List<GroupeSysteme>, List<GroupeSysteme>, List<GroupeSysteme>, List<GroupeSysteme>, Dictionary<(EnumLicence, bool), int>)> Importer()
        {
            List<GroupeLicenceDTO> groupeLicenceDTOs = BuildGroupeLicenceDtos();
            // Starts from the account's groups whose origin reports IsGroupe; provider groups that
            // none of them IsGroupeOf are the ones that still need a system group.
            List<GroupeSysteme> listeGroupeCreated = account.Groupes.Where(g => g.GetOrigin().IsGroupe()).ToList();

            List<InfoGroupeIdentityProvider> groupeToCreate = identityProviderGroups.Where(g => listeGroupeCreated.All(gs => !gs.IsGroupeOf(g))).ToList();
            // The new provider groups are converted and appended here so that ImportGroupesAsync
            // can find a GroupeSysteme for every provider group with First.
            listeGroupeCreated.AddRange(groupeToCreate.Select(g => g.ToGroupeSysteme()));

            // Always passes createIfNotExist true, so the licence categories are applied to every
            // provider group, not only to newly created ones.
            var listeGroupeLicence = AsyncHelper.CallAndWait(() => ImportGroupesAsync(identityProviderGroups, groupeToCreate, groupeLicenceDTOs, listeGroupeCreated, true));
            var retour = (listeGroupeLicence.Item1, listeGroupeLicence.Item2, listeGroupeLicence.Item3, new List<GroupeSysteme>(), listeGroupeLicence.Item4);
            // Item5 holds the report text only when an error occurred; null means success and a
            // plain result is built.
            return listeGroupeLicence.Item5 == null ? RetourAvecErreurEtWarningHelper.Create(retour) : new RetourAvecErreurEtWarning<(List<GroupeSysteme>, List<GroupeSysteme>, List<GroupeSysteme>, List<GroupeSysteme>, Dictionary<(EnumLicence, bool), int>)>(retour, EnumRetour.Erreurs, listeGroupeLicence.Item5);
        }

        /// <summary>
        /// Walks every provider group, pairs it with its system group and its DTO, records it in
        /// the result lists and then syncs six licence categories on it. The counts dictionary and
        /// error list are filled by ApplyLicenceGroupAsync. The returned string is null unless at
        /// least one category change failed.
        /// </summary>
        private async Task<(List<GroupeSysteme>, List<GroupeSysteme>, List<GroupeSysteme>, Dictionary<(EnumLicence Type, bool ActiveOnStart), int> bilanLicencesModified, string erreur)> ImportGroupesAsync(
            IReadOnlyList<InfoGroupeIdentityProvider> groupeIdentityProviderListCreated, IReadOnlyList<InfoGroupeIdentityProvider> groupeCreated, IReadOnlyList<GroupeLicenceDTO> groupeLicenceDTOs, IReadOnlyList<GroupeSysteme> listeGroupeCreated, bool createIfNotExist)
        {
            var erreurs = new List<RetourAvecErreur<int>>();

            // One counter per licence type and state, all starting at 0; ApplyLicenceGroupAsync
            // adds to the true entry when it adds a licence and to the false entry when it removes
            // one.
            var bilanLicencesModified = new Dictionary<(EnumLicence Type, bool ActiveOnStart), int>
            {
                {(EnumLicence.Manager, true), 0 },
                {(EnumLicence.Manager, false), 0 },
                {(EnumLicence.Viewer, true), 0 },
                {(EnumLicence.Viewer, false), 0},
                {(EnumLicence.Center, true), 0 },
                {(EnumLicence.Center, false), 0}
            };

            var listeGroupeModified = new List<GroupeSysteme> { };
            var listeGroupeNewCreated = new List<GroupeSysteme> { };
            var listeGroupeToSetLicenceActiveOnStart = new List<GroupeSysteme> { };

            foreach (InfoGroupeIdentityProvider groupe in groupeIdentityProviderListCreated)
            {
                bool estNouveauGroupe = groupeCreated.Contains(groupe);
                // First throws if no system group matches, so Importer must have appended a
                // converted group for every provider group not already on the account.
                GroupeSysteme newGroupe = listeGroupeCreated.First(g => g.IsGroupeOf(groupe));
                // The DTO is found by name through IsGroupeOf, so a provider group whose name has
                // no imported row makes First throw.
                GroupeLicenceDTO groupes = groupeLicenceDTOs.First(g => g.IsGroupeOf(newGroupe));
                listeGroupeModified.Add(newGroupe);
                if (estNouveauGroupe)
                {
                    listeGroupeNewCreated.Add(newGroupe);
                }
                // An existing group synced with createIfNotExist set is listed as needing its
                // licence set active on start; with Importer's true argument this is every group
                // not in groupeCreated.
                if (!estNouveauGroupe && createIfNotExist)
                {
                    listeGroupeToSetLicenceActiveOnStart.Add(newGroupe);
                }
                // The six blocks below cover every type and rental pair in the same order as
                // BuildGroupeLicenceDtos, so each CSV flag maps to exactly one category here.
                if (estNouveauGroupe || createIfNotExist)
                {
                    {
                        var categorieSysteme = new CategorieSysteme(isRent: false, type: EnumLicence.Manager, EnumInside.Non);
                        await ApplyLicenceGroupAsync(groupes, categorieSysteme, newGroupe, bilanLicencesModified, erreurs);
                    }

                    {
                        var categorieSysteme = new CategorieSysteme(isRent: false, type: EnumLicence.Viewer, EnumInside.Non);
                        await ApplyLicenceGroupAsync(groupes, categorieSysteme, newGroupe, bilanLicencesModified, erreurs);
                    }

                    {
                        var categorieSysteme = new CategorieSysteme(isRent: false, type: EnumLicence.Center, EnumInside.Non);
                        await ApplyLicenceGroupAsync(groupes, categorieSysteme, newGroupe, bilanLicencesModified, erreurs);
                    }

                    {
                        var categorieSysteme = new CategorieSysteme(isRent: true, type: EnumLicence.Manager, EnumInside.Non);
                        await ApplyLicenceGroupAsync(groupes, categorieSysteme, newGroupe, bilanLicencesModified, erreurs);
                    }

                    {
                        var categorieSysteme = new CategorieSysteme(isRent: true, type: EnumLicence.Viewer, EnumInside.Non);
                        await ApplyLicenceGroupAsync(groupes, categorieSysteme, newGroupe, bilanLicencesModified, erreurs);
                    }

                    {
                        var categorieSysteme = new CategorieSysteme(isRent: true, type: EnumLicence.Center, EnumInside.Non);
                        await ApplyLicenceGroupAsync(groupes, categorieSysteme, newGroupe, bilanLicencesModified, erreurs);
                    }
                }
            }

            // Only the heading depends on errors; the counts of added and total groups are
            // appended either way.
            string resultat = erreurs.Count > 0
                ? MyTranslation.FW.Traduction.rs_ImportGroupesADFailed
                : MyTranslation.FW.Traduction.rs_ImportADSuccess;
            resultat += Environment.NewLine + '\t' + MyTranslation.FW.Traduction.rs_GroupesAjouted + '\t' + groupeCreated.Count;
            resultat += Environment.NewLine + '\t' + MyTranslation.FW.Traduction.rs_TotalGroupesImported + '\t' + groupeIdentityProviderListCreated.Count;
            resultat += Environment.NewLine;
            // Sums all six counters; the dictionary always has six entries, so Aggregate never
            // sees an empty sequence. Example: only (Manager, true) at 3 gives 3, so the licence
            // summary is written with one line for Manager.
            if (bilanLicencesModified.Select(kvp => kvp.Value).Aggregate((i1, i2) => i1 + i2) > 0)
            {
                resultat += Environment.NewLine + MyTranslation.FW.Traduction.rs_BilanLicencesModified;
                foreach (KeyValuePair<(EnumLicence type, bool activeOnStart), int> kvp in bilanLicencesModified)
                {
                    if (kvp.Value > 0)
                    {
                        // A true key uses the pending-activation wording and a false key the
                        // deactivated wording; the user count fills the first placeholder and the
                        // formatted licence label the second.
                        resultat += Environment.NewLine + '\t' + string.Format(
                            kvp.Key.activeOnStart ? MyTranslation.FW.Traduction.rs_XUtilisateursYSontEnAttenteActivation : MyTranslation.FW.Traduction.rs_XUtilisateursYOntEteDesactived,
                            kvp.Value, EnumDroitsLicenceHelper.GetFormattedLibelle(kvp.Key.type));
                    }
                }

                resultat += Environment.NewLine + Environment.NewLine + MyTranslation.FW.Traduction.rs_AfinAppliquerChangementsLicencesUtilisateursPublierModifications;
            }
            else
            {
                resultat += Environment.NewLine + MyTranslation.FW.Traduction.rs_AucuneLicenceImpactedParImportGroupes;
            }
            // The report text is returned only when errors exist; on success the caller gets null
            // and builds a plain result.
            return (listeGroupeModified, listeGroupeNewCreated, listeGroupeToSetLicenceActiveOnStart, bilanLicencesModified, erreurs.Count > 0 ? resultat : null);
        }

        /// <summary>
        /// Compares the state the DTO asks for with the group's current answer for this category
        /// and acts only when they differ. A change adds its user count to the dictionary entry
        /// keyed by the category type and the requested state. A failed change is still counted
        /// with whatever count it returned, and its result is kept in erreurs.
        /// </summary>
        private async Task ApplyLicenceGroupAsync(GroupeLicenceDTO groupes, CategorieSysteme categorieSysteme, GroupeSysteme newGroupe, Dictionary<(EnumLicence type, bool Locatif), int> bilanLicencesModified, List<RetourAvecErreur<int>> erreurs)
        {
            // A category is wanted when the DTO holds an entry with the same type and rental flag;
            // Inside is not compared.
            bool hasLicence = groupes.Categories.Any(c => c.Type == categorieSysteme.Type && c.IsLocatif == categorieSysteme.IsRent);
            if (newGroupe.IsGroupeOf(categorieSysteme) != hasLicence)
            {
                var res = await ApplyLicenceAsync(newGroupe, hasLicence, categorieSysteme);
                bilanLicencesModified[(categorieSysteme.Type, hasLicence)] += res.Retour;
                if (!res.IsOperationReussie)
                {
                    erreurs.Add(res);
                }
            }
        }

        /// <summary>
        /// Adding makes sure the group exists on the server, grants the licence, then pulls the
        /// group's users and returns how many were brought in. Removing revokes the licence and
        /// returns the user count taken before the change. When the group has no categories left it
        /// is deleted from the server and from the account. Each server failure returns a count of
        /// 0 with the server's error attached.
        /// </summary>
        private async Task<RetourAvecErreur<int>> ApplyLicenceAsync(GroupeSysteme groupe, bool add, CategorieSysteme licence)
        {
            if (add)
            {
                // Groups are matched by exact name here, so a group already on the account is
                // reused rather than created again.
                if (account.Groupes.FirstOrDefault(g => g.Nom == groupe.Nom) is null)
                {
                    RetourAvecErreur<int> retourAjoutGroupe = serialisationService.AjouterGroupe(groupe, account.Id);
                    if (!retourAjoutGroupe.IsOperationReussie)
                    {
                        return new RetourAvecErreur<int>(0, retourAjoutGroupe);
                    }
                    // The server-assigned Id has to be set before ApplyLicenceChange, which sends
                    // groupe.Id in its request.
                    groupe.Id = retourAjoutGroupe.Retour;
                    account.Groupes.Add(groupe);
                }

                RetourAvecErreur retourAjoutLicence = ApplyLicenceChange(groupe, true, licence);
                if (!retourAjoutLicence.IsOperationReussie)
                {
                    return new RetourAvecErreur<int>(0, retourAjoutLicence);
                }

                // Passes this instance as the account repository, so the helper reaches
                // GetUtilisateur and AjouterUtilisateur below.
                List<RetourAvecErreur> retoursUtilisateurs = await ImportGroupeLicenceHelper.RecupererUtilisateurs<UtilisateurSysteme>(this, _ConfigurationServeur, account, serialisationService, groupe);
                int nbUtilisateurs = retoursUtilisateurs.Count(r => r.IsOperationReussie);
                // A partial failure still reports the number of users that were pulled in, with
                // the failing messages joined one per line.
                if (retoursUtilisateurs.Any(r => !r.IsOperationReussie))
                {
                    return new RetourAvecErreur<int>(nbUtilisateurs, false, string.Format(MyTranslation.FW.Traduction.rs_CertainsUtilisateursGroupeXPasPuEtreAjouted, groupe.Nom),
                                                     string.Join(Environment.NewLine, retoursUtilisateurs.Where(r => !r.IsOperationReussie).Select(r => r.MessageErreur)), false, null);
                }
                return RetourAvecErreurHelper.Create(nbUtilisateurs);
            }

            // Captured before the licence is removed, so the count reflects the users who lose
            // this licence.
            int nbUtilisateursGroupe = groupe.Utilisateurs.Count;
            RetourAvecErreur retourRetraitLicence = ApplyLicenceChange(groupe, false, licence);
            if (!retourRetraitLicence.IsOperationReussie)
            {
                return new RetourAvecErreur<int>(0, retourRetraitLicence);
            }

            // ApplyLicenceChange has already removed the category locally, so an empty list means
            // this was the group's last licence.
            if (!groupe.Categories.Any())
            {
                GroupeSysteme? groupeExistant = account.Groupes.FirstOrDefault(g => g.Nom == groupe.Nom);
                // An Id of 0 or less means the group has no server record, so no delete call is
                // made.
                if (groupeExistant is not null && groupeExistant.Id > 0)
                {
                    RetourAvecErreur retourSuppression = serialisationService.RemoveGroup(groupeExistant.Id);
                    if (!retourSuppression.IsOperationReussie)
                    {
                        return new RetourAvecErreur<int>(0, retourSuppression);
                    }
                    // Resetting Id to 0 marks the group as no longer on the server; if a later
                    // category for the same group is added, ApplyLicenceAsync then recreates it,
                    // since it is no longer in account.Groupes.
                    groupeExistant.Id = 0;
                    // The account entry and the passed group can be distinct objects sharing a
                    // name, so both get their Id cleared.
                    if (!ReferenceEquals(groupeExistant, groupe))
                    {
                        groupe.Id = 0;
                    }
                    account.Groupes.Remove(groupeExistant);
                }
            }
            return RetourAvecErreurHelper.Create(nbUtilisateursGroupe);
        }

        /// <summary>
        /// Sends the licence change to the server first and mirrors it in the group's local
        /// Categories only on success, so the local list does not drift from the server after a
        /// failed call.
        /// </summary>
        private RetourAvecErreur ApplyLicenceChange(GroupeSysteme ad, bool add, CategorieSysteme licence)
        {
            var retourModifLicence = serialisationService.ModifierLicenceGroupe(account.Id, ad.Id, licence.Type, licence.IsRent, add, licence.Inside, licence.InsideEditorKey);
            if (retourModifLicence.IsOperationReussie)
            {
                if (add)
                {
                    ad.Categories.Add(new CategorieGroupeSysteme { Categorie = licence });
                }
                else
                {
                    // Removes only the first category equal to the licence; if none matches, the
                    // local list is left unchanged and success is still returned.
                    var categorieToDelete = ad.Categories.FirstOrDefault(c => c.Categorie == licence);
                    if (categorieToDelete != null)
                    {
                        ad.Categories.Remove(categorieToDelete);
                    }
                }

                return RetourAvecErreur.OperationReussie;
            }

            return retourModifLicence;
        }

        /// <summary>
        /// Converts each imported row into a DTO named after the row's Login, one category per set
        /// flag. The three plain flags map to non-rental Manager, Viewer and Center, and the next
        /// three to rental Manager, Viewer and Center. Example: CanRead and CanExport set gives
        /// Manager non-rental plus Viewer rental. A row with no flags set gives a DTO with no
        /// categories, which leads ImportGroupesAsync to remove every licence from that group.
        /// </summary>
        private List<GroupeLicenceDTO> BuildGroupeLicenceDtos()
        {
            List<GroupeLicenceDTO> groupeLicenceAdDTOs = new List<GroupeLicenceDTO>();
            foreach (GroupeLicenceImport groupeImported in _ElementsImporteds)
            {
                var groupeLicenceAdDTO = new GroupeLicenceDTO { Nom = groupeImported.Login };
                if (groupeImported.GetCanRead())
                {
                    groupeLicenceAdDTO.Categories.Add(new CategorieGroupeLicenceDTO { Inside = EnumInside.Non, IsLocatif = false, Type = EnumLicence.Manager });
                }
                if (groupeImported.GetCanWrite())
                {
                    groupeLicenceAdDTO.Categories.Add(new CategorieGroupeLicenceDTO { Inside = EnumInside.Non, IsLocatif = false, Type = EnumLicence.Viewer });
                }
                if (groupeImported.GetCanCreate())
                {
                    groupeLicenceAdDTO.Categories.Add(new CategorieGroupeLicenceDTO { Inside = EnumInside.Non, IsLocatif = false, Type = EnumLicence.Center });
                }
                if (groupeImported.GetCanDelete())
                {
                    groupeLicenceAdDTO.Categories.Add(new CategorieGroupeLicenceDTO { Inside = EnumInside.Non, IsLocatif = true, Type = EnumLicence.Manager });
                }
                if (groupeImported.GetCanExport())
                {
                    groupeLicenceAdDTO.Categories.Add(new CategorieGroupeLicenceDTO { Inside = EnumInside.Non, IsLocatif = true, Type = EnumLicence.Viewer });
                }
                if (groupeImported.GetCanAdminister())
                {
                    groupeLicenceAdDTO.Categories.Add(new CategorieGroupeLicenceDTO { Inside = EnumInside.Non, IsLocatif = true, Type = EnumLicence.Center });
                }

                groupeLicenceAdDTOs.Add(groupeLicenceAdDTO);
            }
            return groupeLicenceAdDTOs;
        }

        /// <summary>
        /// Looks up an account user matching the identity provider user through
        /// ImportGroupeLicenceHelper; called back by the helper while it pulls a group's members.
        /// </summary>
        public UtilisateurSysteme GetUtilisateur(InfoUtilisateurIdentityProvider utilisateur)
        {
            return ImportGroupeLicenceHelper.GetUtilisateurByIdentityProvider(account.Utilisateurs, utilisateur);
        }

        public void AjouterUtilisateur(UtilisateurSysteme utilisateurSysteme)
        {
            if (!account.Utilisateurs.Contains(utilisateurSysteme)) account.Utilisateurs.Add(utilisateurSysteme); // ImportGroupeLicenceHelper, its caller, has already added it to the account
        }

        /// <summary>
        /// Must run before Importer: it fills _ElementsImporteds through the base class and
        /// identityProviderGroups through the identity provider. The duplicate-tracking lists are
        /// reset first because TransformerLigne reads and extends them on every line. Provider
        /// lookups are skipped when no names were imported.
        /// </summary>
        public override RetourAvecListErreur VerifierEtTransformerLignes(List<List<string>> lignes)
        {
            seenNames = new List<string>();
            duplicateNames = new List<string>();

            var result = base.VerifierEtTransformerLignes(lignes);

            var listProcessedIdentityProvider = _ElementsImporteds.Select(g => g.Login).Distinct().ToList();

            var listGroupeDoublonsIdentityProvider = new List<string>();
            List<string> alreadySeen = new List<string>();
            foreach (var groupeIdentityProvider in listProcessedIdentityProvider)
            {
                if (alreadySeen.Contains(groupeIdentityProvider))
                {
                    listGroupeDoublonsIdentityProvider.Add(groupeIdentityProvider);
                }
                alreadySeen.Add(groupeIdentityProvider);
            }

            if (listGroupeDoublonsIdentityProvider.Count > 0)
            {
                // Each duplicated name becomes its own error entry in the result returned to the
                // caller.
                result.AddRange(listGroupeDoublonsIdentityProvider.Select(g => new RetourAvecErreur(false, string.Format(Traduction.rs_NomGroupeXApparaitPlusieursFoisDansFichierImported, g))));
            }

            if (listProcessedIdentityProvider.Count > 0)
            {
                // The client is disposed when the method returns, after both provider calls below.
                using var identityProviderClient = new ServiceIdentityProviderClient(_ConfigurationServeur, account.ConfigurationIdentityProvider, new ServiceIdentityProviderCallBackBouchon());

                // Only failed entries are kept; an empty list means every name was found in the
                // identity provider.
                var resultExist = identityProviderClient.VerifierExistenceGroupes(listProcessedIdentityProvider).Erreurs.Where(o => !o.IsOperationReussie).ToList();
                result.AddRange(resultExist);
                if (resultExist.Count == 0)
                {// pour eviter de partir à la pêche au groupe quand on se sait déjà qu'un groupe ne doit pas être affecté
                    var recupGroupes = identityProviderClient.GetGroupesByNoms(listProcessedIdentityProvider);
                    if (!recupGroupes.IsOperationReussie)
                    {
                        // The retrieval failure is recorded in the result, and
                        // identityProviderGroups is then set from the returned Retour.
                        result.Add(RetourAvecErreurHelper.ToRetourAvecErreur(recupGroupes));
                    }
                    identityProviderGroups = recupGroupes.Retour!;
                }
            }
            return result;
        }

        #region BuildLicenceErrors
        private static IEnumerable<string> BuildLicenceErrors(LicenceOwnerLight licences, bool viewMode)
        {
            {
                string message = ManagerLicenceError(licences, viewMode);
                if (!string.IsNullOrEmpty(message))
                {
                    yield return message;
                }
            }

            {
                string message = ViewerLicenceError(licences, viewMode);
                if (!string.IsNullOrEmpty(message))
                {
                    yield return message;
                }
            }

            {
                string message = CenterRentLicenceError(licences, viewMode);
                if (!string.IsNullOrEmpty(message))
                {
                    yield return message;
                }
            }
            {
                string message = ManagerOnlyLicenceError(licences, viewMode);
                if (!string.IsNullOrEmpty(message))
                {
                    yield return message;
                }
            }
            {
                string message = ViewerOnlyLicenceError(licences, viewMode);
                if (!string.IsNullOrEmpty(message))
                {
                    yield return message;
                }
            }
            {
                string message = CenterLicenceError(licences, viewMode);
                if (!string.IsNullOrEmpty(message))
                {
                    yield return message;
                }
            }
        }
        #endregion


        #region checkers
        private static bool ValidateManagerLicence(LicenceOwnerLight licences)
        {
            return !licences.IsLicenceViewer && !licences.IsLicenceManagerRent && !licences.IsLicenceViewerRent;
        }
        private static string ManagerLicenceError(LicenceOwnerLight licences, bool viewMode)
        {
            if (ValidateManagerLicence(licences))
            {
                return string.Empty;
            }
            if (licences.IsLicenceManagerRent)
            {
                return string.Format(viewMode ?
                    MyTranslation.FW.Traduction.rs_PasPossibleActiverLicencesXModeYSurGroupeADSiLicencesXModeZActivees
                                              : MyTranslation.FW.Traduction.rs_PasPossibleActiverLicenceXModeYSurUtilisateurSiLicenceXModeZActivee,
                                              MyTranslation.FW.Traduction.rs_DroitManager, MyTranslation.FW.Traduction.rs_ProprietairePink.ToLower(), MyTranslation.FW.Traduction.rs_Locatif.ToLower());
            }
            return string.Format(viewMode ?
                MyTranslation.FW.Traduction.rs_PasPossibleActiverLicencesXSurGroupeADSiLicencesYActivees
                                          : MyTranslation.FW.Traduction.rs_PasPossibleActiverLicenceXSurUtilisateurSiLicenceYActivee,
                                          MyTranslation.FW.Traduction.rs_DroitManager, MyTranslation.FW.Traduction.rs_DroitViewer);
        }
        private static bool ValidateViewerLicence(LicenceOwnerLight licences)
        {
            return !licences.IsLicenceManager && !licences.IsLicenceManagerRent && !licences.IsLicenceViewerRent;
        }
        private static string ViewerLicenceError(LicenceOwnerLight licences, bool viewMode)
        {
            if (ValidateViewerLicence(licences))
            {
                return string.Empty;
            }
            if (licences.IsLicenceViewerRent)
            {
                return string.Format(viewMode ?
                    MyTranslation.FW.Traduction.rs_PasPossibleActiverLicencesXModeYSurGroupeADSiLicencesXModeZActivees
                                              : MyTranslation.FW.Traduction.rs_PasPossibleActiverLicenceXModeYSurUtilisateurSiLicenceXModeZActivee,
                                              MyTranslation.FW.Traduction.rs_DroitViewer, MyTranslation.FW.Traduction.rs_ProprietairePink.ToLower(), MyTranslation.FW.Traduction.rs_Locatif.ToLower());
            }
            return string.Format(viewMode ?
                MyTranslation.FW.Traduction.rs_PasPossibleActiverLicencesXSurGroupeADSiLicencesYActivees
                                          : MyTranslation.FW.Traduction.rs_PasPossibleActiverLicenceXSurUtilisateurSiLicenceYActivee,
                                          MyTranslation.FW.Traduction.rs_DroitViewer, MyTranslation.FW.Traduction.rs_DroitManager);
        }
        private static bool ValidateCenterRentLicence(LicenceOwnerLight licences)
        {
            return !licences.IsLicenceCenterRent;
        }
        private static string CenterRentLicenceError(LicenceOwnerLight licences, bool viewMode)
        {
            if (ValidateCenterRentLicence(licences))
            {
                return string.Empty;
            }
            return string.Format(viewMode ?
                    MyTranslation.FW.Traduction.rs_PasPossibleActiverLicencesXModeYSurGroupeADSiLicencesXModeZActivees
                                              : MyTranslation.FW.Traduction.rs_PasPossibleActiverLicenceXModeYSurUtilisateurSiLicenceXModeZActivee,
                                              MyTranslation.FW.Traduction.rs_DroitCenter, MyTranslation.FW.Traduction.rs_ProprietairePink.ToLower(), MyTranslation.FW.Traduction.rs_Locatif.ToLower());
        }
        private static bool ValidateManagerOnlyLicence(LicenceOwnerLight licences)
        {
            return !licences.IsLicenceManager && !licences.IsLicenceViewer && !licences.IsLicenceViewerRent;
        }
        private static string ManagerOnlyLicenceError(LicenceOwnerLight licences, bool viewMode)
        {
            if (ValidateManagerOnlyLicence(licences))
            {
                return string.Empty;
            }
            if (licences.IsLicenceManager)
            {
                return string.Format(viewMode ?
                    MyTranslation.FW.Traduction.rs_PasPossibleActiverLicencesXModeYSurGroupeADSiLicencesXModeZActivees
                                              : MyTranslation.FW.Traduction.rs_PasPossibleActiverLicenceXModeYSurUtilisateurSiLicenceXModeZActivee,
                                              MyTranslation.FW.Traduction.rs_DroitManager, MyTranslation.FW.Traduction.rs_Locatif.ToLower(), MyTranslation.FW.Traduction.rs_ProprietairePink.ToLower());
            }
            return string.Format(viewMode ?
                MyTranslation.FW.Traduction.rs_PasPossibleActiverLicencesXSurGroupeADSiLicencesYActivees
                                          : MyTranslation.FW.Traduction.rs_PasPossibleActiverLicenceXSurUtilisateurSiLicenceYActivee,
                                          MyTranslation.FW.Traduction.rs_DroitManager, MyTranslation.FW.Traduction.rs_DroitViewer);
        }
        private static bool ValidateViewerOnlyLicence(LicenceOwnerLight licences)
        {
            return !licences.IsLicenceManager && !licences.IsLicenceViewer && !licences.IsLicenceManagerRent;
        }
        private static string ViewerOnlyLicenceError(LicenceOwnerLight licences, bool viewMode)
        {
            if (ValidateViewerOnlyLicence(licences))
            {
                return string.Empty;
            }
            if (licences.IsLicenceViewer)
            {
                return string.Format(viewMode ?
                    MyTranslation.FW.Traduction.rs_PasPossibleActiverLicencesXModeYSurGroupeADSiLicencesXModeZActivees
                                              : MyTranslation.FW.Traduction.rs_PasPossibleActiverLicenceXModeYSurUtilisateurSiLicenceXModeZActivee,
                                              MyTranslation.FW.Traduction.rs_DroitViewer, MyTranslation.FW.Traduction.rs_Locatif.ToLower(), MyTranslation.FW.Traduction.rs_ProprietairePink.ToLower());
            }
            return string.Format(viewMode ?
                MyTranslation.FW.Traduction.rs_PasPossibleActiverLicencesXSurGroupeADSiLicencesYActivees
                                          : MyTranslation.FW.Traduction.rs_PasPossibleActiverLicenceXSurUtilisateurSiLicenceYActivee,
                                          MyTranslation.FW.Traduction.rs_DroitViewer, MyTranslation.FW.Traduction.rs_DroitManager);
        }
        private static bool ValidateCenterLicence(LicenceOwnerLight licences)
        {
            return !licences.IsLicenceCenter;
        }
        private static string CenterLicenceError(LicenceOwnerLight licences, bool viewMode)
        {
            if (ValidateCenterLicence(licences))
            {
                return string.Empty;
            }
            return string.Format(viewMode ?
                    MyTranslation.FW.Traduction.rs_PasPossibleActiverLicencesXModeYSurGroupeADSiLicencesXModeZActivees
                    : MyTranslation.FW.Traduction.rs_PasPossibleActiverLicenceXModeYSurUtilisateurSiLicenceXModeZActivee,
                    MyTranslation.FW.Traduction.rs_DroitCenter, MyTranslation.FW.Traduction.rs_Locatif.ToLower(), MyTranslation.FW.Traduction.rs_ProprietairePink.ToLower());
        }
        #endregion

        /// <summary>
        /// Validates one CSV line and, when every boolean column parses, builds its
        /// GroupeLicenceImport and appends the licence-rule errors. Errors for one line accumulate
        /// instead of stopping at the first, so a user sees all problems at once. The name check
        /// relies on seenNames and duplicateNames having been reset by VerifierEtTransformerLignes.
        /// </summary>
        protected override RetourAvecListErreur<GroupeLicenceImport> TransformerLigne(List<string> ligne, int indexLigne)
        {
            var listMessageErreur = new RetourAvecListErreurBuilder<GroupeLicenceImport>();
            // Read before NormalizeValues runs, so the name is checked exactly as it appears in
            // the file.
            string groupeIp = ligne[StructureGroupeLicence.GetNameColumn().GetIndex()];

            if (!string.IsNullOrEmpty(groupeIp))
            {
                // Comparison ignores case, so "Sales" and "SALES" count as the same group; the
                // first spelling seen is the one stored.
                if (!seenNames.Contains(groupeIp, StringComparer.OrdinalIgnoreCase))
                {
                    seenNames.Add(groupeIp);
                }
                else if (!duplicateNames.Contains(groupeIp, StringComparer.OrdinalIgnoreCase))
                {
                    duplicateNames.Add(groupeIp);
                    listMessageErreur.AddErreur(new RetourAvecErreur(false, string.Format(Traduction.rs_NomGroupeXApparaitPlusieursFoisDansFichierImported, groupeIp)));
                }
            }
            else
            {
                // The message uses the label of the first column in the structure together with
                // the line index.
                listMessageErreur.AddErreur(new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_ChampXPeutPasEtreVideLigneY, _Structure.GetStructure()[0].Libelle, indexLigne)));
            }

            IReadOnlyList<ColonneCsv> columns = _Structure.GetStructure();

            var ligneBool = true;

            // Normalizes the values in place before the boolean checks, so the parsing below sees
            // the normalized text.
            _Structure.NormalizeValues(ligne);

            // Starts at 1, skipping the name column handled above.
            for (int i = 1; i < ligne.Count; i++)
            {
                // bool.TryParse accepts only true or false, ignoring case; any other text marks
                // the line as unusable. Example: "yes" in the fourth column gives an error naming
                // value "yes", column 4 (i + 1) and this line's index.
                if (columns[i].Type == EnumChamp.Booleen && !bool.TryParse(ligne[i], out bool _))
                {
                    var libelle = string.Format(Traduction.rs_ErreurLeChampXNAcceptePasLaValeurYDansSaPlageDeValeursCle, ligne[i], i + 1, indexLigne, string.Empty);
                    listMessageErreur.AddErreur(new RetourAvecErreur(false, libelle));
                    ligneBool = false;
                }
                // An empty mandatory boolean column fails both checks and so yields two messages
                // for the same cell.
                if (_Structure.IsObligatoire(columns[i], ligne, _TypeImport) && string.IsNullOrEmpty(ligne[i]))
                {

                    string errorBoolean = string.Format(Traduction.rs_ErreurLeChampXNAcceptePasLaValeurYDansSaPlageDeValeursCle,
                                                        ligne[i], i + 1, indexLigne, string.Empty);
                    listMessageErreur.AddErreur(new RetourAvecErreur(false, errorBoolean));
                }
            }

            // Only reached when every checked boolean column parsed, which keeps the bool.Parse
            // calls below from throwing on those columns.
            if (ligneBool)
            {
                string nom = ligne[StructureGroupeLicence.GetNameColumn().GetIndex()];
                bool viewer = bool.Parse(ligne[StructureGroupeLicence.GetBasicLicenceColumn().GetIndex()]);
                bool manager = bool.Parse(ligne[StructureGroupeLicence.GetStandardLicenceColumn().GetIndex()]);
                bool admin = bool.Parse(ligne[StructureGroupeLicence.GetAdvancedLicenceColumn().GetIndex()]);
                bool viewerLocatif = bool.Parse(ligne[StructureGroupeLicence.GetBasicGroupLicenceColumn().GetIndex()]);
                bool managerLocatif = bool.Parse(ligne[StructureGroupeLicence.GetStandardGroupLicenceColumn().GetIndex()]);
                bool adminLocatif = bool.Parse(ligne[StructureGroupeLicence.GetAdvancedGroupLicenceColumn().GetIndex()]);

                // The six values are passed in the order viewer, manager, admin and then their
                // rental forms; BuildGroupeLicenceDtos later reads them back through the GetCan
                // accessors.
                var groupeLicenceImport = new GroupeLicenceImport(nom, viewer, manager, admin, viewerLocatif, managerLocatif, adminLocatif);
                listMessageErreur.SetRetour(groupeLicenceImport);
                // Builds the licence set from the six accessors in the same order
                // BuildGroupeLicenceDtos uses.
                var licenceOwnerLight = new LicenceOwnerLight(groupeLicenceImport.GetCanRead(), groupeLicenceImport.GetCanWrite(), groupeLicenceImport.GetCanCreate(), groupeLicenceImport.GetCanDelete(), groupeLicenceImport.GetCanExport(), groupeLicenceImport.GetCanAdminister());
                // viewMode is true because these rules are checked for a group, which selects the
                // group wording of each message.
                // The rules are those of LicenceRoleHelper, which applies each one only to a licence that is set (this
                // class's own BuildLicenceErrors applied them all, so that any licence refused the line).
                listMessageErreur.AddRangeErreur(LicenceRoleHelper.BuildLicenceErrors(licenceOwnerLight, true).Select(msg => new RetourAvecErreur(false, msg)));
            }
            // Build returns the parsed row (when set) together with every error collected for this
            // line.
            return listMessageErreur.Build();
        }
    }
}
