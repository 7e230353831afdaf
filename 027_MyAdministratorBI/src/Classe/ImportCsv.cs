/*
 * Turns the rows of a CSV file into import elements and then applies them.
 * ImportCsvBase.VerifierEtTransformerLignes skips the first row, checks each later row's cell
 * count against the column structure, hands the row to the subclass's TransformerLigne, stores the
 * resulting element in _ElementsImporteds and reports repeated logins. Importer works from those
 * stored elements, so it must run after the check. ImportGroupeAttributProjet reads rows holding a
 * group name and attribute values, finds or creates each group in the project's user management,
 * sets its attributes and saves everything with one persistence call.
 */
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Securite.Classe;
using System;
using System.Collections.Generic;
using System.Linq;
using static MyTranslation.FW.Traduction;

namespace MyAdministrator.BI.Classe
{
    public abstract class ImportCsvBase<T, U, V> : IImportCsv
        where T : StructureCsvBase<U>
        where V : Interface.IElementImport
    {
        /// <summary>
        /// Not set by the base constructor; each subclass constructor must assign it before
        /// VerifierEtTransformerLignes reads its structure.
        /// </summary>
        protected T _Structure;
        protected readonly MyEnum.EnumTypeImport _TypeImport;
        protected readonly ConfigurationServeur _ConfigurationServeur;
        /// <summary>
        /// Filled by VerifierEtTransformerLignes and never cleared in this code, so a second call
        /// appends to the elements of the first.
        /// </summary>
        protected readonly List<V> _ElementsImporteds;

        public abstract RetourAvecErreurEtWarning<(List<U> aSi, List<U> aVerifier, List<U> aAvertir, List<U> error, Dictionary<(MyIdentity.BI.MyEnum.EnumLicence, bool), int> nbLicenceNecessaire)> Importer();

        protected ImportCsvBase(MyEnum.EnumTypeImport type, ConfigurationServeur configurationServeur)
        {
            _ElementsImporteds = [];
            _ConfigurationServeur = configurationServeur;
            _TypeImport = type;
        }

        protected abstract RetourAvecListErreur<V> TransformerLigne(List<string> ligne, int indexLigne);
        public virtual RetourAvecListErreur VerifierEtTransformerLignes(List<List<string>> lignes)
        {
            RetourAvecListErreur consolidateResult = new();
            IReadOnlyList<ColonneCsv> structure = _Structure.GetStructure();
            List<string> duplicatedLines = new();
            List<string> importedLogins = new();

            // Duplicate logins are tracked only when the structure has more than three columns and
            // its first column is labelled Login, compared ignoring case.
            bool gotHeader = structure.Count > 3 && structure[0].Libelle.Equals("Login", StringComparison.OrdinalIgnoreCase);

            // Row 0 is never read, so it is treated as the header; i is also the line number shown
            // in messages.
            for (int i = 1; i < lignes.Count; i++)
            {
                bool erreurNbElement = false;
                if (lignes[i].Count != structure.Count)
                {
                    string aAajouter = string.Format(rs_LigneXContientPasBonNombreElements, i);
                    consolidateResult.Add(new RetourAvecErreur(false, aAajouter));
                    erreurNbElement = true;
                }

                // The first row with a wrong cell count ends the whole check. Later rows are
                // neither transformed nor stored, and that error is returned with those collected
                // so far.
                if (erreurNbElement)
                {
                    return consolidateResult;
                }

                RetourAvecListErreur<V> ligneATraiter = TransformerLigne(lignes[i], i);

                // The element is stored whatever errors its line reported; those errors are merged
                // into the overall result.
                _ElementsImporteds.Add(ligneATraiter.Retour);
                consolidateResult.AddRange(ligneATraiter.Erreurs);

                if (gotHeader)
                {
                    string login = lignes[i][0];

                    if (!string.IsNullOrEmpty(login))
                    {
                        // A login already seen is recorded once per repeat, so "a", "A", "a"
                        // yields two entries and two messages. Empty logins are ignored.
                        if (importedLogins.Contains(login, StringComparer.OrdinalIgnoreCase))
                        {
                            duplicatedLines.Add(login);
                        }
                        importedLogins.Add(login);
                    }
                }
            }

            if (duplicatedLines.Count > 0)
            {
                consolidateResult.AddRange(duplicatedLines.Select(login => new RetourAvecErreur(false, string.Format(rs_LoginXApparaitPlusieursFoisDansFichierImported, login))));
            }

            return consolidateResult;
        }
    }

    public sealed class ImportGroupeAttributProjet : ImportCsvBase<StructureAttributGroupeProjet, UtilisateurGroupe, GroupeAttributProjetImport>
    {
        private readonly MyData.BI.Persistance.Classe.PersistanceMySystemClientLectureEcriture _Persistance;
        private readonly HashSet<string> _GroupeDejaImporte = [];
        private readonly GestionUtilisateurs _GestionUtilisateurs;
        private readonly Projet _Projet;

        public ImportGroupeAttributProjet(SourceProjetClient sourceProjet, ConfigurationServeur configurationServeur, GestionUtilisateurs projetGestionUtilisateurs, List<Attribut> attributs) : base(MyEnum.EnumTypeImport.Ajout, configurationServeur)
        {
            // The persistence must be the concrete read-write client type; any other type makes
            // the cast throw InvalidCastException.
            _Persistance = (MyData.BI.Persistance.Classe.PersistanceMySystemClientLectureEcriture)sourceProjet.PersistanceProjet.GetPersistance();
            _GestionUtilisateurs = projetGestionUtilisateurs;
            _Structure = new(attributs);
            _Projet = sourceProjet.PersistanceProjet.Projet;
        }

        public ImportGroupeAttributProjet(MyData.BI.Persistance.Classe.PersistanceMySystemClientLectureEcriture persistance, ConfigurationServeur configurationServeur, Projet projet) : base(MyEnum.EnumTypeImport.Ajout, configurationServeur)
        {
            _Persistance = persistance;
            _GestionUtilisateurs = projet.GestionUtilisateurs;
            _Structure = new(projet.Attributs);
            _Projet = projet;
        }

        public override RetourAvecErreurEtWarning<(List<UtilisateurGroupe> aSi, List<UtilisateurGroupe> aVerifier, List<UtilisateurGroupe> aAvertir, List<UtilisateurGroupe> error, Dictionary<(MyIdentity.BI.MyEnum.EnumLicence, bool), int> nbLicenceNecessaire)> Importer()
        {
            List<UtilisateurGroupe> aSi = [];
            List<UtilisateurGroupe> aAvertir = [];

            foreach (GroupeAttributProjetImport element in _ElementsImporteds)
            {
                // Groups match by name ignoring case. A found group goes to aSi; otherwise a new
                // group with that name is created and added both to the project's groups and to
                // aAvertir.
                UtilisateurGroupe? existingGroupe = _GestionUtilisateurs.Groupes.FirstOrDefault(x => string.Equals(x.Nom, element.GetLogin(), StringComparison.OrdinalIgnoreCase));

                if (existingGroupe != null)
                {
                    aSi.Add(existingGroupe);
                }
                else
                {
                    existingGroupe = new UtilisateurGroupe(_Projet, _GestionUtilisateurs)
                    {
                        Nom = element.GetLogin()
                    };

                    aAvertir.Add(existingGroupe);
                    _GestionUtilisateurs.Groupes.Add(existingGroupe);
                }

                foreach ((string nomAttribut, List<string> valeurs) in element.GetAttributes())
                {
                    Attribut attribut = new(nomAttribut);
                    List<ValeurAttribut> valeursSelonFiltre = valeurs.Select(x => new ValeurAttribut(x)).ToList();
                    // The indexer replaces any earlier values of that attribute, so an empty cell
                    // clears it. Attributes that are not columns of the row keep their values.
                    existingGroupe.Attributs[attribut] = valeursSelonFiltre;
                }
            }

            // Saves the whole user management once, after every element is applied. On failure,
            // the groups already added above remain in _GestionUtilisateurs.
            RetourAvecErreur retourCreation = _Persistance.EnregistrerUtilisateurs(_GestionUtilisateurs, true, false);

            if (!retourCreation.IsOperationReussie)
            {
                return new RetourAvecErreurEtWarning<(List<UtilisateurGroupe> aSi, List<UtilisateurGroupe> aVerifier, List<UtilisateurGroupe> aAvertir, List<UtilisateurGroupe> error, Dictionary<(MyIdentity.BI.MyEnum.EnumLicence, bool), int> nbLicenceNecessaire)>(retourCreation);
            }

            // Returns created groups in the second slot and found groups in the third; the first
            // and fourth lists and the licence count dictionary are empty.
            return RetourAvecErreurEtWarningHelper.Create((new List<UtilisateurGroupe>(), aAvertir, aSi, new List<UtilisateurGroupe>(), new Dictionary<(MyIdentity.BI.MyEnum.EnumLicence, bool), int>()));
        }

        protected override RetourAvecListErreur<GroupeAttributProjetImport> TransformerLigne(List<string> ligne, int indexLigne)
        {
            // Rows with fewer than two cells yield only an error and no element.
            if (ligne.Count < 2)
            {
                return new RetourAvecListErreur<GroupeAttributProjetImport>(new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_NombreElements));
            }

            RetourAvecListErreurBuilder<GroupeAttributProjetImport> retour = new();
            IReadOnlyList<ColonneCsv> structure = _Structure.GetStructure();

            _Structure.NormalizeValues(ligne);

            for (int i = 0; i < ligne.Count; i++)
            {
                if (_Structure.IsObligatoire(structure[i], ligne, _TypeImport) && string.IsNullOrEmpty(ligne[i]))
                {
                    string erreurALoguer = string.Format(rs_ErreurLeChampXNAcceptePasLaValeurYDansSaPlageDeValeursCle, ligne[i], i + 1, indexLigne, string.Empty);
                    retour.AddErreur(new RetourAvecErreur(false, erreurALoguer));
                }
            }

            // The group name comes from the column given by GetGroupColumn. An empty name returns
            // the errors collected so far without an element.
            string nomGroupe = ligne[StructureAttributGroupeProjet.GetGroupColumn().GetIndex()];

            if (string.IsNullOrEmpty(nomGroupe))
            {
                return retour.Build();
            }

            UtilisateurGroupe? existingGroupe = _GestionUtilisateurs.Groupes.GetByNomOrDefault(nomGroupe);

            if (existingGroupe == null)
            {
                // _GroupeDejaImporte uses the default case-sensitive comparer, so it catches a new
                // group name repeated with the same casing, such as Team twice, but not Team
                // followed by team.
                if (_GroupeDejaImporte.Contains(nomGroupe))
                {
                    retour.AddErreur(new RetourAvecErreur(false, string.Format(rs_GroupePortantLeNomXFigurePlusieursFoisEtNePeutPasEtreImporte, nomGroupe)));
                }
                else
                {
                    _GroupeDejaImporte.Add(nomGroupe);
                }
            }
            else if (string.Equals(existingGroupe.Nom, MyTranslation.FW.Traduction.rs_MyEveryone, StringComparison.OrdinalIgnoreCase))
            {
                // A group matching the protected everyone name, ignoring case, gets an error, but
                // the element is still built below.
                string erreurALoguer = string.Format(rs_GroupePortantLeNomXEstUnGroupeProtegeEtNePeutPasEtreImporte, existingGroupe.Nom, indexLigne);
                retour.AddErreur(new RetourAvecErreur(false, erreurALoguer));
            }

            Dictionary<string, List<string>> attributs = [];

            // Every column from index 1 becomes an attribute named by its Libelle. A cell is split
            // on ';', so "a;b" gives [a, b], "a;;b" gives [a, "", b], and an empty cell gives an
            // empty list. Two columns with the same Libelle make Dictionary.Add throw
            // ArgumentException.
            for (int i = 1; i < ligne.Count; i++)
            {
                string nomAttribut = structure.ElementAt(i).Libelle;
                if (!string.IsNullOrEmpty(ligne[i]))
                {
                    List<string> valeurs = [.. ligne[i].Split(';')];
                    attributs.Add(nomAttribut, valeurs);
                }
                else
                {
                    attributs.Add(nomAttribut, []);
                }
            }

            retour.SetRetour(new GroupeAttributProjetImport(nomGroupe, attributs));

            return retour.Build();
        }
    }
}
