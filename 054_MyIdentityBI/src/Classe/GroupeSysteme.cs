/*
 * Models a system group: identity fields, an AD flag and Sid, plus user and licence-category lists
 * created with the object. Users are linked in both directions by AddUtilisateur. Categories are
 * appended by InitialiserFromDTO, and IsGroupeOf asks whether any of them is equivalent to a given
 * category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyIdentity.BI.DTO;

namespace MyIdentity.BI.Classe
{
    public sealed class GroupeSysteme
    {
        private Int32 _id;
        private String _nom;
        private Boolean _isAD;
        private String _sid;
        /// <summary>
        /// Readonly and created in the constructor, so Utilisateurs and Categories are never null;
        /// callers change these lists in place rather than replacing them.
        /// </summary>
        private readonly List<UtilisateurSysteme> _utilisateurs;
        private readonly List<CategorieGroupeSysteme> _categories;

        public GroupeSysteme()
        {
            _utilisateurs = new List<UtilisateurSysteme>();
            _categories = new List<CategorieGroupeSysteme>();
        }

        public Int32 Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public String Nom
        {
            get { return _nom; }
            set { _nom = value; }
        }

        public Boolean IsAD
        {
            get { return _isAD; }
            set { _isAD = value; }
        }

        public String Sid
        {
            get { return _sid; }
            set { _sid = value; }
        }

        public List<UtilisateurSysteme> Utilisateurs
        {
            get { return _utilisateurs; }
        }

        public List<CategorieGroupeSysteme> Categories
        {
            get { return _categories; }
        }

        /// <summary>
        /// Keeps both sides of the link consistent: the user joins this group and this group joins
        /// the user's Groupes, each only when Contains does not already find it, so repeated calls
        /// add no duplicates.
        /// </summary>
        public void AddUtilisateur(UtilisateurSysteme utilisateur)
        {
            if ((!Utilisateurs.Contains(utilisateur)))
            {
                Utilisateurs.Add(utilisateur);
            }

            if ((!utilisateur.Groupes.Contains(this)))
            {
                utilisateur.Groupes.Add(this);
            }
        }

        /// <summary>
        /// Copies the scalar fields and appends one CategorieGroupeSysteme per category DTO.
        /// Categories is not cleared, so a second call adds the same categories again; Utilisateurs
        /// is left untouched.
        /// </summary>
        public void InitialiserFromDTO(GroupeLicenceDTO grpDto)
        {
            Id = grpDto.Id;
            Nom = grpDto.Nom;
            IsAD = grpDto.IsAD;
            Sid = grpDto.Sid;

            foreach (CategorieGroupeLicenceDTO categorieDto in grpDto.Categories)
            {
                CategorieGroupeSysteme catGS = new CategorieGroupeSysteme();
                CategorieSysteme cat = new CategorieSysteme(categorieDto.IsLocatif, categorieDto.Type, categorieDto.Inside, categorieDto.CleEditeurInside, categorieDto.NomEditeurInside);
                catGS.Categorie = cat;
                Categories.Add(catGS);
            }
        }

        /// <summary>
        /// False for a group without categories; equivalence is decided by
        /// CategorieGroupeSysteme.IsEquivalentTo.
        /// </summary>
        public Boolean IsGroupeOf(CategorieSysteme categorie)
        {
            return Categories.Any(a => a.IsEquivalentTo(categorie));
        }
    }
}
