/*
 * Has no members, and its private constructor stops instances being created from other classes.
 */
namespace OAuthClient
{
    internal class SsoConstants
    {

        private SsoConstants()
        {

        }
    }
}
