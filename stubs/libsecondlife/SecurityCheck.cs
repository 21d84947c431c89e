// Stand-in for the licence server that the program asks before a login. The real server can't be
// had, and a stand-in for a licence server always refuses: no account is allowed.
namespace libsecondlife.TestClient
{
    public static class SecurityCheck
    {
        /// <summary>"true" would allow the account and "update" would ask for a new version; this
        /// stand-in answers neither.</summary>
        public static string CheckValidityAccount(string firstName, string lastName)
        {
            return "refused";
        }
    }
}
