using System.Text;

namespace MyException.FW.Helper
{
    /// <summary>Lecture des messages d'une exception et de ses exceptions internes</summary>
    public static partial class ExceptionHelper
    {
        /// <summary>
        /// Messages de l'exception et de toutes ses exceptions internes, un par ligne;
        /// avec la pile d'appel de chacune si <paramref name="conFullMessage"/>.
        /// </summary>
        public static string GetMessage(this Exception ex, bool conFullMessage = false)
        {
            if (ex == null) { return string.Empty; }

            StringBuilder sb = new StringBuilder();
            for (Exception courante = ex; courante != null; courante = courante.InnerException)
            {
                if (sb.Length > 0) { sb.AppendLine(); }
                sb.Append(courante.Message);
                if (conFullMessage && !string.IsNullOrEmpty(courante.StackTrace))
                {
                    sb.AppendLine().Append(courante.StackTrace);
                }

                if (courante is AggregateException agg && agg.InnerExceptions.Count > 1)
                {
                    foreach (Exception interne in agg.InnerExceptions.Skip(1))
                    {
                        sb.AppendLine().Append(interne.GetMessage(conFullMessage));
                    }
                }
            }

            return sb.ToString();
        }
    }
}
