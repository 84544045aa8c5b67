using System.Collections.Generic;
using WelmeTro;

namespace CommonClass
{
    /// <summary>
    /// One context of a loaded instance: its id, its dimension records and the facts that refer to it.
    /// </summary>
    public class ClsInstanceLoader
    {
        public string PropPubStrContextID { get; set; }

        public List<ClsDimDom> PropPubLstDimDom { get; set; }

        public List<ClsDimDom> PropPubLstTypedDimDom { get; set; }

        public List<ClsContextRef> PropPubContextRef { get; set; }
    }
}
