/*
 * Imports CSV rows that put existing project users into existing project groups. TransformerLigne
 * checks one row at a time against the project's users and groups and builds a GroupProjectImport,
 * collecting its errors as it goes. Importer walks _ElementsImporteds, adds each user to the named
 * group if not already there, saves the users once through the read-write persistence, and returns
 * the added (user, group) pairs. Both constructors fix the import type to Ajout and use the same
 * singleton column structure.
 */
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyException.FW.Extension;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyTranslation.FW;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Securite.Classe;
using MyData.BI.Persistance.Classe;

namespace MyAdministrator.BI.Classe
{
    public sealed class ImportUtilisateurGroupeProjet : ImportCsvBase<StructureGroupeProjet, (Utilisateur, UtilisateurGroupe), GroupProjectImport>
    {

        /// <summary>
        /// Persistence used by Importer to save the changed users and groups in one call.
        /// </summary>
        private readonly PersistanceMySystemClientLectureEcriture pv;
        /// <summary>
        /// Project user store: supplies users and groups for row checks, and its groups are changed
        /// in place by Importer.
        /// </summary>
        private readonly GestionUtilisateurs pw;

        public ImportUtilisateurGroupeProjet(SourceProjetClient sourceProjet, ConfigurationServeur configurationServeur, GestionUtilisateurs projetGestionUtilisateurs) : base(MyAdministrator.BI.MyEnum.EnumTypeImport.Ajout, configurationServeur)
        {
            // The explicit cast throws InvalidCastException if the project persistence is not the
            // read-write client type.
            this.pv = (PersistanceMySystemClientLectureEcriture)sourceProjet.PersistanceProjet.GetPersistance();
            this.pw = projetGestionUtilisateurs;
            this._Structure = StructureGroupeProjet.Singleton;
        }

        public ImportUtilisateurGroupeProjet(PersistanceMySystemClientLectureEcriture persistance, ConfigurationServeur configurationServeur, Projet projet) : base(MyAdministrator.BI.MyEnum.EnumTypeImport.Ajout, configurationServeur)
        {
            this.pv = persistance;
            this.pw = projet.GestionUtilisateurs;
            this._Structure = StructureGroupeProjet.Singleton;
        }

        /// <summary>
        /// Only the third list of the returned tuple is filled, with the pairs added here; the
        /// other lists and the licence dictionary are always empty.
        /// </summary>
        public override RetourAvecErreurEtWarning<(List<(Utilisateur, UtilisateurGroupe)>, List<(Utilisateur, UtilisateurGroupe)>, List<(Utilisateur, UtilisateurGroupe)>, List<(Utilisateur, UtilisateurGroupe)>, Dictionary<(MyIdentity.BI.MyEnum.EnumLicence, bool), int>)> Importer()
        {
            var aba = new List<(Utilisateur, UtilisateurGroupe)>();

            foreach (var elementsImported in _ElementsImporteds)
            {
                // on récupère le groupe utilisateur par son nom
                var cz = pw.Groupes.FirstOrDefault(cu => cu.Nom != null && cu.Nom.Equals(elementsImported.GroupName));

                if (cz != null)
                {
                    // on regarde si il faut ajouter l'utilisateur au groupe sur le projet
                    Utilisateur dc;

                    // Login takes priority: when a login is given, the email is not used for the
                    // lookup even if the login finds nobody.
                    if (!string.IsNullOrEmpty(elementsImported.Login))
                    {
                        dc = cz.Utilisateurs.FirstOrDefault(bl => bl.Login != null && bl.Login.Equals(elementsImported.Login));
                    }
                    else
                    {
                        dc = cz.Utilisateurs.FirstOrDefault(bl => bl.Email != null && bl.Email.Equals(elementsImported.Email));
                    }

                    // A null result means the user is not yet a member, so the matching project
                    // user is looked up with the same login-then-email rule.
                    if (dc == null)
                    {
                        Utilisateur di;

                        if (!string.IsNullOrEmpty(elementsImported.Login))
                        {
                            di = this.pw.Utilisateurs.FirstOrDefault(ck => ck.Login != null && ck.Login.Equals(elementsImported.Login));
                        }
                        else
                        {
                            di = this.pw.Utilisateurs.FirstOrDefault(ck => ck.Email != null && ck.Email.Equals(elementsImported.Email));
                        }

                        cz.Utilisateurs.Add(di);

                        // Keeps each (user, group) pair once in the result, compared by
                        // Identifiant.
                        if (!aba.Any(a => a.Item1.Identifiant == di.Identifiant && a.Item2.Identifiant == cz.Identifiant))
                        {
                            aba.Add((di, cz));
                        }
                    }
                }
            }

            // Saving happens once, after every row has been applied to the in-memory groups.
            var ab = this.pv.EnregistrerUtilisateurs(pw, false, false);

            // On failure the result wraps ab, so the caller gets the save errors and none of the
            // lists.
            if (!ab.IsOperationReussie)
            {
                return new RetourAvecErreurEtWarning<(List<(Utilisateur, UtilisateurGroupe)>,
                    List<(Utilisateur, UtilisateurGroupe)>, List<(Utilisateur, UtilisateurGroupe)>, List<(Utilisateur, UtilisateurGroupe)>, Dictionary<(MyIdentity.BI.MyEnum.EnumLicence, bool), int>)>(ab);
            }
            // For example, rows adding user A and user B to group G give a third list of two
            // pairs, (A, G) and (B, G).
            var u = RetourAvecErreurEtWarningHelper.Create<(List<(Utilisateur, UtilisateurGroupe)>,
                List<(Utilisateur, UtilisateurGroupe)>, List<(Utilisateur, UtilisateurGroupe)>, List<(Utilisateur, UtilisateurGroupe)>, Dictionary<(MyIdentity.BI.MyEnum.EnumLicence, bool), int>)>((new List<(Utilisateur, UtilisateurGroupe)>(), new List<(Utilisateur, UtilisateurGroupe)>(), aba, new List<(Utilisateur, UtilisateurGroupe)>(), new Dictionary<(MyIdentity.BI.MyEnum.EnumLicence, bool), int>()));

            return u;
        }

        protected override RetourAvecListErreur<GroupProjectImport> TransformerLigne(List<string> ligne, int indexLigne)
        {
            var gd = new RetourAvecListErreurBuilder<GroupProjectImport>();

            // Rows with fewer than three cells are rejected at once with a single error.
            if (ligne.Count < 3)
            {
                return new RetourAvecListErreur<GroupProjectImport>(new RetourAvecErreur(false, Traduction.rs_NombreElements));
            }

            // Values are normalized before any of them is read, so every check below sees the
            // normalized text.
            _Structure.NormalizeValues(ligne);

            var structure = _Structure.GetStructure();

            string loginImport = ligne[StructureGroupeProjet.GetLoginColumn().GetIndex()];
            string emailImport = ligne[StructureGroupeProjet.GetEmailColumn().GetIndex()];

            // At least one of login or email is needed; otherwise the row stops here with one
            // error naming both columns.
            if (string.IsNullOrEmpty(loginImport) && string.IsNullOrEmpty(emailImport))
            {
                var message = string.Format(Traduction.rs_LigneXPeutPasEtreTraitedCarAucunDesChampsYOuZSontRenseigned, indexLigne, StructureGroupeProjet.GetLoginColumn().Libelle, StructureGroupeProjet.GetEmailColumn().Libelle);

                return new RetourAvecListErreur<GroupProjectImport>(new RetourAvecErreur(false, message));
            }

            // Unlike the checks above, missing mandatory fields are added to gd and checking goes
            // on, so one row can report several errors.
            for (int i = 0; i < ligne.Count; i++)
            {
                if (string.IsNullOrEmpty(ligne[i]) && _Structure.IsObligatoire(structure[i], ligne, _TypeImport))
                {
                    var messageChampNonRenseigned = string.Format(Traduction.rs_ChampXPeutPasEtreVideLigneY, structure[i].Libelle, indexLigne);
                    gd.AddErreur(new RetourAvecErreur(false, messageChampNonRenseigned));
                }
            }

            var utilisateur = NameScope.GetUtilisateurBy(pw.Utilisateurs, loginImport, emailImport);

            if (utilisateur == null)
            {
                // Builds a label from whichever identifiers were given, e.g. login "jdoe" and
                // email "j@x" give the rs_LeLogin text, "jdoe", rs_Et, then the rs_LEmail text and
                // "j@x".
                var identification = string.Empty;

                if (!string.IsNullOrEmpty(loginImport))
                {
                    identification = Traduction.rs_LeLogin + " " + loginImport;
                }

                if (!string.IsNullOrEmpty(emailImport))
                {
                    if (!string.IsNullOrEmpty(identification))
                    {
                        identification += " " + Traduction.rs_Et + " ";
                    }

                    identification += Traduction.rs_LEmail + " " + emailImport;
                }

                var message = string.Format(Traduction.rs_LUtilisateurPortantXPasReferencedDansProjetLigneY, identification, indexLigne);
                gd.AddErreur(new RetourAvecErreur(false, message));
            }

            var groupImport = ligne[StructureGroupeProjet.GetGroupNameColumn().GetIndex()];

            // An empty group name is not reported here; it is left to the mandatory-field check.
            if (!string.IsNullOrEmpty(groupImport))
            {
                var groupeUtilisateur = NomHelper.GetByNomOrDefault(pw.Groupes, groupImport);

                if (groupeUtilisateur == null)
                {
                    var message = string.Format(Traduction.rs_GroupePortantNomXPasReferencedDansProjetLigneY, groupImport, indexLigne);

                    gd.AddErreur(new RetourAvecErreur(false, message));
                }
                else if (utilisateur != null && utilisateur.IsAD && groupeUtilisateur.IsAD && !groupeUtilisateur.Utilisateurs.Contains(utilisateur))
                {
                    var message = string.Format(Traduction.rs_UtilisateurADWXPeutPasEtreAjoutedAuGroupeADYLigneZ, utilisateur.Prenom, utilisateur.NomUtilisateur, groupeUtilisateur.Nom, indexLigne);
                    gd.AddErreur(new RetourAvecErreur(false, message));
                }
            }

            // The row object is built and set even when errors were added above.
            var ajt = new GroupProjectImport(loginImport, emailImport, groupImport);

            gd.SetRetour(ajt);

            return gd.Build();
        }
    }
}
