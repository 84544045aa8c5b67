/*
 * Carries an error description with the line number and position it refers to.
 */
namespace WelmeTro.Controllers
{
    public class ClsError
    {
        public string PropPubStrDescription { get; set; }

        public int PropPubIntLineNumber { get; set; }

        public int PropPubIntLinePosition { get; set; }

    }


}
