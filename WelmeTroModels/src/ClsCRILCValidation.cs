/*
 * Carries one validation result row (error id, sheet name, description, column, value and key
 * field) on top of what ClsMasterModel provides. It also holds a nested list of the same type,
 * select-list options with a chosen option id, and user and approval fields.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;


namespace WelmeTro.Models
{
    #region XwalkMapping class
    public class ClsCRILCValidation : ClsMasterModel
    {
        #region Const
        public ClsCRILCValidation() { }
        #endregion

        #region Public Properties
        /// <summary>
        /// These three are static, so ReportingDate, LogDTC and PropPubBoolIsTBL hold one value
        /// shared by every instance, not one per row.
        /// </summary>
        public static System.DateTime ReportingDate { get; set; }
        public static System.DateTime LogDTC { get; set; }
        public static bool PropPubBoolIsTBL { get; set; }

        public string PropPubCount { get; set; }
        public string PropPubSrno { get; set; }
        public string PropPubError { get; set; }  // ERROR_ID
        public string PropPubErrorSheet { get; set; }   // SHEET NAME
        public string PropPubErrorDesc { get; set; }  // ERROR_DESC        
        public string PropPubErrorColumn { get; set; }
        public string PropPubErrorValue { get; set; }
        public string PropPubKeyField { get; set; }
        public string PropPubKeyFieldValue { get; set; }

        /// <summary>
        /// Lets one instance act as the container for many result rows of the same shape.
        /// </summary>
        public List<ClsCRILCValidation> PropPubLst { get; set; }

        public IEnumerable<SelectListItem> PropPubEnSelItmOptions { get; set; }
        public string PropPubStrOptionId { get; set; }
        public string PropPubIntId { get; set; }
        public string PropPubIntUserId { get; set; }
        public bool IsApproval { get; set; }

        #endregion
    }
    #endregion
}
