/*
 * Holds a user's ID and GUID strings as plain settable properties.
 */
namespace WelmeTro.Models
{
    public class User
    {
        public string UserID { get; set; }
        public string GUID { get; set; }
    }
}
