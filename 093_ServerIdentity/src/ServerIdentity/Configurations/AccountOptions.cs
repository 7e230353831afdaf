/*
 * Holds sign-in and sign-out settings as mutable static fields, so a change made anywhere is seen
 * by every later reader; remember-me lasts thirty days by default.
 */
namespace ServerIdentity.Configurations
{
    public class AccountOptions
    {
        public static bool AllowLocalLogin = true;
        public static bool AllowRememberLogin = true;
        public static TimeSpan RememberMeLoginDuration = TimeSpan.FromDays(30);
        public static bool ShowLogoutPrompt = false;
        public static bool AutomaticRedirectAfterSignOut = true;
    }
}
