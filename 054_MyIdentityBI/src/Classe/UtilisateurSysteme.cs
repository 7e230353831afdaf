/*
 * Represents a user for licence handling, filled from either a UserDTO or a UserLicenceDTO.
 * Personally held licences live in Categories with their licence id, and group-supplied ones live
 * in Groupes; the query methods compare the two through IsEquivalentTo. AffecterLicence and
 * LibererLicence add and remove personal entries. GetAttributions and GetLiberation turn
 * categories into request DTOs stamped with the user's identity. For a UserLicenceDTO, group links
 * are added by a separate call to AffecterGroupeDTO.
 */
using MyIdentity.BI.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;

namespace MyIdentity.BI.Classe
{
    public sealed class UtilisateurSysteme : IUtilisateurLicence
    {
        private Int32 userId;
        private String lastName;
        private String firstName;
        private String emailAddress;
        private String loginName;
        private Boolean adFlag;
        private String securityId;
        private Boolean lockedFlag;
        private Boolean activeFlag;
        private Boolean canCreateProjects;
        /// <summary>
        /// The three lists are readonly and created in the constructor, so they are never null and
        /// are only changed in place.
        /// </summary>
        private readonly List<GroupeSysteme> groupList;
        private readonly List<CategorieUtilisateurSysteme> categoryList;
        private readonly List<SessionSysteme> sessionList;
        private String? passwordCrypted;

        public UtilisateurSysteme()
        {
            groupList = new List<GroupeSysteme>();
            sessionList = new List<SessionSysteme>();
            categoryList = new List<CategorieUtilisateurSysteme>();
        }

        public UtilisateurSysteme GetUtilisateurSysteme()
        {
            // <summary>
            // Implémentation de l'interface
            // </summary>
            return this;
        }

        public void UpdateLicences()
        {
        }

        public Int32 Id
        {
            get { return userId; }
        }

        /// <summary>
        /// Private, and called only by the UserLicenceDTO overload of InitialiserFromDTO; a user
        /// filled from a UserDTO keeps Id 0.
        /// </summary>
        private void SetId(int id)
        {
            userId = id;
        }

        public String Nom
        {
            get { return lastName; }
            set { lastName = value; }
        }

        public String Prenom
        {
            get { return firstName; }
            set { firstName = value; }
        }

        public String Email
        {
            get { return emailAddress; }
            set { emailAddress = value; }
        }

        public String Login
        {
            get { return loginName; }
            set { loginName = value; }
        }

        public Boolean IsAD
        {
            get { return adFlag; }
            set { adFlag = value; }
        }

        public String Sid
        {
            get { return securityId; }
            set { securityId = value; }
        }

        public Boolean IsLocked
        {
            get { return lockedFlag; }
            set { lockedFlag = value; }
        }

        public Boolean IsActif
        {
            get { return activeFlag; }
            set { activeFlag = value; }
        }

        public Boolean IsCreationProjet
        {
            get { return canCreateProjects; }
            set { canCreateProjects = value; }
        }

        public String MotDePasseCrypted
        {
            get { return passwordCrypted; }
            set { passwordCrypted = value; }
        }

        public List<GroupeSysteme> Groupes
        {
            get { return groupList; }
        }

        public List<CategorieUtilisateurSysteme> Categories
        {
            get { return categoryList; }
        }

        public List<SessionSysteme> Sessions
        {
            get { return sessionList; }
        }

        /// <summary>
        /// True if the user holds any personal category, or belongs to any group that has a
        /// category, regardless of type. A user with no personal entries in one group that has one
        /// category gives true.
        /// </summary>
        public Boolean HasLicence
        {
            get
            {
                Boolean categoriesHasLicencePerso = Categories.Any();

                return categoriesHasLicencePerso ||
                    Groupes.Any(a => a.Categories.Any());
            }
        }

        /// <summary>
        /// Looks only at personal Categories; group-supplied licences are ignored here.
        /// </summary>
        private Boolean HasLicenceCategory(CategorieSysteme categorie)
        {
            return Categories.Any(b => b.Categorie.IsEquivalentTo(categorie));
        }

        /// <summary>
        /// True when exactly one side holds the category. For example, a group supplies it but no
        /// personal entry exists, or the reverse. Both or neither gives false.
        /// </summary>
        public Boolean IsLicenceDesynchro(CategorieSysteme categorie)
        {
            // <summary>
            // Indique si la Licence (effective) est en désynchro avec le groupe qui la fournit
            // </summary>
            Boolean desynchro = !(HasGroupeOf(categorie) == HasLicenceCategory(categorie));
            return desynchro;
        }

        public Boolean HasGroupeOf(CategorieSysteme categorie)
        {
            // <summary>
            // Désigne si l'utilisateur bénéficie de la licence via un groupe
            // </summary>
            return Groupes.Any(a => a.IsGroupeOf(categorie));
        }

        /// <summary>
        /// Same test as HasGroupeOf, restricted to groups flagged IsAD.
        /// </summary>
        public Boolean HasGroupeADOf(CategorieSysteme categorie)
        {
            // <summary>
            // Idem que HasGroupe mais avec AD
            // </summary>
            return Groupes.Any(a => a.IsAD && a.IsGroupeOf(categorie));
        }

        // <summary>
        // Initialiser les propriétés de l'objet avec un DTO
        // </summary>
        public void InitialiserFromDTO(UserDTO userDto)
        {
            Nom = userDto.Nom;
            Prenom = userDto.Prenom;
            Email = userDto.Email;
            Login = userDto.Login;
            // Missing nullable flags in the DTO become false.
            IsAD = userDto.IsAD.GetValueOrDefault();
            Sid = userDto.Sid;
            // This overload always clears the lock, whatever the DTO contains.
            IsLocked = false;
            IsActif = userDto.IsActif.GetValueOrDefault();
            IsCreationProjet = userDto.IsProjectCreator.GetValueOrDefault();
            MotDePasseCrypted = userDto.MotDePasseCrypted;

            // Each category becomes a new unnamed GroupeSysteme (Id 0) holding that single
            // category, added to Groupes rather than Categories. HasGroupeOf therefore sees these
            // licences and HasLicenceCategory does not. Nothing is cleared first, so repeated
            // calls append again.
            foreach (CategorieUserDTO categorieDto in userDto.Categories)
            {
                GroupeSysteme catGS = new GroupeSysteme();
                CategorieSysteme cat = new CategorieSysteme(categorieDto.IsRent, categorieDto.Type, categorieDto.Inside, categorieDto.CleEditeurInside, categorieDto.NomEditeurInside);
                catGS.Categories.Add(new CategorieGroupeSysteme { Categorie = cat });
                Groupes.Add(catGS);
            }
        }

        /// <summary>
        /// Fills identity, flags, personal categories with their licence ids, and sessions; groups
        /// are left to AffecterGroupeDTO. Lists are appended to, not reset.
        /// </summary>
        public void InitialiserFromDTO(UserLicenceDTO userDto)
        {
            SetId(userDto.Id);
            Nom = userDto.Nom;
            Prenom = userDto.Prenom;
            Email = userDto.Email;
            Login = userDto.Login;
            IsAD = userDto.IsAD;
            Sid = userDto.Sid;
            IsLocked = userDto.IsLocked;
            IsActif = userDto.IsActive;
            IsCreationProjet = userDto.IsProjectCreator;
            MotDePasseCrypted = userDto.MotDePasseCrypted;

            // Catégories
            foreach (CategorieUserLicenceDTO categorieDto in userDto.Categories)
            {
                CategorieUtilisateurSysteme catUS = new CategorieUtilisateurSysteme();
                CategorieSysteme categorieSysteme = new CategorieSysteme(categorieDto.IsLocatif, categorieDto.Type, categorieDto.Inside, categorieDto.CleEditeurInside, categorieDto.NomEditeurInside);
                catUS.IdLicence = categorieDto.IdLicence;
                catUS.Categorie = categorieSysteme;
                Categories.Add(catUS);
            }

            // Each session DTO is projected through SessionSysteme's internal constructor, keeping
            // the DTO's order.
            Sessions.AddRange(userDto.Sessions.Select(a => new SessionSysteme(a.Machine, a.Session, a.IsTSE)));
        }

        public void AffecterGroupeDTO(UserLicenceDTO userDto)
        {
            // Select is deferred; the AddRange below enumerates it once, so each group DTO is
            // turned into exactly one GroupeSysteme at that point.
            IEnumerable<GroupeSysteme> nouveauxGroupeSysteme = userDto.Groupes.Select(a =>
            {
                GroupeSysteme groupe = new GroupeSysteme();
                groupe.InitialiserFromDTO(a);
                return groupe;
            });
            Groupes.AddRange(nouveauxGroupeSysteme);
        }

        public IEnumerable<EntreeLiberationLicenceDTO> GetLiberation()
        {
            // Deferred: the result yields one release entry per personal category and reads Login
            // and Categories when it is enumerated, not when called. Group-supplied categories
            // produce no entry.
            return Categories.Select(a => CreateLiberationEntry(a.Categorie.Type, a.Categorie.IsRent, a.IdLicence));
        }

        public IEnumerable<EntreeAttributionLicenceDTO> GetAttributions(IEnumerable<CategorieSysteme> categories)
        {
            // The inside flag is derived as Inside != EnumInside.Non, so any value other than Non
            // is sent as true. The result is deferred like GetLiberation.
            return categories.Select(a => CreateAttributionEntry(a.Type, a.IsRent, a.Inside != EnumInside.Non, a.InsideEditorKey));
        }

        /// <summary>
        /// A l'affectation officielle d'une licence, ex: après validation de la remontée des licences
        /// </summary>
        public void AffecterLicence(EnumLicence type, Boolean isLocatif, String idLicence, Boolean isInside, String cleEditeurInside, IReadOnlyCollection<CategorieSysteme> toutesCategories)
        {
            // First throws InvalidOperationException when no category matches all four criteria.
            // There is no check for an existing entry, so assigning the same licence twice adds
            // two entries. The matched instance from toutesCategories is shared, not copied.
            CategorieSysteme categorieSysteme = toutesCategories.First(a => a.Type == type && a.IsRent == isLocatif && a.InsideEditorKey == cleEditeurInside && (a.Inside != EnumInside.Non) == isInside);
            CategorieUtilisateurSysteme nouveauUS = new CategorieUtilisateurSysteme { IdLicence = idLicence, Categorie = categorieSysteme };
            Categories.Add(nouveauUS);
        }

        private EntreeLiberationLicenceDTO CreateLiberationEntry(EnumLicence type, Boolean isLocatif, String idLicence)
        {
            return new EntreeLiberationLicenceDTO { Login = Login, Type = type, IsLocatif = isLocatif, IdLicence = idLicence };
        }

        /// <summary>
        /// Libérer une licence sur cet utilisateur
        /// </summary>
        public SortieLiberationLicence? LibererLicence(Int32 idLicence)
        {
            // IdLicence is stored as a string, so the int is converted before comparing; 42
            // matches only an entry whose id is exactly "42".
            String idLicenceTmp = idLicence.ToString();
            SortieLiberationLicence? r = null;
            // Only the first matching entry is removed; when none matches, the user is unchanged
            // and null is returned.
            CategorieUtilisateurSysteme? cat = Categories.FirstOrDefault(a => a.IdLicence == idLicenceTmp);
            if ((cat != null))
            {
                Categories.Remove(cat);
                r = new SortieLiberationLicence(idLicence, cat.Categorie.IsRent, cat.Categorie.Type);
            }

            return r;
        }

        // <summary>
        // Construire une entrée d'attribution de licence pour cet utilisateur
        // </summary>
        private EntreeAttributionLicenceDTO CreateAttributionEntry(EnumLicence type, Boolean isLocatif, Boolean isInside, String cleEditeurInside)
        {
            // Identity fields are read at creation time, so later edits to the user do not change
            // entries already built.
            return new EntreeAttributionLicenceDTO { Nom = Nom, Prenom = Prenom, Login = Login, Email = Email, Type = type, IsLocatif = isLocatif, IsInside = isInside, CleEditeurInside = cleEditeurInside };
        }
    }
}
