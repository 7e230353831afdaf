using System;

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Form d'appel en extension de <see cref="MemoiseurHelper.Memoiser{TArg, TResult}"/> (fonction.Memoiser()).
    /// </summary>
    public static class MemoiseurHelperExtension
    {
        public static Func<TArg, TResult> Memoiser<TArg, TResult>(this Func<TArg, TResult> fonction)
        {
            return MemoiseurHelper.Memoiser(fonction);
        }
    }
}
