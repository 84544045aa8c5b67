/*
 * Login form model; the Required marks make model validation fail when LoginId or Password is
 * missing, while EntityCode and the party list are not validated.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace iDEAL_LODR.Models
{
    public class LoginModel
    {
        public IEnumerable<SelectListItem> lstRelatedParty { get; set; }

        public string EntityCode { get; set; }

        /// <summary>
        /// Labels and validation messages show User Name instead of LoginId.
        /// </summary>
        [DisplayName("User Name")]
        [Required]
        public string LoginId { get; set; }

        [Required]
        public string Password { get; set; }

    }
}
