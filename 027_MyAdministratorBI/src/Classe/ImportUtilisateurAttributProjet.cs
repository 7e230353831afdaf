/*
 * Applies project attribute values from a CSV to users that already exist in a project, then saves
 * the project's users. TransformerLigne needs at least three cells per row and looks the user up
 * among the project's users by login and e-mail. It collects every cell from index 2 on as an
 * attribute whose values are split on semicolons. Importer finds the same user for each collected
 * element, overwrites the attributes that element carries and persists the whole
 * GestionUtilisateurs in one call. Both constructors fix the import type to Ajout and build the
 * column structure from the project's attributes.
 */
using MyAdministrator.BI.MyEnum;
using MyData.BI.Persistance.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;

namespace MyAdministrator.BI.Classe
{
    public sealed class ImportUtilisateurAttributProjet : ImportCsvBase<StructureAttributProjet, Utilisateur, UserAttributProjetImport>
    {
        private readonly PersistanceMySystemClientLectureEcriture _Persistance;
        private readonly GestionUtilisateurs _ProjetGestionUtilisateurs;

        public ImportUtilisateurAttributProjet(SourceProjetClient sourceProjet, ConfigurationServeur configurationServeur, GestionUtilisateurs projetGestionUtilisateurs, List<Attribut> attributs) : base(EnumTypeImport.Ajout, configurationServeur)
        {
            // The source project's persistence is cast to the read-write type, and the cast throws
            // if it is a different type.
            _Persistance = (PersistanceMySystemClientLectureEcriture)sourceProjet.PersistanceProjet.GetPersistance();
            _ProjetGestionUtilisateurs = projetGestionUtilisateurs;
            _Structure = new StructureAttributProjet(attributs);
        }

        public ImportUtilisateurAttributProjet(PersistanceMySystemClientLectureEcriture persistance, ConfigurationServeur configurationServeur, Projet projet) : base(EnumTypeImport.Ajout, configurationServeur)
        {
            _Persistance = persistance;
            _ProjetGestionUtilisateurs = projet.GestionUtilisateurs;
            _Structure = new StructureAttributProjet(projet.Attributs);
        }

        public override RetourAvecErreurEtWarning<(List<Utilisateur>, List<Utilisateur>, List<Utilisateur>, List<Utilisateur>, Dictionary<(EnumLicence, bool), int>)> Importer()
        {
            // Gathers the users that were touched so they can be returned in the result.
            List<Utilisateur> utilisateurs = new List<Utilisateur>();
            foreach (var element in _ElementsImporteds)
            {
                // The user that the row's check found, by its login or else its e-mail.
                var utilisateur = NameScope.GetUtilisateurBy(_ProjetGestionUtilisateurs.Utilisateurs, element.GetCle(), element.GetValeur());
                utilisateurs.Add(utilisateur);

                foreach (var attribut in element.GetValeursAttributs())
                {
                    // The key is rebuilt from the attribute label. Assigning through the indexer
                    // replaces the values for an equal key or adds a new entry, so an empty list
                    // from an empty cell leaves that attribute with no values.
                    Attribut key = new Attribut(attribut.Key);
                    List<ValeurAttribut> value = attribut.Value.Select(s => new ValeurAttribut(s)).ToList();

                    ((Dictionary<Attribut, List<ValeurAttribut>>)utilisateur.Attributs)[key] = value;
                }
            }

            // The whole GestionUtilisateurs is handed to persistence in one call, after every
            // element has been applied.
            var retourMyPersistanceCenter = _Persistance.EnregistrerUtilisateurs(_ProjetGestionUtilisateurs, true, false);
            if (!retourMyPersistanceCenter.IsOperationReussie)
            {
                return new RetourAvecErreurEtWarning<(List<Utilisateur>, List<Utilisateur>, List<Utilisateur>, List<Utilisateur>, Dictionary<(EnumLicence, bool), int>)>(retourMyPersistanceCenter);
            }
            else
            {
                // The updated users are returned in the third list of the tuple; the other lists
                // and the licence count dictionary stay empty.
                return RetourAvecErreurEtWarningHelper.Create((new List<Utilisateur>(), new List<Utilisateur>(), utilisateurs, new List<Utilisateur>(), new Dictionary<(EnumLicence, bool), int>()));
            }
        }

        protected override RetourAvecListErreur<UserAttributProjetImport> TransformerLigne(List<string> ligne, int indexLigne)
        {
            // Short rows are rejected before normalisation or indexing, because the attribute loop
            // below starts at index 2.
            if (ligne.Count < 3)
            {
                return new RetourAvecListErreur<UserAttributProjetImport>(new RetourAvecErreur(false, Traduction.rs_NombreElements));
            }

            var retour = new RetourAvecListErreurBuilder<UserAttributProjetImport>();
            _Structure.NormalizeValues(ligne);

            for (var i = 0; i < ligne.Count; i++)
            {
                if (_Structure.IsObligatoire(_Structure.GetStructure()[i], ligne, _TypeImport) && string.IsNullOrEmpty(ligne[i]))
                {
                    // The message gives the 1-based column number and the empty value.
                    var erreur = string.Format(Traduction.rs_ErreurLeChampXNAcceptePasLaValeurYDansSaPlageDeValeursCle, ligne[i], i + 1, indexLigne, string.Empty);
                    retour.AddErreur(new RetourAvecErreur(false, erreur));
                }
            }

            var login = ligne[StructureAttributProjet.GetLoginColumn().GetIndex()];
            var email = ligne[StructureAttributProjet.GetEmailColumn().GetIndex()];

            // A row with neither a login nor an e-mail gets no UserAttributProjetImport, only any
            // required-cell errors.
            if (!string.IsNullOrEmpty(login) || !string.IsNullOrEmpty(email))
            {
                if (NameScope.GetUtilisateurBy(_ProjetGestionUtilisateurs.Utilisateurs, login, email) is null)
                {
                    // Builds the identifying text for the message. With only a login it reads the
                    // rs_LeLogin text, a space and the login; an e-mail adds rs_Et when a login is
                    // present, then the rs_LEmail text and the e-mail.
                    var separator = " ";
                    var aLoginExtended = string.Empty;
                    if (!string.IsNullOrEmpty(login))
                    {
                        aLoginExtended = Traduction.rs_LeLogin + separator + login;
                    }

                    if (!string.IsNullOrEmpty(email))
                    {
                        if (!string.IsNullOrEmpty(aLoginExtended))
                        {
                            aLoginExtended = aLoginExtended + separator + Traduction.rs_Et + separator;
                        }

                        aLoginExtended = aLoginExtended + Traduction.rs_LEmail + separator + email;
                    }

                    var erreur = string.Format(Traduction.rs_LUtilisateurPortantXPasReferencedDansProjetLigneY, aLoginExtended, indexLigne);
                    retour.AddErreur(new RetourAvecErreur(false, erreur));
                }

                Dictionary<string, List<string>> valeursAttributs = new Dictionary<string, List<string>>();
                // Attribute columns start at index 2. Each non-empty cell is split on ';', so a
                // cell a;b gives two values, and an empty cell gives an empty list. Labels must be
                // distinct, since Dictionary.Add throws on a repeated key.
                for (var i = 2; i < ligne.Count; i++)
                {
                    var structureAttribut = _Structure.GetStructure()[i];

                    var attributLibelle = structureAttribut.Libelle;
                    if (!string.IsNullOrEmpty(ligne[i]))
                    {
                        List<string> valeurs = ligne[i].Split(';').ToList();
                        valeursAttributs.Add(attributLibelle, valeurs);
                    }
                    else
                    {
                        valeursAttributs.Add(attributLibelle, new List<string>());
                    }
                }

                // The element is set even when the user was not found, with the lookup error
                // attached to it.
                var user = new UserAttributProjetImport(login, email, valeursAttributs);
                retour.SetRetour(user);
            }

            return retour.Build();
        }
    }
}
