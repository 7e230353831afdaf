/*
 * Defines three read-only value types, each carrying one parsed import row as an IElementImport: a
 * user-to-project-group link, a user's six licence permission flags, and a group name with its
 * attribute values. Their constructors are internal, so only code in this assembly can build them,
 * and every field is fixed once constructed.
 */
using MyAdministrator.BI.Interface;
using MyIdentity.BI.MyEnum;
using System.Collections.Generic;

namespace MyAdministrator.BI.Classe
{
    /// <summary>
    /// Immutable import row that links a user, by login or e-mail, to a project group.
    /// </summary>
    public readonly struct GroupProjectImport : IElementImport
    {
        internal GroupProjectImport(string login, string email, string groupName)
        {
            Login = login;
            Email = email;
            GroupName = groupName;
        }

        public string Login { get; }

        public string Email { get; }

        public string GroupName { get; }
    }

    /// <summary>
    /// Holds one login and six permission flags. Only Login is public; the flags are read back
    /// solely through the internal getters below, so code outside this assembly sees the login
    /// alone.
    /// </summary>
    public readonly struct GroupeLicenceImport : IElementImport
    {
        private readonly bool _canRead;
        private readonly bool _canWrite;
        private readonly bool _canCreate;
        private readonly bool _canDelete;
        private readonly bool _canExport;
        private readonly bool _canAdminister;

        internal GroupeLicenceImport(string login, bool canRead, bool canWrite, bool canCreate, bool canDelete, bool canExport, bool canAdminister)
        {
            Login = login;
            _canRead = canRead;
            _canWrite = canWrite;
            _canCreate = canCreate;
            _canDelete = canDelete;
            _canExport = canExport;
            _canAdminister = canAdminister;
        }

        public string Login { get; }

        internal bool GetCanRead()
        {
            return _canRead;
        }
        internal bool GetCanWrite()
        {
            return _canWrite;
        }
        internal bool GetCanCreate()
        {
            return _canCreate;
        }
        internal bool GetCanDelete()
        {
            return _canDelete;
        }
        internal bool GetCanExport()
        {
            return _canExport;
        }
        internal bool GetCanAdminister()
        {
            return _canAdminister;
        }
    }

    public readonly struct GroupeAttributProjetImport : IElementImport
    {
        private readonly string _NomGroupe;
        /// <summary>
        /// Maps an attribute name to its values. The struct keeps the reference it was given, so
        /// readonly does not stop callers of GetAttributes from changing the dictionary or its
        /// lists.
        /// </summary>
        private readonly Dictionary<string, List<string>> _Attributs;

        internal GroupeAttributProjetImport(string nomGroupe, Dictionary<string, List<string>> attributs)
        {
            _NomGroupe = nomGroupe;
            _Attributs = attributs;
        }

        /// <summary>
        /// Returns the group name held in _NomGroupe, not a user login.
        /// </summary>
        internal string GetLogin()
        {
            return _NomGroupe;
        }

        internal Dictionary<string, List<string>> GetAttributes()
        {
            return _Attributs;
        }
    }
}
