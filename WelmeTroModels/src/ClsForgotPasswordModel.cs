/*
 * Holds the fields of an MVC form: a login id, a user name, a question chosen from a list of
 * select items with its answer, and a string shown under the label Current Password.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Collections.Generic;
using System.ComponentModel;

namespace WelmeTro.Models
{
    public class ClsForgotPasswordModel : ClsMasterModel
    {
        [DisplayName("Login Id")]
        public string loginId { get; set; }
        public string ELoginId { get; set; }

        [DisplayName("User Name")]
        public string UserName { get; set; }

        public int PropPubIntQuestionId { get; set; }

        [DisplayName("Question")]
        public IEnumerable<SelectListItem> PropPubEnClsQuestionModel { get; set; }

        [DisplayName("Answer")]
        public string PropPubStrAnswer { get; set; }
        public string EAnswer { get; set; }

        [DisplayName("Current Password")]
        public string PropPubStrMessage { get; set; }
    }
}
