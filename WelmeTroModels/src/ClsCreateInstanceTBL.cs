/*
 * Generates XBRL instance fragments as text. FunPriCreateContext builds or reuses xbrli:context
 * elements from a period and a list of dimension strings, FunPriCreateUnitTag emits each
 * xbrli:unit once from a unit collection, and FunPriCreateFootnote writes footnote links. The
 * instance keeps the generated markup in StringBuilders and remembers emitted context and unit ids
 * in lists, so repeated calls on one instance emit each id once and later contexts can match
 * earlier ones. Dimension strings come from LstGetDimDom and GetDimDomFromIds as
 * "dimension~member" or "dimension~prefix:element:::value". Other helpers derive decimals and
 * scaled values, turn column numbers into Excel letters, read schema types, and strip
 * second-half-year contexts and facts from a saved file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.Text;
using Serilog;
using System.IO.Compression;
using System.Xml.Linq;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime;
using CommonClass;

namespace WelmeTro.Models
{
    #region XwalkMapping class
    public class ClsCreateInstanceTBL
    {


        #region Public Properties

        public string PropPubStrBankName { get; set; }
        /// <summary>
        /// Used both as the identifier text and as the tail of the identifier scheme of every
        /// context.
        /// </summary>
        public string PropPubStrBankCode { get; set; }
        public string PropPubStrVersion { get; set; }
        /// <summary>
        /// Names the folder under the configured repository path that FunPubGetBaseType searches
        /// for the types schema.
        /// </summary>
        public int PropPubStrReturnId { get; set; }
        /// <summary>
        /// Its month decides whether Remove2ndHalfYrlyElements does anything, and its year anchors
        /// the span removed.
        /// </summary>
        public DateTime PropPubDTAsOfDate { get; set; }
        public string PropPubStrInstanceNameSpace { get; set; }
        public string PropPubStrTaxonomyNameSpace { get; set; }
        public string PropPubStrSchemaRef { get; set; }
        public bool PropPubBoolIsCims { get; set; }

        #endregion

        #region Private Properties

        private readonly ILogger logger = Log.ForContext<ClsCreateInstanceTBL>();
        /// <summary>
        /// Collects the unit markup appended by FunPriCreateUnitTag.
        /// </summary>
        private StringBuilder PropPubStrUnitTags = new StringBuilder();
        /// <summary>
        /// Collects the locator, footnote and arc triples appended by FunPriCreateFootnote.
        /// </summary>
        private StringBuilder PropPubStrFootnoteTags = new StringBuilder();
        private StringBuilder PropPubStrElementTags = new StringBuilder();
        /// <summary>
        /// Receives each newly built context, in creation order.
        /// </summary>
        public StringBuilder PropPubStrXBRLtags = new StringBuilder();
        /// <summary>
        /// Every context id emitted so far; FunPriCreateContext checks it to avoid writing an id
        /// twice and to decide when a numbered suffix is needed.
        /// </summary>
        public System.Collections.Generic.List<string> PropPubLstStrContextIds = new System.Collections.Generic.List<string>();
        //All Loop appending through stringbuilder for all context id / unitid
        public System.Collections.Generic.List<string> PropPubLstStrUnitIds = new System.Collections.Generic.List<string>();   //All Container in list for all unitd

        /// <summary>
        /// Next number for the "_OOOOOOOO" suffix; it starts at 1 and only grows, so suffixed ids
        /// stay distinct within one instance.
        /// </summary>
        private int IntDCCnt = 1;
        /// <summary>
        /// Parsed copy of each context this instance has emitted, each wrapped in its own
        /// xbrli:xbrl root so its prefixes resolve; FunPriCreateContext searches it for a context
        /// to reuse.
        /// </summary>
        private System.Collections.Generic.List<XElement> lstContestRef = new System.Collections.Generic.List<XElement>();
        #endregion

        #region XML tag replace special chars
        /// <summary>
        /// Escapes the five XML special characters so text can sit inside element content or a
        /// quoted attribute.
        /// </summary>
        public static string ReplaceXmlChars(string xmlStr)
        {
            // Ampersands must go first; if done later, the "&" inside "&lt;" and the other new
            // entities would be escaped again into "&amp;lt;".
            xmlStr = xmlStr.Replace("&", "&amp;");
            xmlStr = xmlStr.Replace("<", "&lt;");
            xmlStr = xmlStr.Replace(">", "&gt;");
            xmlStr = xmlStr.Replace("\"", "&quot;");
            xmlStr = xmlStr.Replace("'", "&apos;");
            return xmlStr;
        }
        #endregion

        #region Create Footnote String

        /// <summary>
        /// Appends a locator, the footnote text and an arc joining them to PropPubStrFootnoteTags,
        /// and returns the label that ties them together. The locator points at "#id_" plus that
        /// label, so the footnoted fact must carry that id.
        /// </summary>
        private string FunPriCreateFootnote(string StrFootnote, string StrPriEle, int IntCounter)
        {
            // Takes the text after the first colon of the element name, so "rbi-core:Amount" with
            // counter 3 gives "Amount_3"; a name without a colon throws.
            string StrFootnoteLabel = StrPriEle.Split(':')[1] + "_" + IntCounter;
            StringBuilder StrbldrFootnote = new StringBuilder();
            StrbldrFootnote.Append("<link:loc xlink:href=\"#id_" + StrFootnoteLabel + "\" xlink:label=\"footnotelabel_" + StrFootnoteLabel + "\" xlink:type=\"locator\"/>" + Environment.NewLine);
            StrbldrFootnote.Append("<link:footnote xlink:label=\"footnote_" + StrFootnoteLabel + "\" xlink:role=\"http://www.xbrl.org/2003/role/footnote\" xlink:type=\"resource\" xml:lang=\"en\">" + StrFootnote + "</link:footnote>" + Environment.NewLine);
            StrbldrFootnote.Append("<link:footnoteArc order=\"1.0\" xlink:arcrole=\"http://www.xbrl.org/2003/arcrole/fact-footnote\" xlink:from=\"footnotelabel_" + StrFootnoteLabel + "\" xlink:to=\"footnote_" + StrFootnoteLabel + "\" xlink:type=\"arc\"/>" + Environment.NewLine);
            PropPubStrFootnoteTags.Append(StrbldrFootnote);
            return StrFootnoteLabel;
        }

        #endregion

        #region Create Context

        /// <summary>
        /// Returns the id of a context for the tag's period and dimensions, either reusing a
        /// matching context this instance already emitted or building, recording and appending a
        /// new one.
        /// </summary>
        private string FunPriCreateContext(ref ClsTagDetails ObjClsTagDetailRef, ClsMappingEle ObjXmlNode)
        {
            const string strNumSufix = "_OOOOOOOO";
            StringBuilder StrVal = new StringBuilder();
            StringBuilder StrTemp = new StringBuilder();
            StringBuilder StrDateElmt = new StringBuilder();

            // Dates are eight-digit yyyyMMdd strings; the two Inserts add hyphens after the year
            // and month to give yyyy-MM-dd. With both dates the id starts "fromto_" and the period
            // is a duration.
            if (ObjClsTagDetailRef.PropPubDTDateFrom != "" && ObjClsTagDetailRef.PropPubDTDateTo != "")
            {
                StrVal.Append("fromto_" + ObjClsTagDetailRef.PropPubDTDateFrom + "_" + ObjClsTagDetailRef.PropPubDTDateTo);
                StrDateElmt.Append("<xbrli:period>" + Environment.NewLine + "<xbrli:startDate>" + ObjClsTagDetailRef.PropPubDTDateFrom.Insert(4, "-").Insert(7, "-") + "</xbrli:startDate>" + Environment.NewLine + "<xbrli:endDate>" + ObjClsTagDetailRef.PropPubDTDateTo.Insert(4, "-").Insert(7, "-") + "</xbrli:endDate>" + Environment.NewLine + "</xbrli:period>" + Environment.NewLine);
            }
            else if (ObjClsTagDetailRef.PropPubDTDateFrom == "" && ObjClsTagDetailRef.PropPubDTDateTo != "")
            {
                // With only the end date the id starts "asof_" and the period is an instant; with
                // no end date neither an id prefix nor a period is built, and the dimension
                // suffixes below are skipped.
                StrVal.Append("asof_" + ObjClsTagDetailRef.PropPubDTDateTo);
                StrDateElmt.Append("<xbrli:period>" + Environment.NewLine + "<xbrli:instant>" + ObjClsTagDetailRef.PropPubDTDateTo.Insert(4, "-").Insert(7, "-") + "</xbrli:instant>" + Environment.NewLine + "</xbrli:period>" + Environment.NewLine);
            }

            // Each dimension adds its member's local name or typed value, cut down to letters and
            // digits, so "X~rbi-core:Y-Member" adds "_YMember"; dimension names themselves never
            // enter the id.
            if (StrVal.ToString() != string.Empty && ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension != null)
            {
                foreach (string key in ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension)
                {
                    if (key.Contains(":::"))
                    {
                        // Typed entries contribute the text after ":::", and a blank value adds
                        // nothing.
                        if (key.Split(new string[] { ":::" }, StringSplitOptions.None)[1].Trim() != string.Empty)
                        {
                            StrVal.Append("_" + GetStringWithoutSpacelChar(key.Split(new string[] { ":::" }, StringSplitOptions.None)[1].Replace(" ", "")));
                        }
                    }
                    else if (key.Split('~')[1].Split(':')[1].Trim() != string.Empty)
                    {
                        // Explicit entries contribute the member's local name, so the member part
                        // must contain a colon.
                        StrVal.Append("_" + GetStringWithoutSpacelChar(key.Split('~')[1].Split(':')[1]));
                    }
                }
            }

            // Looks for an earlier context with the same period and exactly the same members. Only
            // contexts with a segment are considered, so scenario contexts are never reused here;
            // a plain context is still not rewritten, because its id is already in
            // PropPubLstStrContextIds.
            string reqCntxtId = string.Empty;
            foreach (XElement cntxRef in lstContestRef)
            {
                // Each stored entry is an xbrli:xbrl wrapper, so its first child is the context
                // itself.
                XElement context = cntxRef.Elements().First();
                bool periodMatches = false;
                reqCntxtId = string.Empty;
                // The period match is a substring test on the id, so a suffixed id still matches
                // its period.
                if (ObjClsTagDetailRef.PropPubDTDateFrom != "")
                {
                    if (context.Attribute("id").Value.Contains("fromto_" + ObjClsTagDetailRef.PropPubDTDateFrom + "_" + ObjClsTagDetailRef.PropPubDTDateTo))
                    {
                        periodMatches = true;
                    }
                }
                else
                {
                    if (context.Attribute("id").Value.Contains("asof_" + ObjClsTagDetailRef.PropPubDTDateTo))
                    {
                        periodMatches = true;
                    }
                }
                if (context.Elements().Elements().Where(a => a.Name.LocalName == "segment").Count() > 0)
                {
                    XElement segment = context.Elements().Elements().Where(a => a.Name.LocalName == "segment").First();
                    // Only a segment with exactly as many members as the tag has dimensions can
                    // match.
                    if (ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension != null && ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.Count() == segment.Elements().Count())
                    {
                        // Members are compared position by position with the dimension list. A
                        // mismatch leaves idx behind, so the count check below passes only when
                        // every member matched in order.
                        int idx = 0;
                        foreach (XElement dval in segment.Elements())
                        {
                            string member = string.Empty;
                            if (dval.Name.LocalName == "typedMember")
                            {
                                // tm is the dimension before "~". typvals is the rest after its
                                // first colon, in the form "element:::value", and is compared with
                                // the typed member's child local name and text.
                                string tm = ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.ToList()[idx].Split('~')[0];
                                string typvals = ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.ToList()[idx].Split('~')[1].Split(new char[] { ':' }, 2)[1];
                                if (dval.Attribute("dimension").Value == tm && dval.Elements().First().Name.LocalName + ":::" + dval.Elements().First().Value == typvals)
                                    idx++;
                            }
                            else
                            {
                                // Explicit members are rebuilt as "dimension~member", the same
                                // form the dimension list uses.
                                member = dval.Attribute("dimension").Value + "~" + dval.Value;
                                if (ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.ToList()[idx] == member)
                                    idx++;
                            }
                        }
                        // An existing id is taken only when the period also matches, and the
                        // search stops at the first such context.
                        if (idx == ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.Count())
                        {
                            if (periodMatches)
                            {
                                reqCntxtId = context.Attribute("id").Value;
                                break;
                            }
                        }
                    }
                }
            }
            if (reqCntxtId == string.Empty)
            {
                // No reusable context was found. If the dimension-based id is already taken by a
                // context that did not match above, a numbered suffix keeps the new id unique:
                // "asof_yyyyMMdd_YMember" becomes "asof_yyyyMMdd_YMember_OOOOOOOO1", and the next
                // clash gets "_OOOOOOOO2".
                if (ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension != null && ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.Count() > 0 && PropPubLstStrContextIds.Where(d => d == StrVal.ToString()).Count() > 0)
                {
                    StrVal.Append(strNumSufix + IntDCCnt);
                    IntDCCnt++;
                }
            }
            else
            {
                // A match swaps the built id for the existing one, so the tag points to the
                // earlier context.
                StrVal.Replace(StrVal.ToString(), reqCntxtId);
            }
            // Markup is written only for an id not seen before; a reused or repeated id returns
            // without output.
            if (!PropPubLstStrContextIds.Contains(StrVal.ToString()))
            {
                PropPubLstStrContextIds.Add(StrVal.ToString());
                // The identifier scheme is a fixed base followed by the bank code.
                StrTemp.Append("<xbrli:context id='" + StrVal.ToString() + "'>" + Environment.NewLine + "<xbrli:entity>" + Environment.NewLine + "<xbrli:identifier scheme='http://www.rbi.gov.in/" + PropPubStrBankCode + "'>" + PropPubStrBankCode + "</xbrli:identifier>");
                // Without a dimension list the entity holds only the identifier.
                if (ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension == null)
                {
                    StrTemp.Append(Environment.NewLine + "</xbrli:entity>" + Environment.NewLine + StrDateElmt + "</xbrli:context>" + Environment.NewLine);
                }
                else if (!ObjClsTagDetailRef.PropPubBoolIsScenario)
                {
                    // Segment form: the members go inside xbrli:entity, and an empty list gives a
                    // plain entity.
                    if (ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.Count() > 0)
                    {
                        StrTemp.Append("<xbrli:segment>" + Environment.NewLine);

                        foreach (string strPropDimMem in ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension)
                        {
                            if (strPropDimMem.Contains(":::"))
                            {
                                // A typed member writes the element named before ":::" around the
                                // escaped value after it, and a blank value is left out; an
                                // explicit entry with an empty member is likewise skipped.
                                if (strPropDimMem.Split('~')[1].Split(new string[] { ":::" }, StringSplitOptions.None)[1] != string.Empty)
                                {
                                    StrTemp.Append("<xbrldi:typedMember dimension='" + strPropDimMem.Split('~')[0] + "'><" + strPropDimMem.Split('~')[1].Split(new string[] { ":::" }, StringSplitOptions.None)[0] + ">" + ReplaceXmlChars(strPropDimMem.Split('~')[1].Split(new string[] { ":::" }, StringSplitOptions.None)[1]) + "</" + strPropDimMem.Split('~')[1].Split(new string[] { ":::" }, StringSplitOptions.None)[0] + "></xbrldi:typedMember>" + Environment.NewLine);
                                }
                            }
                            else if (strPropDimMem.Split('~')[1] != string.Empty)
                            {
                                StrTemp.Append("<xbrldi:explicitMember dimension='" + strPropDimMem.Split('~')[0] + "'>" + strPropDimMem.Split('~')[1] + "</xbrldi:explicitMember>" + Environment.NewLine);
                            }
                        }
                        StrTemp.Append("</xbrli:segment>" + Environment.NewLine + "</xbrli:entity>" + Environment.NewLine + StrDateElmt + "</xbrli:context>" + Environment.NewLine);
                    }
                    else
                    {
                        StrTemp.Append("</xbrli:entity>" + Environment.NewLine + StrDateElmt + "</xbrli:context>" + Environment.NewLine);
                    }

                }
                else if (ObjClsTagDetailRef.PropPubBoolIsScenario)
                {
                    // Scenario form: the entity closes first, the members go in xbrli:scenario,
                    // and the period follows.
                    StrTemp.Append(Environment.NewLine + "</xbrli:entity>" + Environment.NewLine + "<xbrli:scenario>" + Environment.NewLine);
                    foreach (string strPropDimMem in ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension)
                    {
                        if (strPropDimMem.Contains(":::"))
                        {
                            if (strPropDimMem.Split('~')[1].Split(new string[] { ":::" }, StringSplitOptions.None)[1] != string.Empty)
                            {
                                StrTemp.Append("<xbrldi:typedMember dimension='" + strPropDimMem.Split('~')[0] + "'><" + strPropDimMem.Split('~')[1].Split(new string[] { ":::" }, StringSplitOptions.None)[0] + ">" + ReplaceXmlChars(strPropDimMem.Split('~')[1].Split(new string[] { ":::" }, StringSplitOptions.None)[1]) + "</" + strPropDimMem.Split('~')[1].Split(new string[] { ":::" }, StringSplitOptions.None)[0] + "></xbrldi:typedMember>" + Environment.NewLine);
                            }
                        }
                        else if (strPropDimMem.Split('~')[1] != string.Empty)
                        {
                            StrTemp.Append("<xbrldi:explicitMember dimension='" + strPropDimMem.Split('~')[0] + "'>" + strPropDimMem.Split('~')[1] + "</xbrldi:explicitMember>" + Environment.NewLine);
                        }
                    }
                    StrTemp.Append("</xbrli:scenario>" + Environment.NewLine + StrDateElmt + "</xbrli:context>" + Environment.NewLine);
                }
            }

            // These namespace declarations let XElement.Parse resolve the xbrli, xbrldi and other
            // prefixes in the standalone context.
            string strHdr = "<xbrli:xbrl xmlns:link='http://www.xbrl.org/2003/linkbase' xmlns:xlink='http://www.w3.org/1999/xlink'" +
                                    " xmlns:iso4217='http://www.xbrl.org/2003/iso4217' xmlns:xbrldi='http://xbrl.org/2006/xbrldi' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'" +
                                    " xmlns:xbrli='http://www.xbrl.org/2003/instance' xmlns:xbrldt='http://xbrl.org/2005/xbrldt' xmlns:ref='http://www.xbrl.org/2004/ref' xmlns:in-rbi-rep='http://www.rbi.org/in/xbrl/2012-04-25/rbi' xmlns:rbi-core='http://www.rbi.org/in/xbrl/rbi-core'" +
                                    " xmlns:rbi-par='http://www.rbi.org/in/xbrl/rbi-par' xmlns:in-rbi-rep-par='http://www.rbi.org/in-rbi-rep-par'>";

            // Only new contexts are stored for later matching and appended to PropPubStrXBRLtags.
            if (StrTemp.ToString() != "")
            {
                lstContestRef.Add(XElement.Parse(strHdr + StrTemp.ToString() + "</xbrli:xbrl>"));
                PropPubStrXBRLtags.Append(StrTemp);
            }
            return StrVal.ToString().Trim();
        }

        #endregion

        #region Create Unit Tag

        /// <summary>
        /// Resolves a unit id against the unit collection, writes its xbrli:unit the first time the
        /// unit is used, and returns the id as stored in the collection.
        /// </summary>
        private string FunPriCreateUnitTag(ref ClsTagDetails ObjTagDetailsRef, ref ClsUnitScaleDetailsCollection ObjUnitScaleDetailCollRef, string StrUnitId)
        {
            string StrUnitVal = string.Empty;
            StringBuilder StrTemp = new StringBuilder();
            // An empty id falls back to INR.
            if (StrUnitId == "")
            {
                StrUnitId = "INR";
            }
            // A prefixed id keeps only its upper-cased local part, so "iso4217:usd" becomes "USD";
            // the lookup below ignores case.
            if (StrUnitId.Split(':').Count() > 1)
            {
                StrUnitId = StrUnitId.Split(':')[1].ToUpper();
            }
            IEnumerable<ClsUnitScaleDetails> DrFilterPrinciple = ObjUnitScaleDetailCollRef.PropPubLstUnitScaleDetails.Where(a => a.PropPubUnitsId.ToUpper() == StrUnitId.ToUpper());
            if (DrFilterPrinciple.Count() > 0)
            {
                if (DrFilterPrinciple.First().PropPubUnitsId.ToUpper() == StrUnitId.ToUpper())
                {
                    StrUnitVal = DrFilterPrinciple.First().PropPubUnitsId;
                    // PropPubLstStrUnitIds makes each unit appear once, however many facts use it.
                    if (!PropPubLstStrUnitIds.Contains(StrUnitVal))
                    {
                        PropPubLstStrUnitIds.Add(StrUnitVal);
                        StrTemp.Append(Environment.NewLine + "<xbrli:unit id='" + StrUnitVal.Trim() + "'>" + Environment.NewLine);
                        // SINGLE writes one measure; RATIO writes a divide with a numerator
                        // measure over a denominator measure.
                        if (DrFilterPrinciple.First().PropPubUnitType.ToUpper() == "SINGLE")
                        {
                            StrTemp.Append("<xbrli:measure>" + DrFilterPrinciple.First().PropPubUnitDetail + "</xbrli:measure>" + Environment.NewLine);
                            StrTemp.Append("</xbrli:unit>");
                        }
                        else if (DrFilterPrinciple.First().PropPubUnitType.ToUpper() == "RATIO")
                        {
                            StrTemp.Append("<xbrli:divide> <xbrli:unitNumerator><xbrli:measure>" + DrFilterPrinciple.First().PropPubNumerator + "</xbrli:measure></xbrli:unitNumerator>" + Environment.NewLine);
                            StrTemp.Append("<xbrli:unitDenominator><xbrli:measure>" + DrFilterPrinciple.First().PropPubDenominator + "</xbrli:measure></xbrli:unitDenominator></xbrli:divide>" + Environment.NewLine);
                            StrTemp.Append("</xbrli:unit>");
                        }
                    }
                }
            }
            else
            {
                // An id missing from the collection throws, naming the id after its prefix was
                // stripped.
                throw (new Exception("Unit Id: " + StrUnitId + " does not exists in available unit list."));
            }
            PropPubStrUnitTags.Append(StrTemp);
            return StrUnitVal;
        }

        #endregion

        #region GetDecimals

        /// <summary>
        /// Derives an XBRL decimals value from a scale and the reported text. The scale is matched
        /// to 10^i for i from -10 to 9, the scale factor is -i, and the count of digits after the
        /// point is added to it.
        /// </summary>
        private string GetDecimals(string objDecimal, string Val)
        {
            int scaleFactor = 0;
            // A scale that is not a power of ten in that range leaves the factor at 0, and a
            // non-numeric scale throws.
            for (int i = -10; i < 10; i++)
            {
                if (double.Parse(objDecimal.ToString()) == Math.Pow(10, i))
                {
                    scaleFactor = -i;
                    break;
                }
            }
            decimal valNum = new decimal();
            if (decimal.TryParse(Val, out valNum))
            {
                if (Val.Split('.').Count() > 1)
                {
                    // Example: scale "1000" gives factor -3, so "12.34" gives -3 + 2 = -1; scale
                    // "0.01" gives factor 2, so "5.5" gives 3.
                    int decmCnt = scaleFactor + Val.Split('.')[1].Length;
                    if (decmCnt == 0)
                    {
                        return "INF";
                    }
                    return (decmCnt).ToString();
                }
            }
            // Text without a point, text that is not a number, and a sum of 0 all give "INF".
            return "INF";
        }

        /// <summary>
        /// Multiplies the value by the scale and returns the whole number; a scale of "0", or a
        /// value that does not parse as decimal, comes back unchanged.
        /// </summary>
        private string GetReportedVal(string objDecimal, string Val)
        {
            if (objDecimal != "0")
            {
                decimal valNum = new decimal();
                if (decimal.TryParse(Val, out valNum))
                {
                    // Convert.ToInt64 rounds half to even, so "12.345" at scale "1000" gives
                    // "12345" and "2.5" at "1" gives "2"; a product beyond the Int64 range throws.
                    return Convert.ToInt64(valNum * Convert.ToDecimal(objDecimal)).ToString();
                }
            }
            return Val;
        }

        #endregion

        #region Excel Formula convertor

        /// <summary>
        /// Turns a 1-based column number into Excel letters; 0 or less gives an empty string.
        /// </summary>
        private string GetColumnForExcel(int columnNumber)
        {
            int dividend = columnNumber;
            String columnName = String.Empty;
            int modulo;

            while (dividend > 0)
            {
                // Subtracting 1 makes the digits run from A to Z with no zero digit. For 28 this
                // gives B, then (28-1)/26 = 1 gives A, for "AB"; 27 gives "AA".
                modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (int)((dividend - modulo) / 26);
            }

            return columnName;
        }

        /// <summary>
        /// Rewrites a formula whose column references are written as a number after "{", with
        /// pieces separated by "~"; every "}" is dropped.
        /// </summary>
        private string GetExcelFormula(string StrFormula)
        {
            StringBuilder StrExcelFormula = new StringBuilder();
            foreach (string strsplt in StrFormula.Split('~'))
            {
                string[] StrArrSplt = strsplt.Split('{');
                if (StrArrSplt.Count() > 1)
                {
                    // The text before "{" is kept and the number after it becomes letters, so
                    // "={2~}10+{3~}10" yields "=B10+C10". The number must be the whole rest of its
                    // piece, or int.Parse throws.
                    StrExcelFormula.Append(StrArrSplt[0].Replace("}", "") + GetColumnForExcel(int.Parse(StrArrSplt[1])));
                }
                else
                {
                    StrExcelFormula.Append(strsplt.Replace("}", ""));
                }
            }
            return StrExcelFormula.ToString();
        }

        #endregion

        /// <summary>
        /// Runs only when the as-of month is April to September. The key is a "fromto_" span that
        /// spans 1 October of the as-of year to 31 March of the next year. Every context whose id starts with that key,
        /// and every fact whose contextRef does, is removed, and the file is overwritten. A
        /// matching context with no id attribute throws.
        /// </summary>
        public void Remove2ndHalfYrlyElements(string fileName)
        {
            if (PropPubDTAsOfDate.Month < 10 && PropPubDTAsOfDate.Month > 3)
            {
                DateTime r1 = new DateTime(PropPubDTAsOfDate.Year, 10, 1);
                DateTime r2 = new DateTime(PropPubDTAsOfDate.Year + 1, 3, 31);
                // Ids use yyyyMMdd as FunPriCreateContext does, so an as-of date in June of one
                // year gives "fromto_" plus 1 October of that year and 31 March of the next;
                // StartsWith also catches the dimension-suffixed variants of that id.
                string strconx = "fromto_" + r1.ToString("yyyyMMdd") + "_" + r2.ToString("yyyyMMdd");
                XDocument xdoc = XDocument.Load(fileName);
                // Remove() on a query takes a snapshot of the matches before removing them, so the
                // document is not changed while Descendants is still being walked.
                xdoc.Descendants().
                    Where(context => context.Name.LocalName.Equals("context")
                    && context.Attribute("id").Value.StartsWith(strconx))
                    .Remove();
                xdoc.Descendants().
                    Where(context => context.Attribute("contextRef") != null
                    && context.Attribute("contextRef").Value.StartsWith(strconx))
                    .Remove();
                xdoc.Save(fileName);
            }
        }

        #region Create Instance XBRL xml

        /// <summary>
        /// Regenerates the staging XML from the input file through ClsStaging; errLst is replaced
        /// only when LstErrors has entries.
        /// </summary>
        public void FunPubCreateInstanceDoc(string inputFilePath, string InstFileName, ref List<string> errLst)
        {
            List<string> LstErrors = new List<string>();

            ClsStaging txstaging = new ClsStaging();
            txstaging.FunPubReGenerateStagingXmlWithoutGroups(inputFilePath);

            if (LstErrors.Count > 0)
            {
                errLst = LstErrors;
            }
        }

        #endregion

        #region Get Content 
        /// <summary>
        /// Keeps only the characters char.IsLetterOrDigit accepts, so "Y-Member 1" becomes
        /// "YMember1"; context ids are built from this.
        /// </summary>
        private string GetStringWithoutSpacelChar(string StrVal)
        {
            return new string(StrVal.Where(c => char.IsLetterOrDigit(c)).ToArray());
        }

        /// <summary>
        /// Loads the core schema and returns the direct children of its root, the sequence that
        /// FunPubStrDomainMember and GetDimDomFromIds search.
        /// </summary>
        public IEnumerable<XElement> FunPubLstCoreElement(string strCorePath)
        {
            List<ClsDimDom> LstDimDom = new List<ClsDimDom>();
            XDocument corexdoc = XDocument.Load(strCorePath);
            return corexdoc.Root.Elements();
        }

        /// <summary>
        /// Finds the schema element for "prefix:Name" whose name is Name and whose id has prefix
        /// before its first "_", so "rbi-core:XAxis" matches name "XAxis" with id "rbi-core_XAxis".
        /// Returns the first typedDomainRef found, or an empty string.
        /// </summary>
        public string FunPubStrDomainMember(string dimensionName, IEnumerable<XElement> lstCoreEle)
        {
            List<ClsDimDom> LstDimDom = new List<ClsDimDom>();
            // A dimension name without a colon, or an element lacking a name or id attribute,
            // throws.
            foreach (XElement strref in lstCoreEle.Where(a => a.Name.LocalName == "element").Where(q => q.Attribute("name").Value == dimensionName.Split(':')[1] && q.Attribute("id").Value.Split('_')[0] == dimensionName.Split(':')[0]))
            {
                if (strref.Attributes().Where(d => d.Name.LocalName == "typedDomainRef").Count() > 0)
                {
                    return strref.Attributes().Where(d => d.Name.LocalName == "typedDomainRef").First().Value;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Turns a dimension id into dimension strings. An id containing "|" is split by
        /// LstGetDimDom into explicit pairs; any other id is treated as typed and paired with
        /// TypeMember.
        /// </summary>
        private List<string> GetDimDomFromIds(IEnumerable<ClsDimDoms> ObjDimDoms, string DomId, string TypeMember, IEnumerable<XElement> lstCoreEle)
        {
            List<string> LstDimDom = new List<string>();
            if (DomId.Contains("||") || DomId.Contains("|"))
            {
                LstDimDom.AddRange(LstGetDimDom(DomId));
            }
            else
            {
                string strDomainMember = FunPubStrDomainMember(DomId, lstCoreEle);
                if (strDomainMember != string.Empty)
                {
                    // The domain reference after "#" supplies "prefix_Local", whose first two "_"
                    // parts become "prefix:Local". So DomId "p:Dim" with reference
                    // "types.xsd#rbi-core_Code" and value "A1" gives "p:Dim~rbi-core:Code:::A1"; a
                    // dimension with no typed domain yields an empty list.
                    LstDimDom.Add(DomId + "~" + strDomainMember.Split('#')[1].Split('_')[0] + ":" + strDomainMember.Split('#')[1].Split('_')[1] + ":::" + TypeMember);
                }
            }
            return LstDimDom;
        }

        /// <summary>
        /// Looks up the restriction base of the named complexType in the in-rbi-rep-types.xsd for
        /// this return id, found by a recursive search below the configured path.
        /// </summary>
        public string FunPubGetBaseType(string elementTag)
        {
            string strbaseType = string.Empty;
            try
            {
                string strPath = string.Concat(Config.Get("RepositoryPath"), Config.Get("XmlDataBasePath"), PropPubStrReturnId.ToString(), Path.DirectorySeparatorChar.ToString());
                string xmlPath = Directory.GetFiles(strPath, "in-rbi-rep-types.xsd", SearchOption.AllDirectories).FirstOrDefault() ?? string.Empty;

                if (File.Exists(xmlPath))
                {
                    XDocument vdoc = XDocument.Load(xmlPath);
                    // The restriction must sit two levels below the complexType, as in
                    // complexType/simpleContent/restriction.
                    strbaseType = vdoc.Descendants()
                                    .Where(tag => tag.Name.LocalName.Equals("complexType")
                                    && tag.Attribute("name").Value == elementTag).Elements().Elements()
                                    .Where(tag => tag.Name.LocalName.Equals("restriction")
                                    && tag.Attribute("base") != null)
                                    .Select(att => att.Attribute("base").Value).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
            }
            // Any exception, such as a missing folder, leaves the empty string; a loaded schema
            // with no matching restriction gives null from FirstOrDefault.
            return strbaseType;
        }
        /// <summary>
        /// Parses "dim|member" pairs joined by "||" into "dim~member" strings, so
        /// "a:D1|a:M1||a:D2|a:M2" gives "a:D1~a:M1" and "a:D2~a:M2"; text with neither separator
        /// gives an empty list.
        /// </summary>
        public List<string> LstGetDimDom(string dimDims)
        {
            List<string> restDimDom = new List<string>();
            if (dimDims.Contains("||"))
            {
                string[] strListDims = dimDims.Split(new string[] { "||" }, StringSplitOptions.None);
                for (int i = 0; i < strListDims.Length; i++)
                {
                    // A pair without "|" throws, and anything after a second "|" in a pair is
                    // ignored.
                    restDimDom.Add(strListDims[i].Split(new string[] { "|" }, StringSplitOptions.None)[0] + "~" + strListDims[i].Split(new string[] { "|" }, StringSplitOptions.None)[1]);
                }
            }
            else if (dimDims.Contains("|"))
            {
                restDimDom.Add(dimDims.Split(new string[] { "|" }, StringSplitOptions.None)[0] + "~" + dimDims.Split(new string[] { "|" }, StringSplitOptions.None)[1]);
            }
            return restDimDom;
        }
        #endregion

    }
    #endregion
}
