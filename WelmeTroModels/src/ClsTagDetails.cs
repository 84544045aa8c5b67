/*
 * Property bags for one reported value: its text, unit, data and period types, primary and
 * dimension tags, context and id references, multiplier, date range and scenario flag.
 * ClsContextId pairs a full context reference with a short one.
 */
using System.Collections.Generic;

namespace WelmeTro.Models
{
    public class ClsTagDetails
    {
        public string PropPubStrValue { get; set; }
        public string PropPubStrUnitref { get; set; }
        public string PropPubStrDataType { get; set; }
        public string PropPubStrPeriodType { get; set; }
        public string PropPubLstXmlNodeTagPrimary { get; set; }
        public IEnumerable<string> PropPubLstXmlNodeTagDimension { get; set; }
        public object PropPubObjContextRef { get; set; }
        public ClsContextId PropPubObjSmallContextRef { get; set; }
        public string PropPubObjFNIdRef { get; set; }
        public string PropPubIntMultiplier { get; set; }
        public string PropPubDTDateFrom { get; set; }
        public string PropPubDTDateTo { get; set; }

        public bool PropPubBoolIsScenario { get; set; }
    }

    public class ClsContextId
    {
        public string PropPubObjContextRef { get; set; }
        public string PropPubObjSmallContextRef { get; set; }

    }
}
