namespace App.Views
{
    internal sealed partial class LoginPasswordAdapter
    {
        /// <summary>
        /// A login-and-password server always needs both.
        /// </summary>
        private bool ConditionRegleLogin() => true;

        private bool ConditionReglePasswordCrypted() => true;
    }
}
