/*
 * Holds a user ID, a session ID and a logged-in flag.
 */
namespace WelmeTro
{
    public class ClsLogins
    {
        public string userID { get; set; }

        public string sessionID { get; set; }
        public bool loggedIN { get; set; }

    }


}
