/*
 * Validates the rows of a user-licence CSV import, then sends the resulting users to a
 * serialisation service for one system account. TransformerLigne checks one row at a time and
 * returns a UserLicenceImport along with every error found in that row. The checks cover boolean
 * format, required cells, e-mail syntax, licence combinations, AD availability and an optional
 * encrypted password. Importer reads the elements gathered in _ElementsImporteds, so those
 * elements must be filled first. It turns them into UserDTO objects through a memoised builder and
 * submits them all in one blocking call.
 */
using MyAdministrator.BI.MyEnum;
using MyException.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentityProvider.Service.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.MyEnum;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.MyEnum;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentity.BI.MyEnum;
using MyTranslation.FW;
using MyCore.FW.Helper;

namespace MyAdministrator.BI.Classe
{
    public sealed class ImportUsersLicence : ImportCsvBase<StructureUtilisateurLicence, UtilisateurSysteme, UserLicenceImport>
    {
        /// <summary>
        /// Wraps ConstruireUtilisateursLicence with MemoiseurHelper.Memoiser, keyed on the account
        /// id, so CreerUtilisateursLicence goes through this wrapper rather than calling the
        /// builder directly.
        /// </summary>
        private readonly Func<int, List<UserDTO>> _CreerUtilisateursLicenceFunctionMemoiser;
        private readonly ServiceSerialisationClient _ServiceSerialisation;
        private readonly CompteSysteme _CompteSysteme;

        public ImportUsersLicence(ServiceSerialisationClient serviceSerialisation, CompteSysteme compteSysteme, EnumTypeImport type, ConfigurationServeur configurationServeur) : base(type, configurationServeur)
        {
            _ServiceSerialisation = serviceSerialisation;
            // Every instance uses the same StructureUtilisateurLicence column layout, and the row
            // checks below index into it.
            _Structure = StructureUtilisateurLicence.Singleton;
            _CompteSysteme = compteSysteme;
            _CreerUtilisateursLicenceFunctionMemoiser = MemoiseurHelper.Memoiser<int, List<UserDTO>>(ConstruireUtilisateursLicence);
        }

        public override RetourAvecErreurEtWarning<(List<UtilisateurSysteme>, List<UtilisateurSysteme>, List<UtilisateurSysteme>, List<UtilisateurSysteme>, Dictionary<(EnumLicence, bool), int>)> Importer()
        {
            // DTOs are built for the account this importer was created with.
            var utilisateurs = CreerUtilisateursLicence(_CompteSysteme.Id);
            // CallAndWait blocks until the asynchronous service call finishes. The second argument
            // is true for every import type other than Ajout, and the account's identity provider
            // configuration is sent along with the users.
            var resultUser = AsyncHelper.CallAndWait(() => _ServiceSerialisation.CreerUtilisateursLicenceAsync(utilisateurs, _TypeImport != EnumTypeImport.Ajout, _CompteSysteme.ConfigurationIdentityProvider));

            if (!resultUser.IsOperationReussie)
            {
                // A failed service call is passed back as it is, keeping its errors.
                return new RetourAvecErreurEtWarning<(List<UtilisateurSysteme>, List<UtilisateurSysteme>, List<UtilisateurSysteme>, List<UtilisateurSysteme>, Dictionary<(EnumLicence, bool), int>)>(resultUser);
            }
            else
            {
                // On success no per-user lists or licence counts are filled: four empty lists and
                // an empty dictionary are returned with status NonTraite, alongside the service's
                // Retour value.
                return new RetourAvecErreurEtWarning<(List<UtilisateurSysteme>, List<UtilisateurSysteme>, List<UtilisateurSysteme>, List<UtilisateurSysteme>, Dictionary<(EnumLicence, bool), int>)>((new List<UtilisateurSysteme>(), new List<UtilisateurSysteme>(), new List<UtilisateurSysteme>(), new List<UtilisateurSysteme>(), new Dictionary<(EnumLicence, bool), int>()), EnumRetour.NonTraite, resultUser.Retour, string.Empty);
            }
        }

        /// <summary>
        /// Validates one CSV row and returns a UserLicenceImport even when errors were recorded, so
        /// all problems in a row are reported together rather than stopping at the first.
        /// </summary>
        protected override RetourAvecListErreur<UserLicenceImport> TransformerLigne(List<string> ligne, int indexLigne)
        {
            var retour = new RetourAvecListErreurBuilder<UserLicenceImport>();
            bool erreurTraitementLigne = false;
            // Normalisation comes first so that the boolean and required checks below see the
            // normalised cell values.
            _Structure.NormalizeValues(ligne);

            for (var i = 0; i < ligne.Count; i++)
            {
                // Cells are matched to the structure by position, so cell i is checked against the
                // i-th structure entry.
                var item = _Structure.GetStructure()[i];

                // bool.TryParse accepts only true or false, in any case and with surrounding
                // spaces; an empty cell fails as well. A failure sets erreurTraitementLigne, which
                // later skips the bool.Parse calls that would otherwise throw on the same value.
                if (item.Type == EnumChamp.Booleen && !bool.TryParse(ligne[i], out var _))
                {
                    erreurTraitementLigne = true;
                    // The column is reported 1-based, so a bad value in cell 0 is shown as column
                    // 1.
                    var erreur = string.Format(Traduction.rs_ErreurLeChampXNAcceptePasLaValeurYDansSaPlageDeValeursCle, ligne[i], i + 1, indexLigne, string.Empty);
                    retour.AddErreur(new RetourAvecErreur(false, erreur));
                }

                // Required-but-empty errors do not set erreurTraitementLigne. An empty boolean
                // cell has already failed the parse check above, and no other column is parsed
                // later.
                if (_Structure.IsObligatoire(_Structure.GetStructure()[i], ligne, _TypeImport) && string.IsNullOrEmpty(ligne[i]))
                {
                    var erreur = string.Format(Traduction.rs_ChampXPeutPasEtreVideLigneY, item.Libelle, indexLigne);
                    retour.AddErreur(new RetourAvecErreur(false, erreur));
                }
            }

            var login = ligne[StructureUtilisateurLicence.GetLoginColumn().GetIndex()];
            var nom = ligne[StructureUtilisateurLicence.GetNameColumn().GetIndex()];
            var prenom = ligne[StructureUtilisateurLicence.GetFirstNameColumn().GetIndex()];
            var email = ligne[StructureUtilisateurLicence.GetEmailColumn().GetIndex()];

            bool isLicenceBasic = false;
            bool isLicenceStandard = false;
            bool isLicenceAdvanced = false;
            bool isLicenceBasicGroup = false;
            bool isLicenceStandardGroup = false;
            bool isLicenceAdvancedGroup = false;
            bool isActif = false;
            bool isProjectCreator = false;

            bool isAD = ligne[StructureUtilisateurLicence.GetIsAdColumn().GetIndex()].Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase); // a boolean column, normalised above ("Oui" never passed its check)

            // ne peut pas importer d'utilisateur AD si le compte est GPAO
            if (isAD && _CompteSysteme.ConfigurationIdentityProvider.Type == EnumIdentityProviderType.Aucun)
            {
                // The row stays in the import with this error attached; the person's names, the
                // login and the account name go into the message.
                var erreur = string.Format(Traduction.rs_UtilisateurWXYPourraPasEtreImportedCarADPasActivedPourCompteZ, prenom, nom, login, _CompteSysteme.Nom, indexLigne);
                retour.AddErreur(new RetourAvecErreur(false, erreur));
            }

            // An empty e-mail is allowed here; only a non-empty one must pass
            // RegexHelper.IsEmailValide.
            if (!string.IsNullOrEmpty(email) && !RegexHelper.IsEmailValide(email))
            {
                var erreur = string.Format(Traduction.rs_EmailXPasValideLigneY, email, indexLigne);
                retour.AddErreur(new RetourAvecErreur(false, erreur));
            }

            // When any boolean cell failed to parse, the licence and status flags all stay false,
            // so the UserLicenceImport built at the end carries those defaults.
            if (!erreurTraitementLigne)
            {
                isLicenceBasic = bool.Parse(ligne[StructureUtilisateurLicence.GetBasicLicenceColumn().GetIndex()]);
                isLicenceStandard = bool.Parse(ligne[StructureUtilisateurLicence.GetStandardLicenceColumn().GetIndex()]);
                isLicenceAdvanced = bool.Parse(ligne[StructureUtilisateurLicence.GetAdvancedLicenceColumn().GetIndex()]);
                isLicenceBasicGroup = bool.Parse(ligne[StructureUtilisateurLicence.GetBasicGroupLicenceColumn().GetIndex()]);
                isLicenceStandardGroup = bool.Parse(ligne[StructureUtilisateurLicence.GetStandardGroupLicenceColumn().GetIndex()]);
                isLicenceAdvancedGroup = bool.Parse(ligne[StructureUtilisateurLicence.GetAdvancedGroupLicenceColumn().GetIndex()]);
                isActif = bool.Parse(ligne[StructureUtilisateurLicence.GetIsActiveColumn().GetIndex()]);
                isProjectCreator = bool.Parse(ligne[StructureUtilisateurLicence.GetProjectCreationColumn().GetIndex()]);

                // The six licence flags are grouped so LicenceRoleHelper can check them as a
                // combination, and each message it returns becomes a row error.
                LicenceOwnerLight licence = new LicenceOwnerLight(isLicenceBasic, isLicenceStandard, isLicenceAdvanced, isLicenceBasicGroup, isLicenceStandardGroup, isLicenceAdvancedGroup);

                // la clef pour les AD, qui n'ont pas d'email renseigné, est le login
                string cleKey;
                if (string.IsNullOrEmpty(email))
                {
                    cleKey = login;
                }
                else
                {
                    cleKey = email;
                }

                retour.AddRangeErreur(LicenceRoleHelper.BuildLicenceErrors(licence, false).Select(s => new RetourAvecErreur(false, s)));
            }

            // The directory lookup runs only for AD rows that have a login, on accounts with an
            // identity provider. The earlier check already reported AD rows on accounts without
            // one.
            if (isAD && login != string.Empty && _CompteSysteme.ConfigurationIdentityProvider.Type != EnumIdentityProviderType.Aucun)
            {
                // pour AD le login est la clef, et il faut vérifier l'existence
                using (ServiceIdentityProviderClient serviceIdentityProviderClient = new ServiceIdentityProviderClient(_ConfigurationServeur, _CompteSysteme.ConfigurationIdentityProvider, new ServiceIdentityProviderCallBackBouchon(), null))
                {
                    // A new client is opened and disposed for every such row, and a failed lookup
                    // by login becomes a row error.
                    var results = serviceIdentityProviderClient.GetInfoUtilisateurByNom(login, true);
                    if (!results.IsOperationReussie)
                    {
                        retour.AddErreur(results.ToRetourAvecErreur());
                    }
                }
            }

            var mdpCrypted = string.Empty;
            // The password column is optional: a row too short to reach it keeps an empty value
            // instead of indexing past its end.
            if (ligne.Count > StructureUtilisateurLicence.GetPasswordColumn().GetIndex())
            {
                mdpCrypted = ligne[StructureUtilisateurLicence.GetPasswordColumn().GetIndex()];
                if (!mdpCrypted.IsStringNullOrEmpty())
                {
                    try
                    {
                        // The cell is decrypted using the row's nom value as the key; on success
                        // mdpCrypted holds the decrypted text.
                        mdpCrypted = MyDES.DeCrypter(mdpCrypted, nom);
                    }
                    catch (Exception)
                    {
                        // Any exception from decryption becomes a row error, and the message shows
                        // the cell value as read because the assignment never happened.
                        var erreur = string.Format(Traduction.rs_MdpXPasValideLigneY, mdpCrypted, indexLigne);
                        retour.AddErreur(new RetourAvecErreur(false, erreur));
                    }
                }
            }

            // The import object is set even when errors were added, using whatever flags were
            // parsed.
            UserLicenceImport userLicenceImport = new UserLicenceImport(login, mdpCrypted, nom, prenom, email, isAD, isActif, isLicenceBasic, isLicenceStandard, isLicenceAdvanced, isLicenceBasicGroup, isLicenceStandardGroup, isLicenceAdvancedGroup, isProjectCreator);
            retour.SetRetour(userLicenceImport);
            return retour.Build();
        }

        /// <summary>
        /// Builds through the memoised wrapper, keyed by the given account id.
        /// </summary>
        public List<UserDTO> CreerUtilisateursLicence(int infoCompteId)
        {
            return _CreerUtilisateursLicenceFunctionMemoiser(infoCompteId);
        }

        /// <summary>
        /// Builds one UserDTO per imported element, each tied to infoCompteId.
        /// </summary>
        private List<UserDTO> ConstruireUtilisateursLicence(int infoCompteId)
        {
            var utilisateurs = new List<UserDTO>();
            foreach (var element in _ElementsImporteds)
            {
                var utilisateur = new UserDTO
                {
                    IdCompte = infoCompteId,
                    Login = element.Login,
                    Nom = element.GetPrenom(),
                    Prenom = element.GetEmail(),
                    Email = element.GetTelephone(),
                    IsAD = element.IsLicenceActive(),
                    IsActif = element.IsLicenceAdmin(),
                    IsProjectCreator = element.IsLicenceImport()
                };

                // Six independent checks each add a category, so one user can get several. The
                // first three add Manager, Viewer and Center with IsRent false, and the last three
                // add the same types with IsRent true; every one is Inside Non and enabled.
                if (element.IsLicenceCommerciale())
                {
                    utilisateur.Categories.Add(new CategorieUserDTO
                    {
                        Type = EnumLicence.Manager,
                        Inside = EnumInside.Non,
                        IsRent = false,
                        IsEnabled = true
                    });
                }

                if (element.IsLicenceOrdinateur())
                {
                    utilisateur.Categories.Add(new CategorieUserDTO
                    {
                        Type = EnumLicence.Viewer,
                        Inside = EnumInside.Non,
                        IsRent = false,
                        IsEnabled = true
                    });
                }

                if (element.IsLicenceAjout())
                {
                    utilisateur.Categories.Add(new CategorieUserDTO
                    {
                        Type = EnumLicence.Center,
                        Inside = EnumInside.Non,
                        IsRent = false,
                        IsEnabled = true
                    });
                }

                if (element.IsLicenceModification())
                {
                    utilisateur.Categories.Add(new CategorieUserDTO
                    {
                        Type = EnumLicence.Manager,
                        Inside = EnumInside.Non,
                        IsRent = true,
                        IsEnabled = true
                    });
                }

                if (element.IsLicenceSuppression())
                {
                    utilisateur.Categories.Add(new CategorieUserDTO
                    {
                        Type = EnumLicence.Viewer,
                        Inside = EnumInside.Non,
                        IsRent = true,
                        IsEnabled = true
                    });
                }

                if (element.IsLicenceExport())
                {
                    utilisateur.Categories.Add(new CategorieUserDTO
                    {
                        Type = EnumLicence.Center,
                        Inside = EnumInside.Non,
                        IsRent = true,
                        IsEnabled = true
                    });
                }

                // Only non-AD users get an encrypted password, and only when the element supplies
                // a value. The DTO's login is the encryption key, so the value is stored as
                // MyDES.Crypter(value, login).
                if (utilisateur.IsAD == false && element.GetNomUtilisateur() != null)
                {
                    utilisateur.MotDePasseCrypted = MyDES.Crypter(element.GetNomUtilisateur(), utilisateur.Login);
                }

                utilisateurs.Add(utilisateur);
            }

            return utilisateurs;
        }
    }
}
