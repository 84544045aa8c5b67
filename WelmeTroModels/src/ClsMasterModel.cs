/*
 * Carries a list of options with flags for the new, edit, view, approve and details rights, and
 * has no logic of its own.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using CommonClass;

namespace WelmeTro.Models
{
    public class ClsMasterModel
    {
        public IEnumerable<ClsOptionsModel> PropPubEnOptions { get; set; }
        public bool PropPubHasNew { get; set; }
        public bool PropPubHasEdit { get; set; }
        public bool PropPubHasView { get; set; }
        public bool PropPubHasApprove { get; set; }
        public bool propPubHasDetails { get; set; }
    }
}
