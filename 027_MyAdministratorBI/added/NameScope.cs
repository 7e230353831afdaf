using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.Securite.Classe;

namespace MyAdministrator.BI.Classe
{
    /// <summary>
    /// Finds an import line's user among the project's users: by its login when the line gives one, else by its e-mail.
    /// </summary>
    internal static class NameScope
    {
        internal static Utilisateur GetUtilisateurBy(IEnumerable<Utilisateur> utilisateurs, string login, string email)
        {
            if (!string.IsNullOrEmpty(login))
            {
                return utilisateurs.FirstOrDefault(u => u.Login != null && u.Login.Equals(login));
            }

            return string.IsNullOrEmpty(email) ? null : utilisateurs.FirstOrDefault(u => u.Email != null && u.Email.Equals(email));
        }
    }
}
