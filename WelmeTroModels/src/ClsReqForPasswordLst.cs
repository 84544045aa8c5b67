/*
 * Wraps a sequence of password reset requests so they travel as one model.
 */
using System.Collections.Generic;

namespace WelmeTro.Models
{
    public class ClsReqForPasswordLst : ClsMasterModel
    {
        public IEnumerable<ClsReqForPassword> PropPubEnReqForPassword { get; set; }
    }
}
