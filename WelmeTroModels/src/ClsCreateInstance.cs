/*
 * Builds an XBRL instance document as text from staged report data for one return and reporting
 * date. FunPubCreateInstanceDoc writes the header, then walks each presentation linkbase of the
 * return and turns its mapping rows and staging values into fact elements. Each fact gets a
 * context id from FunPriCreateContext and, if numeric, a unit id from FunPriCreateUnitTag. Both
 * methods skip ids they have already emitted, which they track in the id lists. Context markup
 * goes straight into PropPubStrXBRLtags, while units, facts and footnotes collect in their own
 * builders and are appended at the end, so the output runs header, contexts, units, facts,
 * footnote link and closing tag. The public properties must be set before the call, and state
 * builds up on the instance across calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using System.Text.RegularExpressions;

namespace WelmeTro.Models
{
    public class ClsCreateInstance
    {
        #region Public Variables
        public string PropPubStrBankName { get; set; }

        /// <summary>
        /// Used in every emitted context as the entity identifier text and as the last segment of
        /// the identifier's scheme.
        /// </summary>
        public string PropPubStrBankCode { get; set; }

        public string PropPubStrVersion { get; set; }

        /// <summary>
        /// Despite its name this is an int. It selects the linkbases, primary elements, dimension
        /// domains and mappings, and it forms part of the taxonomy folder path in
        /// FunPubGetBaseType.
        /// </summary>
        public int PropPubStrReturnId { get; set; }

        /// <summary>
        /// Passed to staging selection and date derivation for each fact. Remove2ndHalfYrlyElements
        /// uses its month and year.
        /// </summary>
        public DateTime PropPubDTAsOfDate { get; set; }

        /// <summary>
        /// Inserted as is into the root element's start tag, after "xbrli:xbrl ", so it must hold
        /// complete namespace declaration text. The same holds for PropPubStrTaxonomyNameSpace.
        /// </summary>
        public string PropPubStrInstanceNameSpace { get; set; }

        public string PropPubStrTaxonomyNameSpace { get; set; }

        /// <summary>
        /// Written as the href of the single link:schemaRef element in the header.
        /// </summary>
        public string PropPubStrSchemaRef { get; set; }

        public bool PropPubBoolIsCims { get; set; }
        #endregion

        #region Private Variables
        /// <summary>
        /// Holds unit markup for the document. FunPubCreateInstanceDoc resets it at the start and
        /// appends it after all contexts.
        /// </summary>
        private StringBuilder PropPubStrUnitTags = new StringBuilder();

        /// <summary>
        /// Filled by FunPriCreateFootnote. It is not reset by FunPubCreateInstanceDoc, and when it
        /// is non-empty its text is wrapped in one link:footnoteLink near the end of the output.
        /// </summary>
        private StringBuilder PropPubStrFootnoteTags = new StringBuilder();

        private StringBuilder PropPubStrElementTags = new StringBuilder();

        /// <summary>
        /// The whole output document. The header and each new context are appended as they are
        /// produced, and the units, facts, footnotes and closing tag are appended last, so callers
        /// read it after FunPubCreateInstanceDoc returns.
        /// </summary>
        public StringBuilder PropPubStrXBRLtags = new StringBuilder();

        /// <summary>
        /// Ids of contexts already written. FunPriCreateContext checks this list before emitting,
        /// so two contexts never get the same id.
        /// </summary>
        public List<string> PropPubLstStrContextIds = new List<string>();

        /// <summary>
        /// Ids of units already written, so each unit definition appears once per instance.
        /// </summary>
        public List<string> PropPubLstStrUnitIds = new List<string>();

        /// <summary>
        /// Numbering for the suffix that makes a dimensional context id distinct when it collides
        /// with an existing one. It starts at 1 and grows across the whole instance, not per id.
        /// </summary>
        private int IntDCCnt = 1;
        /// <summary>
        /// Each emitted context, parsed into a standalone XElement under an xbrli:xbrl wrapper.
        /// FunPriCreateContext searches these to reuse an existing context that has the same period
        /// and the same members.
        /// </summary>
        private List<XElement> lstContestRef = new List<XElement>();
        #endregion

        #region Public Functions

        /// <summary>
        /// Escapes the five XML special characters in text content or attribute values. For example
        /// "A&amp;B&lt;1&gt;" becomes "A&amp;amp;B&amp;lt;1&amp;gt;". A null argument throws, since
        /// Replace is called on it.
        /// </summary>
        public static string ReplaceXmlChars(string xmlStr)
        {            
            // The ampersand must be replaced first; otherwise the "&" of entities added by later
            // lines would be escaped again, turning "<" into "&amp;lt;".
            xmlStr = xmlStr.Replace("&", "&amp;");
            xmlStr = xmlStr.Replace("<", "&lt;");
            xmlStr = xmlStr.Replace(">", "&gt;");
            xmlStr = xmlStr.Replace("\"", "&quot;");
            xmlStr = xmlStr.Replace("'", "&apos;");
            return xmlStr;
        }

        /// <summary>
        /// Appends a locator, a footnote resource and an arc joining them to
        /// PropPubStrFootnoteTags, and returns the id they share. The id is the local part of the
        /// element name plus the counter: "pfx:Revenue" with 3 gives "Revenue_3", and the locator
        /// then points at "#id_Revenue_3".
        /// </summary>
        private string FunPriCreateFootnote(string StrFootnote, string StrPriEle, int IntCounter)
        {
            // StrPriEle must contain a colon, or index 1 of the split throws.
            string FtId = StrPriEle.Split(':')[1] + "_" + IntCounter.ToString();

            StringBuilder StrVal = new StringBuilder();

            StrVal.Append("<link:loc xlink:href=\"#id_" + FtId + "\" xlink:label=\"footnotelabel_" + FtId + "\" xlink:type=\"locator\"/>" + Environment.NewLine);

            // StrFootnote is placed between the tags without passing through ReplaceXmlChars, so
            // it must already be valid XML text.
            StrVal.Append("<link:footnote xlink:label=\"footnote_" + FtId + "\" xlink:role=\"http://www.xbrl.org/2003/role/footnote\" xlink:type=\"resource\" xml:lang=\"en\">" + StrFootnote + "</link:footnote>" + Environment.NewLine);

            StrVal.Append("<link:footnoteArc order=\"1.0\" xlink:arcrole=\"http://www.xbrl.org/2003/arcrole/fact-footnote\" xlink:from=\"footnotelabel_" + FtId + "\" xlink:to=\"footnote_" + FtId + "\" xlink:type=\"arc\"/>" + Environment.NewLine);

            PropPubStrFootnoteTags.Append(StrVal);

            return FtId;
        }

        /// <summary>
        /// Works out the context id for one fact and returns it for the fact's contextRef. It
        /// builds an id from the period and dimension members, reuses a stored context whose period
        /// and members match, renames ids for linkbases 1 and 2, and writes new context markup only
        /// for ids not yet emitted.
        /// </summary>
        private string FunPriCreateContext(ref ClsTagDetails ObjClsTagDetailRef, ClsMappingEle ObjXmlNode, ClsPreLnkBase ObjPreLnkBase)
        {
            // Base of the suffix added, together with IntDCCnt, when a new dimensional context
            // would collide with an existing id.
            string decimalString = "_OOOOOOOO";

            StringBuilder StrVal = new StringBuilder();

            StringBuilder StrContextPartA = new StringBuilder();

            StringBuilder StrContextPartB = new StringBuilder();

            // Dates are expected as eight-digit yyyyMMdd text. Insert(4) then Insert(7) turns
            // "20230401" into "2023-0401" and then "2023-04-01".
            if (ObjClsTagDetailRef.PropPubDTDateFrom != "" && ObjClsTagDetailRef.PropPubDTDateTo != "")
            {
                StrVal.Append("fromto_" + ObjClsTagDetailRef.PropPubDTDateFrom + "_" + ObjClsTagDetailRef.PropPubDTDateTo);

                StrContextPartB.Append("<xbrli:period>" + Environment.NewLine + "<xbrli:startDate>" + ObjClsTagDetailRef.PropPubDTDateFrom.Insert(4, "-").Insert(7, "-") + "</xbrli:startDate>" + Environment.NewLine + "<xbrli:endDate>" + ObjClsTagDetailRef.PropPubDTDateTo.Insert(4, "-").Insert(7, "-") + "</xbrli:endDate>" + Environment.NewLine + "</xbrli:period>" + Environment.NewLine);
            }
            else if (ObjClsTagDetailRef.PropPubDTDateFrom == "" && ObjClsTagDetailRef.PropPubDTDateTo != "")
            {
                StrVal.Append("asof_" + ObjClsTagDetailRef.PropPubDTDateTo);
                StrContextPartB.Append("<xbrli:period>" + Environment.NewLine + "<xbrli:instant>" + ObjClsTagDetailRef.PropPubDTDateTo.Insert(4, "-").Insert(7, "-") + "</xbrli:instant>" + Environment.NewLine + "</xbrli:period>" + Environment.NewLine);
            }

            // Extends the id with one part per dimension member. A typed entry "dim~pfx:M@Party
            // A-1" adds "_PartyA1" (spaces and non-alphanumerics stripped). An explicit entry
            // "dim~pfx:XDomain" adds "_XDomain", so that entry needs a colon after the tilde.
            if (StrVal.ToString() != string.Empty && ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension != null)
            {
                foreach (string StrDimDom in ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension)
                {
                    Regex objMem = new Regex("[^a-zA-Z0-9]");
                    if (StrDimDom.Contains('@'))
                    {
                        // A typed entry with an empty value after '@' adds nothing to the id.
                        // GetDimDomFromIds produces such entries when it is given no typed value.
                        if (StrDimDom.Split('@')[1].Trim() != string.Empty)
                        {
                            StrVal.Append("_" + (objMem.Replace(StrDimDom.Split('@')[1].Replace(" ", ""), "")));
                        }
                    }
                    else if (StrDimDom.Split('~')[1].Trim() != string.Empty)
                    {
                        StrVal.Append("_" + StrDimDom.Split('~')[1].Split(':')[1]);
                    }
                }
            }

            

            // Searches the stored contexts for one with a matching period and the same members in
            // the same order. A match found here replaces the built id.
            string StrContextRef = string.Empty;
            foreach (XElement element in lstContestRef)
            {
                // Each stored element is the wrapper root, so its first child is the context
                // itself.
                XElement xElement = (element.Elements().First());
                bool bchk = false;
                StrContextRef = string.Empty;
                if (ObjClsTagDetailRef.PropPubDTDateFrom != "")
                {
                    // The period test is a Contains on the id. Stored contexts renamed to "MainI",
                    // "MainD" or "D_…" hold no period text, so they never pass this test.
                    if (xElement.Attribute("id").Value.Contains("fromto_" + ObjClsTagDetailRef.PropPubDTDateFrom + "_" + ObjClsTagDetailRef.PropPubDTDateTo))
                    {
                        bchk = true;
                    }
                }
                else
                {
                    if( xElement.Attribute("id").Value.Contains("asof_" + ObjClsTagDetailRef.PropPubDTDateTo) )
                        bchk = true ;
                }

                StrContextRef = string.Empty;
                // A context with a segment is compared member by member against the fact's
                // dimension list, by position. The counter moves forward at most once per member,
                // so reaching the full count means every member matched the entry at its own
                // index.
                if (xElement.Elements().Where(d => d.Name.LocalName == "segment").Count() > 0)
                {
                    var seg = xElement.Elements().Where(d => d.Name.LocalName == "segment").First();

                    // The member count must equal the list length, so a context with extra or
                    // missing members is never reused.
                    if (ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension != null && ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.Count() == seg.Elements().Count())
                    {
                        int counter = 0;

                        foreach (var xmem in seg.Elements())
                        {
                            if ((xmem.Name.LocalName == "typedMember"))
                            {
                                if (xmem.HasElements)
                                {
                                    var dim = ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.ToList()[counter].Split('~')[0];
                                    var mem = ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.ToList()[counter].Split('~')[1].Split('@')[0].Split(':')[1];
                                    if (ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.ToList()[counter].Contains('@'))
                                    {
                                        mem = mem + "@" + ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.ToList()[counter].Split('~')[1].Split('@')[1];
                                    }
                                    // A typed member matches when its dimension attribute equals
                                    // the entry's dimension and "childLocalName@childValue" equals
                                    // "localMember@typedValue". For example, <pfx:M>Party
                                    // A</pfx:M> matches "dim~pfx:M@Party A".
                                    if (((xmem.Attribute("dimension").Value == dim) && (xmem.Elements().First().Name.LocalName + "@" + xmem.Elements().First().Value == mem)))
                                    {
                                        counter = counter + 1;
                                    }
                                }
                            }
                            else if (ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.ToList()[counter] == xmem.Attribute("dimension").Value + "~" + xmem.Value)
                            {
                                counter = counter + 1;
                            }
                        }

                        if (counter == ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.Count())
                        {
                            if (bchk)
                            {
                                StrContextRef = xElement.Attribute("id").Value;
                                break;
                            }
                        }
                    }
                    // A context that has a segment is never also checked for a scenario.
                    continue;
                }

                // Same positional member comparison as the segment branch, applied to contexts
                // that carry dimensions in a scenario.
                if( xElement.Elements().Where(d => d.Name.LocalName == "scenario").Count() > 0)
                {
                    var seg = xElement.Elements().Where(d => d.Name.LocalName == "scenario").First();

                    if (ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension != null && ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.Count() == seg.Elements().Count())
                    {
                        int counter = 0;

                        foreach (var xmem in seg.Elements())
                        {
                            if ((xmem.Name.LocalName == "typedMember"))
                            {
                                if (xmem.HasElements)
                                {
                                    var dim = ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.ToList()[counter].Split('~')[0];
                                    var mem = ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.ToList()[counter].Split('~')[1].Split('@')[0].Split(':')[1];
                                    if (ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.ToList()[counter].Contains('@'))
                                    {
                                        mem = mem+ "@" + ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.ToList()[counter].Split('~')[1].Split('@')[1];
                                    }
                                    if (((xmem.Attribute("dimension").Value == dim) && (xmem.Elements().First().Name.LocalName + "@" + xmem.Elements().First().Value == mem)))
                                    {
                                        counter = counter + 1;
                                    }
                                }
                            }
                            else if (ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.ToList()[counter] == xmem.Attribute("dimension").Value + "~" + xmem.Value)
                            {
                                counter = counter + 1;
                            }
                        }

                        if (counter == ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.Count())
                        {
                            if (bchk)
                            {
                                StrContextRef = xElement.Attribute("id").Value;
                                break;
                            }
                        }
                    }
                }
            }


            // No stored context matched. If the built id is already taken and the fact has
            // dimensions, a suffix is appended so that a new, distinct context is written. For
            // example, a taken "fromto_20230401_20240331_PartyA" gets decimalString plus "1"
            // added, and IntDCCnt moves to 2. Without dimensions, an equal id simply reuses the
            // existing context, because the check further down skips emitting it.
            if (StrContextRef == string.Empty)
            {
                if (ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension!=null && ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.Count()>0 && PropPubLstStrContextIds.Where(d => d == StrVal.ToString()).Count() >0)
                {
                    StrVal.Append(decimalString + IntDCCnt.ToString());
                    IntDCCnt = IntDCCnt + 1;
                }
            }
            else
            {
                // Replaces the whole builder content with the matched context's id.
                StrVal.Replace(StrVal.ToString(), StrContextRef);
            }

            // For linkbase 1, every instant context is named "MainI" and every duration context
            // "MainD", whatever the date. Only the first context of each kind is written; later
            // facts just refer to that id.
            if (ObjPreLnkBase.PropPubIntId == 1)
            {
                if (StrVal.ToString().StartsWith("asof_"))
                {
                    StrVal.Replace(StrVal.ToString(), "MainI");
                }
                else if (StrVal.ToString().StartsWith("fromto_"))
                {
                    StrVal.Replace(StrVal.ToString(), "MainD");
                }
            }
            else if (ObjPreLnkBase.PropPubIntId == 2)
            {
                if (StrVal.ToString().StartsWith("fromto_"))
                {
                    string[] strDimInfo = StrVal.ToString().Split('_');
                    StrVal.Replace(StrVal.ToString(), "D_" + strDimInfo[3].Replace("Domain", string.Empty));
                }
                else if (StrVal.ToString().StartsWith("asof_"))
                {
                    if (ObjXmlNode.PropPubPriEle == "15")
                    {
                        string[] strDimInfo = StrVal.ToString().Split('_');
                        StrVal.Replace(StrVal.ToString(), strDimInfo[2].Replace("Domain", "_PY"));                        
                    }
                    else if (ObjXmlNode.PropPubPriEle == "16")
                    {
                        string[] strDimInfo = StrVal.ToString().Split('_');
                        StrVal.Replace(StrVal.ToString(), strDimInfo[2].Replace("Domain", string.Empty));
                    }
                }
            }

            // Markup is written only for a new id. The entity identifier comes from
            // PropPubStrBankCode.
            if (!PropPubLstStrContextIds.Contains(StrVal.ToString()))
            {
                PropPubLstStrContextIds.Add(StrVal.ToString());
                StrContextPartA.Append("<xbrli:context id='" + StrVal?.ToString() + "'>".Trim() + Environment.NewLine + "<xbrli:entity>" + Environment.NewLine + "<xbrli:identifier scheme='https://www.sebi.gov.in/in-capmkt/ScripCode/" + PropPubStrBankCode + "'>" + PropPubStrBankCode + "</xbrli:identifier>");

                // A fact with no dimension list gets a context with only an entity and a period.
                if (ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension == null)
                {
                    StrContextPartA.Append(Environment.NewLine + "</xbrli:entity>" + Environment.NewLine + (StrContextPartB != null ? StrContextPartB.ToString() : null) + "</xbrli:context>" + Environment.NewLine);
                }
                else
                {
                    // Dimensions go in a segment inside the entity, followed by the period. Typed
                    // entries become typedMember elements wrapping an element named after the
                    // member with the escaped value. Typed entries with no value are skipped.
                    // Explicit entries become explicitMember elements whose text is the domain
                    // member.
                    if (ObjClsTagDetailRef.PropPubBoolIsScenario == false)
                    {
                        if (ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension.Count() > 0)
                        {
                            StrContextPartA.Append("<xbrli:segment>" + Environment.NewLine);

                            foreach (string StrDimDom in ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension)
                            {
                                if (StrDimDom.Contains('@'))
                                {
                                    if (StrDimDom.Split('~')[1].Split('@')[1] != string.Empty)
                                    {
                                        StrContextPartA.Append("<xbrldi:typedMember dimension='" + StrDimDom.Split('~')[0] + "'><" + StrDimDom.Split('~')[1].Split('@')[0] + ">" + ReplaceXmlChars(StrDimDom.Split('~')[1].Split('@')[1]) + "</" + StrDimDom.Split('~')[1].Split('@')[0] + "></xbrldi:typedMember>" + Environment.NewLine);
                                    }
                                }
                                else if (StrDimDom.Split('~')[1] != string.Empty)
                                {
                                    StrContextPartA.Append("<xbrldi:explicitMember dimension='" + StrDimDom.Split('~')[0] + "'>" + StrDimDom.Split('~')[1] + "</xbrldi:explicitMember>" + Environment.NewLine);
                                }
                            }
                            StrContextPartA.Append("</xbrli:segment>" + Environment.NewLine + "</xbrli:entity>" + Environment.NewLine + (StrContextPartB != null ? StrContextPartB.ToString() : null) + "</xbrli:context>" + Environment.NewLine);

                        }
                        else
                        {
                            StrContextPartA.Append("</xbrli:entity>" + Environment.NewLine + (StrContextPartB != null ? StrContextPartB.ToString() : null) + "</xbrli:context>" + Environment.NewLine);
                        }
                    }
                    else if (ObjClsTagDetailRef.PropPubBoolIsScenario)
                    {
                        StrContextPartA.Append(Environment.NewLine + "</xbrli:entity>" + Environment.NewLine);
                        StrContextPartA.Append((StrContextPartB != null ? StrContextPartB.ToString() : null) + "<xbrli:scenario>" + Environment.NewLine);

                        foreach (string StrDimDom in ObjClsTagDetailRef.PropPubLstXmlNodeTagDimension)
                        {
                            if (StrDimDom.Contains('@'))
                            {
                                if (StrDimDom.Split('~')[1].Split('@')[1] != string.Empty)
                                {
                                    StrContextPartA.Append("<xbrldi:typedMember dimension='" + StrDimDom.Split('~')[0] + "'><" + StrDimDom.Split('~')[1].Split('@')[0] + ">" + ReplaceXmlChars(StrDimDom.Split('~')[1].Split('@')[1]) + "</" + StrDimDom.Split('~')[1].Split('@')[0] + "></xbrldi:typedMember>" + Environment.NewLine);
                                }
                            }
                            else if (StrDimDom.Split('~')[1] != string.Empty)
                            {
                                StrContextPartA.Append("<xbrldi:explicitMember dimension='" + StrDimDom.Split('~')[0] + "'>" + StrDimDom.Split('~')[1] + "</xbrldi:explicitMember>" + Environment.NewLine);
                            }
                        }
                        StrContextPartA.Append("</xbrli:scenario>" + Environment.NewLine + "</xbrli:context>" + Environment.NewLine);
                    }
                }
            }

            // Wrapper root that declares the namespace prefixes, so that a single context fragment
            // parses on its own for the reuse search.
            string StrHeader = "<xbrli:xbrl xmlns:in-capmkt='http://www.sebi.gov.in/xbrl/2022-03-31/in-capmkt' xmlns:in-capmkt-roles='http://www.sebi.gov.in/xbrl/RelatedPartyTransactions/2022-03-31/in-capmkt/in-capmkt-ent' xmlns:xbrldt='http://xbrl.org/2005/xbrldt' xmlns:nonnum='http://www.xbrl.org/dtr/type/non-numeric' xmlns:in-capmkt-types='https://www.sebi.gov.in/xbrl/2022-03-31/in-capmkt-types' xmlns:link='http://www.xbrl.org/2003/linkbase' xmlns:net='http://www.xbrl.org/2009/role/net' xmlns:num='http://www.xbrl.org/dtr/type/numeric' xmlns:xlink='http://www.w3.org/1999/xlink' xmlns:iso4217='http://www.xbrl.org/2003/iso4217' xmlns:negated='http://www.xbrl.org/2009/role/negated' xmlns:xbrldi='http://xbrl.org/2006/xbrldi' xmlns:xbrli='http://www.xbrl.org/2003/instance' xmlns:xl='http://www.xbrl.org/2003/XLink'>";
            // Only a newly written context is stored and appended. It goes into the output at
            // once, which places all contexts before the units and facts appended at the end.
            if (StrContextPartA.ToString() != "")
            {
                lstContestRef.Add(XElement.Parse(StrHeader + StrContextPartA.ToString() + "</xbrli:xbrl>"));
                PropPubStrXBRLtags.Append(StrContextPartA);
            }
            
            return StrVal.ToString().Trim();
        }

        /// <summary>
        /// Returns the unit id for a numeric fact and, the first time that id is seen, appends its
        /// unit definition to PropPubStrUnitTags. An empty id defaults to "INR". An id missing from
        /// the loaded unit list throws. A repeated id returns the id but appends nothing new.
        /// </summary>
        private string FunPriCreateUnitTag(ref ClsTagDetails ObjTagDetailsRef, ref ClsUnitScaleDetailsCollection ObjUnitScaleDetailCollRef, string StrUnitId)
        {
            string StrUnitIdRef = string.Empty;
            StringBuilder StrVal = new StringBuilder();

            if (StrUnitId == "")
            {
                StrUnitId = "INR";
            }

            IEnumerable<ClsUnitScaleDetails> UnitScaleDetail = ObjUnitScaleDetailCollRef.PropPubLstUnitScaleDetails.Where(a => a.PropPubUnitsId == StrUnitId);

            if (UnitScaleDetail.Count() > 0)
            {
                if (UnitScaleDetail.First().PropPubUnitsId == StrUnitId)
                {
                    StrUnitIdRef = UnitScaleDetail.First().PropPubUnitsId;

                    if (!PropPubLstStrUnitIds.Contains(StrUnitIdRef))
                    {
                        PropPubLstStrUnitIds.Add(StrUnitIdRef);                        
                        StrVal.Append(Environment.NewLine + "<xbrli:unit id='" + StrUnitIdRef.Trim() + "'>" + Environment.NewLine);
                        // The unit type is compared case-insensitively. "SINGLE" writes one
                        // measure, and "RATIO" writes a divide element with a numerator and a
                        // denominator.
                        if (UnitScaleDetail.First().PropPubUnitType.ToUpper() == "SINGLE")
                        {
                            StrVal.Append("<xbrli:measure>" + UnitScaleDetail.First().PropPubUnitDetail + "</xbrli:measure>" + Environment.NewLine);
                            StrVal.Append("</xbrli:unit>");
                        }
                        else if (UnitScaleDetail.First().PropPubUnitType.ToUpper() == "RATIO")
                        {
                            StrVal.Append("<xbrli:divide> <xbrli:unitNumerator><xbrli:measure>" + UnitScaleDetail.First().PropPubNumerator + "</xbrli:measure></xbrli:unitNumerator>" + Environment.NewLine);
                            StrVal.Append("<xbrli:unitDenominator><xbrli:measure>" + UnitScaleDetail.First().PropPubDenominator + "</xbrli:measure></xbrli:unitDenominator></xbrli:divide>" + Environment.NewLine);
                            StrVal.Append("</xbrli:unit>");
                        }
                    }
                }
            }
            else
            {
                throw new Exception("Unit Id: " + StrUnitId + " does not exists in available unit list.");
            }

            PropPubStrUnitTags.Append(StrVal);

            return StrUnitIdRef;
        }

        /// <summary>
        /// Returns the exponent i, within -10 to 9, for which the value equals 10^i. For example,
        /// "1000" gives "3" and "0.01" gives "-2". "0", or any value that is not such a power,
        /// gives "INF". Non-numeric text throws in Double.Parse.
        /// </summary>
        private string GetDecimals(string objDecimal)
        {
            if (objDecimal != "0")
            {
                for (int i = -10; i < 10; i++)
                {
                    if (Double.Parse(objDecimal.ToString()) == Math.Pow(10, i))
                    {
                        return i.ToString();
                    }
                }
            }
            return "INF";
        }

        /// <summary>
        /// Computes the decimals attribute from the multiplier and the digits after the point in
        /// the entered value. With multiplier "100000" (i = 5) and value "12.5", the result is -5 +
        /// 1 = "-4". A sum of exactly 0 gives "INF", as do a value with no point and a value that
        /// does not parse. A multiplier that is not a power of ten counts as 0, and trailing zeros
        /// after the point are counted.
        /// </summary>
        private string GetDecimals(string objDecimal, string Val)
        {
            int intDecimalVal = 0;

            for (int i = -10; i < 10; i++)
            {
                if (Double.Parse(objDecimal.ToString()) == Math.Pow(10, i))
                {
                    intDecimalVal = -i;
                    break;
                }
            }

            decimal decVal;
            if( decimal.TryParse(Val, out decVal) && Val.Split('.').Count() > 1 )
            {
                if ((intDecimalVal + Val.Split('.')[1].Length)==0)
                {
                    return "INF";
                }
                return (intDecimalVal + Val.Split('.')[1].Length).ToString();
            }
            else
            {
                return "INF";
            }
        }

        /// <summary>
        /// Scales the entered value by the multiplier. For example, "12.5" times "100000" gives
        /// "1250000.0", since the decimal product keeps one fractional digit. With multiplier "0",
        /// or a value that does not parse, the text is returned unchanged. A non-numeric multiplier
        /// throws in Convert.ToDecimal.
        /// </summary>
        private string GetReportedVal(string objDecimal, string Val)
        {
            if (objDecimal != "0")
            {
                decimal decVal;                
                if (decimal.TryParse(Val, out decVal))
                {
                    return (decVal * Convert.ToDecimal(objDecimal)).ToString();
                }
            }

            return Val;
        }

        /// <summary>
        /// Converts a 1-based column number into spreadsheet letters, so 1 gives "A", 26 gives "Z"
        /// and 27 gives "AA". For 28: modulo 1 gives 'B', the dividend becomes 1, then modulo 0
        /// gives 'A', so the result is "AB". Zero or a negative number gives an empty string.
        /// </summary>
        private string GetColumnForExcel(int columnNumber)
        {
            int dividend = columnNumber;
            string columnName = string.Empty;
            int modulo;

            while (dividend > 0)
            {
                modulo = (dividend - 1) % 26;
                char chrCap = Convert.ToChar(65 + modulo);
                columnName = chrCap + columnName;
                dividend = (int)((dividend - modulo) / 26);
            }

            return columnName;
        }

        /// <summary>
        /// Rebuilds a formula from tilde-separated pieces. A piece "text{n" becomes the text (with
        /// '}' removed) plus the column letters for n, and a piece without '{' is kept minus its
        /// '}'. For example, "{1~+{3" gives "A+C". The text after '{' must be only the number, or
        /// int.Parse throws.
        /// </summary>
        private string GetExcelFormula(string StrFormula)
        {
            StringBuilder StrVal = new StringBuilder();
            string[] StrParts;
            foreach (string item in StrFormula.Split('~'))
            {
                StrParts = item.Split('{');
                if (StrParts.Count() > 1)
                {
                    StrVal.Append(StrParts[0].Replace("}", "") + GetColumnForExcel(int.Parse(StrParts[1])));
                }
                else
                {
                    StrVal.Append(item.Replace("}", ""));
                }
            }
            return StrVal.ToString();
        }

        /// <summary>
        /// Only April to September dates are handled. The id prefix spans 1 October of the as-of
        /// year to 31 March of the next year, and any context or fact whose id or contextRef starts with that prefix is
        /// removed, along with everything inside it.
        /// </summary>
        public void Remove2ndHalfYrlyElements(string fileName)
        {
            //if March then we don't need to add the data
            if (PropPubDTAsOfDate.Month < 10)
            {
                if (PropPubDTAsOfDate.Month > 3)
                {
                    // For an as-of date of 2023-06-30, the prefix is "fromto_20231001_20240331".
                    // StartsWith also catches dimensional ids built on that prefix, but not
                    // contexts renamed to fixed ids such as "MainD".
                    DateTime startDate = new DateTime(PropPubDTAsOfDate.Year, 10, 1);
                    DateTime endDate = new DateTime(PropPubDTAsOfDate.Year + 1, 3, 31);
                    string context2ndHalfYearly = "fromto_" + startDate.ToString("yyyyMMdd") + "_" + endDate.ToString("yyyyMMdd");

                    XDocument xDoc = XDocument.Load(fileName);

                    // Reads the id attribute of every element named context, so a context without
                    // an id would throw here.
                    xDoc.Descendants().Where(context => context.Name.LocalName.Equals("context") && context.Attribute("id").Value.StartsWith(context2ndHalfYearly)).Remove();

                    xDoc.Descendants().Where(context => context.Attribute("contextRef") != null && context.Attribute("contextRef").Value.StartsWith(context2ndHalfYearly)).Remove();

                    // Overwrites the input file in place.
                    xDoc.Save(fileName);
                }
            }
        }

        /// <summary>
        /// Regenerates the staging XML from the file at the given path without its groups, then
        /// builds the document from it.
        /// </summary>
        public void FunPubCreateInstanceDoc(String inputFilePath)
        {
            ClsStaging objStag = new ClsStaging();
            XDocument XmlInsideBody = objStag.FunPubReGenerateStagingXmlWithoutGroups(inputFilePath);
            FunPubCreateInstanceDoc(XmlInsideBody);
        }

        /// <summary>
        /// Keeps only letters and digits, using Unicode rules. For example, "A B-1" gives "AB1".
        /// </summary>
        private string GetStringWithoutSpacelChar(string StrVal)
        {
            return new String(StrVal.Where(c => char.IsLetterOrDigit(c)).ToArray());
        }

        /// <summary>
        /// Main builder. For each linkbase of the return it turns staging values into facts, using
        /// one of two shapes: column-mapped tables, where each data row yields facts for several
        /// mapped cells, or single values looked up by code. It raises an error if no linkbase had
        /// data or none was mapped.
        /// </summary>
        public void FunPubCreateInstanceDoc(XDocument XDocInputXml)
        {
            List<string> lstCheckMemberInXBRL = new List<string>();
                        
            ClsPreLnkBase objClsPreLnkBase = new ClsPreLnkBase();

            // Linkbases are processed in the order this returns, and that order sets the order of
            // facts and contexts in the output.
            IEnumerable<ClsPreLnkBase> IEnPreLnkBases = objClsPreLnkBase.FunPubSelectByReturnId(PropPubStrReturnId);

            // Only the element and unit builders are reset here. PropPubStrXBRLtags, the id lists,
            // the stored contexts and the footnote text keep whatever earlier calls added.
            PropPubStrElementTags = new StringBuilder();

            PropPubStrUnitTags = new StringBuilder();

            ClsUnitScaleDetailsCollection ObjUnitScaleDetailColl = new ClsUnitScaleDetailsCollection();

            // Unit definitions are loaded once and shared by every FunPriCreateUnitTag call for
            // this document.
            ObjUnitScaleDetailColl.FunPubFillUnitDetails();

            PropPubStrXBRLtags.Append("<?xml version='1.0' encoding='UTF-8' ?>" + Environment.NewLine + "<xbrli:xbrl " + PropPubStrInstanceNameSpace + Environment.NewLine + " " + PropPubStrTaxonomyNameSpace + ">" + Environment.NewLine + "<link:schemaRef xlink:type='simple' xlink:href='" + PropPubStrSchemaRef + "' />" + Environment.NewLine);

            // Counts of linkbases skipped for lack of staging rows and for lack of mappings. The
            // end of the method compares them with the total number of linkbases.
            int nEmptyReportingDate = 0;
            int nLinkbaseUnMapped = 0;
            
            foreach (ClsPreLnkBase ObjPreLinkBase in IEnPreLnkBases)
            {               
                IEnumerable<ClsPriEles> IEnTagPriEles = new ClsPriEles().FunPubSelectByPreLnkBaseRoleURI(PropPubStrReturnId, ObjPreLinkBase.PropPubStrRoleURI);

                IEnumerable<ClsDimDoms> IEnTagDimDoms = new ClsDimDoms().FunPubSelectByPreLnkBaseRoleURI(PropPubStrReturnId, ObjPreLinkBase.PropPubStrRoleURI);

                // Column-mapped linkbases hold tabular data; the other branch treats each mapping
                // as a single value found by its code.
                if (ObjPreLinkBase.PropPubBoolIsClmnMap)
                {
                    IEnumerable<ClsMappingEle> IEnXmlNodeVals = new ClsMappingEle().FunPubSelectByPreLnkId(PropPubStrReturnId, ObjPreLinkBase.PropPubStrRoleURI); ;
                    DataTable IEnStgClmnVals = new ClsStaging().FunPubSelectStagClmnByPreLnkBaseId(XDocInputXml, ObjPreLinkBase.PropPubIntId, PropPubDTAsOfDate);

                    // The missing-data test runs first, so a linkbase with neither data nor
                    // mappings counts only as empty.
                    if (IEnStgClmnVals == null || IEnStgClmnVals.Rows.Count == 0)
                    {
                        nEmptyReportingDate++;
                        continue;
                    }

                    if (IEnXmlNodeVals == null || IEnXmlNodeVals.Count() == 0)
                    {
                        nLinkbaseUnMapped++;
                        continue;
                    }

                    IEnumerable<ClsMappingEle> IEnDBMapTypedClmns = null;

                    List<ClsMappingEle> lstMapTypedClmns = new List<ClsMappingEle>();

                    IEnumerable<ClsMappingEle> IEnXmlNodeVertical = null;

                    IEnumerable<ClsMappingEle> IEnXmlNodeHorizontal = null;

                    // Splits the mappings on whether their cell starts with "1~".
                    // PropPubBoolIsPriEleVert decides which side becomes the vertical set that
                    // supplies values and which becomes the horizontal set matched against each
                    // row's Code.
                    if (ObjPreLinkBase.PropPubBoolIsPriEleVert)
                    {
                        IEnXmlNodeVertical = IEnXmlNodeVals.Where(a => a.PropPubStrCell.StartsWith("1~"));
                        IEnXmlNodeHorizontal = IEnXmlNodeVals.Where(a => !a.PropPubStrCell.StartsWith("1~"));
                    }
                    else
                    {
                        IEnXmlNodeVertical = IEnXmlNodeVals.Where(a => !a.PropPubStrCell.StartsWith("1~"));
                        IEnXmlNodeHorizontal = IEnXmlNodeVals.Where(a => a.PropPubStrCell.StartsWith("1~"));
                    }

                    // Collects the vertical mappings that point at a domain of a typed dimension.
                    // Those columns supply typed member values rather than facts. A mapping is
                    // added once per matching domain, so it can appear more than once.
                    foreach(var objXmlNodeVertical in IEnXmlNodeVertical)
                    {
                        if (objXmlNodeVertical.PropPubLstDimDoms != null && objXmlNodeVertical.PropPubLstDimDoms.Count()>0)
                        {
                            foreach(string objLstDimDom in objXmlNodeVertical.PropPubLstDimDoms)
                            {
                                foreach(var tagDimDom in IEnTagDimDoms)
                                {
                                    if (tagDimDom.PropPubBoolIsTypeDim)
                                    {
                                        foreach(var doms in tagDimDom.PropPubLstDoms)
                                        {
                                            if(doms.PropPubIntId.ToString()== objLstDimDom)
                                            {
                                                lstMapTypedClmns.Add(objXmlNodeVertical);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    IEnDBMapTypedClmns = lstMapTypedClmns.AsEnumerable();

                    bool bChkFirstRow = false;

                    // The flag is set again for every row, so the first cell in each row that
                    // reaches the dimension region builds lstDimDomWithOrder from that row. Later
                    // cells in the same row reuse that list.
                    foreach (DataRow Dr in IEnStgClmnVals.Rows)
                    {
                        bChkFirstRow = true;
                        List<string> lstDimDom = new List<string>();

                        List<ClsDimDomOrder> lstDimDomWithOrder = new List<ClsDimDomOrder>();

                        #region Generating Horizontol Headers i.e. Having code prepopulated from the staging doc
                        IEnumerable<ClsMappingEle> IEnXmlNodes2Fill = IEnXmlNodeHorizontal;

                        // Vertical mappings that are not typed-member columns and have an empty
                        // PropPubStrDim; each can produce one fact per row.
                        foreach (ClsMappingEle objXmlNodeRow in IEnXmlNodeVertical.Where(a => IEnDBMapTypedClmns.Where(b => b.PropPubStrCell == a.PropPubStrCell).Count() == 0).Where(a => a.PropPubStrDim == string.Empty))
                        {
                            ClsTagDetails objTagDetails = new ClsTagDetails();

                            string[] StrCell = objXmlNodeRow.PropPubStrCell.Split('~');

                            if (objXmlNodeRow.PropPubStrCode != null && objXmlNodeRow.PropPubStrCode != string.Empty)
                            {
                                // A cell yields a fact only when the staging table has a column
                                // named after the mapping's code.
                                if(Dr.Table.Columns.Contains(objXmlNodeRow.PropPubStrCode))
                                {
                                    int intDecimal = 0;
                                    IEnumerable<ClsMappingEle> ObjCellMap = null;
                                    // When horizontal mappings exist, the row's Code must match
                                    // one of them or the cell is skipped. The first match then
                                    // supplies the primary element and its attributes in place of
                                    // the vertical mapping.
                                    if (IEnXmlNodes2Fill != null && IEnXmlNodes2Fill.Count() > 0)
                                    {
                                        ObjCellMap = IEnXmlNodes2Fill.Where(a => a.PropPubStrCode == Dr["Code"].ToString());

                                        if (ObjCellMap == null || ObjCellMap.Count() == 0)
                                        {
                                            continue;
                                        }
                                    }

                                    string StrVal = string.Empty;
                                    objTagDetails.PropPubStrValue = Dr[objXmlNodeRow.PropPubStrCode].ToString();
                                    // An empty cell value produces no fact and no context.
                                    if(objTagDetails.PropPubStrValue != null && objTagDetails.PropPubStrValue != string.Empty)
                                    {
                                        #region Adding More Dim and Onlly for the 1st row we need to add the Typed members and we have them in memory (IEnDBMapTypedClmns)
                                        if (bChkFirstRow)
                                        {
                                            foreach (ClsMappingEle objTmpClmnMapEle in IEnDBMapTypedClmns)
                                            {
                                                foreach (string StrTmpDimDom in objTmpClmnMapEle.PropPubLstDimDoms)
                                                {
                                                    // Each typed column's value in this row becomes the
                                                    // typed member text placed after '@'.
                                                    GetDimDomFromIds(objTmpClmnMapEle, IEnTagDimDoms, StrTmpDimDom, Dr[objTmpClmnMapEle.PropPubStrCode].ToString(), ref lstDimDomWithOrder);
                                                }
                                            }

                                            if (objXmlNodeRow.PropPubLstDimDoms.Count() > 0)
                                            {
                                                foreach (var dimDomId in objXmlNodeRow.PropPubLstDimDoms)
                                                {
                                                    GetDimDomFromIds(objXmlNodeRow, IEnTagDimDoms, dimDomId, string.Empty, ref lstDimDomWithOrder);
                                                }
                                            }

                                            //Checking For the Ele Dim Dom
                                            if (ObjCellMap != null && ObjCellMap.Count() > 0 && ObjCellMap.First().PropPubLstDimDoms != null)
                                            {
                                                foreach (string StrObjEleDimDomId in ObjCellMap.First().PropPubLstDimDoms)
                                                {
                                                    GetDimDomFromIds(ObjCellMap.First(), IEnTagDimDoms, StrObjEleDimDomId, string.Empty, ref lstDimDomWithOrder);
                                                }
                                            }

                            
                                            bChkFirstRow = false;
                                        }
                                        #endregion

                                        // Sorts by the mappings' order number; ties keep the order
                                        // in which they were added. This order becomes the member
                                        // order in the context id and markup, and
                                        // FunPriCreateContext matches members by position, so it
                                        // must stay stable.
                                        List<string> LstDimDom1 = lstDimDomWithOrder.OrderBy(c => c.PropPubIntOrderId).Select(d => d.PropPubStrDimDom).ToList();

                                        string srtDataType = string.Empty;

                                        if (ObjCellMap != null && ObjCellMap.Count() > 0 && ObjCellMap.First().PropPubPriEle != string.Empty)
                                        {
                                            // First throws if no primary element has the mapped
                                            // id.
                                            objTagDetails.PropPubLstXmlNodeTagPrimary = IEnTagPriEles.Where(a => a.PropPubIntId.ToString() == ObjCellMap.First().PropPubPriEle).First().PropPubStrPri;

                                            objTagDetails.PropPubIntMultiplier = ObjCellMap.First().PropPubIntMultiplier;

                                            objTagDetails.PropPubBoolIsScenario = ObjPreLinkBase.PropPubBoolIsScenario;

                                            objTagDetails.PropPubLstXmlNodeTagDimension = LstDimDom1;

                                            objTagDetails.PropPubStrDataType = ObjCellMap.First().PropPubStrDataType;

                                            objTagDetails.PropPubStrPeriodType = ObjCellMap.First().PropPubStrPeriodType;

                                            ClsCommon objCommon = new ClsCommon();
                                            
                                            // FunPriCreateContext reads the From and To dates from
                                            // objTagDetails, so this call, which receives it by
                                            // ref, must come first.
                                            objCommon.FunPriGetDate(ref objTagDetails, ObjCellMap.First(), PropPubDTAsOfDate);

                                            objTagDetails.PropPubObjContextRef = FunPriCreateContext(ref objTagDetails, objXmlNodeRow, ObjPreLinkBase);
                                                
                                            // The unit comes from a row column when the mapping
                                            // names one; otherwise it is the mapping's fixed unit
                                            // id.
                                            StrVal = ObjCellMap.First().PropPubStrClmnUnitId != string.Empty ? Dr[ObjCellMap.First().PropPubStrClmnUnitId].ToString() : ObjCellMap.First().PropPubStrUnitId;
                                        }
                                        else
                                        {
                                            // With no horizontal match, the vertical mapping's own
                                            // primary element is used, and cells without one are
                                            // skipped.
                                            if(objXmlNodeRow.PropPubPriEle == null || objXmlNodeRow.PropPubPriEle == string.Empty)
                                            {
                                                continue;
                                            }
                                            objTagDetails.PropPubLstXmlNodeTagPrimary = IEnTagPriEles.Where(a => a.PropPubIntId.ToString() == objXmlNodeRow.PropPubPriEle).First().PropPubStrPri;
                                            objTagDetails.PropPubIntMultiplier = objXmlNodeRow.PropPubIntMultiplier;
                                            objTagDetails.PropPubBoolIsScenario = ObjPreLinkBase.PropPubBoolIsScenario;
                                            objTagDetails.PropPubLstXmlNodeTagDimension = LstDimDom1;
                                            objTagDetails.PropPubStrDataType = objXmlNodeRow.PropPubStrDataType;
                                            objTagDetails.PropPubStrPeriodType = objXmlNodeRow.PropPubStrPeriodType;
                                            ClsCommon objCommon = new ClsCommon();

                                            objCommon.FunPriGetDate(ref objTagDetails, objXmlNodeRow, PropPubDTAsOfDate);

                                            objTagDetails.PropPubObjContextRef = FunPriCreateContext(ref objTagDetails, objXmlNodeRow, ObjPreLinkBase);

                                            StrVal = objXmlNodeRow.PropPubStrClmnUnitId != string.Empty ? Dr[objXmlNodeRow.PropPubStrClmnUnitId].ToString() : objXmlNodeRow.PropPubStrUnitId;
                                        }

                                        // Non-numeric types get no unitRef or decimals. The
                                        // value's "…" is replaced by three dots, and the value is
                                        // trimmed and escaped.
                                        if (objTagDetails.PropPubStrDataType == "stringItemType" || objTagDetails.PropPubStrDataType == "dateItemType" || objTagDetails.PropPubStrDataType== "dateTimeItemType" || objTagDetails.PropPubStrDataType == "booleanItemType")
                                        {
                                            objTagDetails.PropPubStrValue = objTagDetails.PropPubStrValue.Replace("…", "...");
                                            srtDataType = "<" + objTagDetails.PropPubLstXmlNodeTagPrimary + " contextRef='" + objTagDetails.PropPubObjContextRef?.ToString() + "'>" + ReplaceXmlChars(objTagDetails.PropPubStrValue.Trim()) + "</" + objTagDetails.PropPubLstXmlNodeTagPrimary + ">" + Environment.NewLine;
                                        }
                                        else
                                        {
                                            objTagDetails.PropPubStrUnitref = FunPriCreateUnitTag(ref objTagDetails, ref ObjUnitScaleDetailColl, StrVal);

                                            // The footnote id is spliced inside the decimals
                                            // quote, producing "decimals='-4' id='x'" when
                                            // PropPubObjFNIdRef is set. The element text is the
                                            // value after scaling by the multiplier.
                                            srtDataType = "<" + objTagDetails.PropPubLstXmlNodeTagPrimary + " contextRef='" + objTagDetails.PropPubObjContextRef?.ToString() + "' unitRef='" + objTagDetails.PropPubStrUnitref + "' decimals='" + GetDecimals(objTagDetails.PropPubIntMultiplier, objTagDetails.PropPubStrValue) + (objTagDetails.PropPubObjFNIdRef != null && objTagDetails.PropPubObjFNIdRef != string.Empty ? "' id='" + objTagDetails.PropPubObjFNIdRef : string.Empty)  + "'>" + GetReportedVal(objTagDetails.PropPubIntMultiplier, objTagDetails.PropPubStrValue) + "</" + objTagDetails.PropPubLstXmlNodeTagPrimary + ">" + Environment.NewLine;
                                        }

                                        PropPubStrElementTags.Append(srtDataType);

                                        intDecimal = intDecimal + 1;
                                    }
                                }
                            }
                        }
                        #endregion
                    }                    
                }
                else
                {
                    // Single-value linkbases: each mapping is filled from the staging row whose
                    // Code equals the mapping's code.
                    IEnumerable<ClsMappingEle> IEnXmlNodeVals = new ClsMappingEle().FunPubSelectByPreLnkId(PropPubStrReturnId, ObjPreLinkBase.PropPubStrRoleURI); ;
                    DataTable IEnStgClmnVals = new ClsStaging().FunPubSelectStagClmnByPreLnkBaseId(XDocInputXml, ObjPreLinkBase.PropPubIntId, PropPubDTAsOfDate);

                    if (IEnStgClmnVals == null || IEnStgClmnVals.Rows.Count == 0)
                    {
                        nEmptyReportingDate++;
                        continue;
                    }

                    if (IEnXmlNodeVals == null || IEnXmlNodeVals.Count() == 0)
                    {
                        nLinkbaseUnMapped++;
                        continue;
                    }

                    foreach (ClsMappingEle ObjXmlNodeRow in IEnXmlNodeVals)
                    {
                        #region Vertical Elements

                        ClsTagDetails ObjClsTagDetails = new ClsTagDetails();

                        if (ObjXmlNodeRow.PropPubStrCode != null && ObjXmlNodeRow.PropPubStrCode != string.Empty)
                        {                               
                            IEnumerable<DataRow> IEnTagValues = IEnStgClmnVals.Rows.Cast<DataRow>().Where(dr => dr["Code"].ToString() == ObjXmlNodeRow.PropPubStrCode);

                            // More than one row with the same code throws. No row leaves the value
                            // null, which the next check handles.
                            if (IEnTagValues.Count() > 1)
                            {
                                throw new Exception("Staging Code '" + ObjXmlNodeRow.PropPubStrCode + "' can not have more than 1 values!");
                            }
                            else if (IEnTagValues.Count() == 1)
                            {
                                ObjClsTagDetails.PropPubStrValue = IEnTagValues.First()["Value"].ToString();
                            }                           
                        }

                        string srtDataType = string.Empty;

                        // A mapping with no value is skipped unless it has a formula, in which
                        // case a "0" fact is written. The formula itself is not evaluated here.
                        if (ObjClsTagDetails.PropPubStrValue == null || ObjClsTagDetails.PropPubStrValue==string.Empty)
                        {
                            if (ObjXmlNodeRow.PropPubStrFormula == null || ObjXmlNodeRow.PropPubStrFormula == string.Empty)
                            {
                                continue;
                            }
                            else
                            {
                                ObjClsTagDetails.PropPubStrValue = "0";
                            }
                        }

                        if (ObjClsTagDetails.PropPubStrValue.Trim() != "")
                        {
                            // First throws if no primary element has the mapped id.
                            ObjClsTagDetails.PropPubLstXmlNodeTagPrimary = IEnTagPriEles.Where(a => a.PropPubIntId.ToString() == ObjXmlNodeRow.PropPubPriEle).First().PropPubStrPri;

                            ObjClsTagDetails.PropPubIntMultiplier = ObjXmlNodeRow.PropPubIntMultiplier;

                            ObjClsTagDetails.PropPubBoolIsScenario = ObjPreLinkBase.PropPubBoolIsScenario;

                            // Dimension entries here are plain "dim~domain" strings, with no typed
                            // value and no ordering. With no dimension ids the list stays null, so
                            // the context gets no segment.
                            if (ObjXmlNodeRow.PropPubLstDimDoms.Count() > 0)
                            {
                                List<string> lstDimDoms = new List<string>();
                                foreach (string strDimDom in ObjXmlNodeRow.PropPubLstDimDoms)
                                {
                                    foreach (ClsDimDoms objDimDoms in IEnTagDimDoms)
                                    {
                                        foreach (ClsDoms objDoms in objDimDoms.PropPubLstDoms)
                                        {
                                            if (objDoms.PropPubIntId.ToString() == strDimDom)
                                            {
                                                lstDimDoms.Add(objDimDoms.PropPubStrDim + "~" + objDoms.PropPubStrDom);
                                            }
                                        }
                                    }
                                }

                                ObjClsTagDetails.PropPubLstXmlNodeTagDimension = lstDimDoms.AsEnumerable();
                            }

                            ObjClsTagDetails.PropPubStrDataType = ObjXmlNodeRow.PropPubStrDataType;

                            ObjClsTagDetails.PropPubStrPeriodType = ObjXmlNodeRow.PropPubStrPeriodType;

                            ClsCommon objCommon = new ClsCommon();

                            objCommon.FunPriGetDate(ref ObjClsTagDetails, ObjXmlNodeRow, PropPubDTAsOfDate);

                            ObjClsTagDetails.PropPubObjContextRef = FunPriCreateContext(ref ObjClsTagDetails, ObjXmlNodeRow, ObjPreLinkBase);

                            if (ObjClsTagDetails.PropPubStrDataType == "stringItemType" || ObjClsTagDetails.PropPubStrDataType == "dateItemType" || ObjClsTagDetails.PropPubStrDataType=="dateTimeItemType" || ObjClsTagDetails.PropPubStrDataType == "booleanItemType")
                            {
                                srtDataType = "<" + ObjClsTagDetails.PropPubLstXmlNodeTagPrimary + " contextRef='" + ObjClsTagDetails.PropPubObjContextRef?.ToString() + "'>" + ReplaceXmlChars(ObjClsTagDetails.PropPubStrValue.Trim()) + "</" + ObjClsTagDetails.PropPubLstXmlNodeTagPrimary + ">" + Environment.NewLine;
                            }
                            else
                            {
                                // The mapping's unit id is passed as is; an empty one becomes
                                // "INR" inside FunPriCreateUnitTag.
                                ObjClsTagDetails.PropPubStrUnitref = FunPriCreateUnitTag(ref ObjClsTagDetails, ref ObjUnitScaleDetailColl, ObjXmlNodeRow.PropPubStrUnitId);

                                srtDataType = "<" + ObjClsTagDetails.PropPubLstXmlNodeTagPrimary + " contextRef='" + ObjClsTagDetails.PropPubObjContextRef?.ToString() + "' unitRef='" + ObjClsTagDetails.PropPubStrUnitref + "' decimals='" + GetDecimals(ObjClsTagDetails.PropPubIntMultiplier, ObjClsTagDetails.PropPubStrValue) + (ObjClsTagDetails.PropPubObjFNIdRef != null && ObjClsTagDetails.PropPubObjFNIdRef != string.Empty ? "' id='" + ObjClsTagDetails.PropPubObjFNIdRef : string.Empty) + "'>" + GetReportedVal(ObjClsTagDetails.PropPubIntMultiplier, ObjClsTagDetails.PropPubStrValue) + "</" + ObjClsTagDetails.PropPubLstXmlNodeTagPrimary + ">" + Environment.NewLine;
                            }

                            PropPubStrElementTags.Append(srtDataType);
                        }
                        #endregion
                    }
                }                
            }

            // These checks run after every linkbase has been processed, so contexts may already be
            // in PropPubStrXBRLtags when they throw. A return with no linkbases makes both counts
            // equal zero and raises the first error.
            if (nEmptyReportingDate == IEnPreLnkBases.Count())
            {
                throw new Exception("Data Repository blank for selected Reporting Date!");
            }
            else if (nLinkbaseUnMapped == IEnPreLnkBases.Count())
            {
                throw new Exception("None of the presentation linkbases are mapped!");
            }

            // Completes the document: units, then facts, then the footnote link if any footnotes
            // exist, then the closing root tag.
            PropPubStrXBRLtags.Append(PropPubStrUnitTags.ToString() + 
                PropPubStrElementTags.ToString() + 
                (PropPubStrFootnoteTags.ToString() != null && PropPubStrFootnoteTags.ToString() != string.Empty ? "<link:footnoteLink xlink:type=\"extended\" xlink:role=\"http://www.xbrl.org/2003/role/link\">" + Environment.NewLine + PropPubStrFootnoteTags.ToString() + Environment.NewLine + "</link:footnoteLink>" + Environment.NewLine : string.Empty) + "</xbrli:xbrl>");            
        }

        /// <summary>
        /// Returns the base attribute of the restriction under the complexType named elementTag,
        /// searching a types schema file in the return's taxonomy folder. The result is empty if
        /// the file is missing or any exception is swallowed, and null if the file exists but no
        /// complexType matches.
        /// </summary>
        public string FunPubGetBaseType(string elementTag)
        {
            string baseType = string.Empty;
            try
            {
                // The folder path is built from two config values, the return id and "\Taxonomy\",
                // so the config values must end with a separator as needed.
                string TaxonomyFolderFilePath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath")+ PropPubStrReturnId.ToString() + "\\Taxonomy\\";
                

                string langFileFullPath = string.Empty;

                StrFilePath(TaxonomyFolderFilePath, ref langFileFullPath, "in-rbi-rep-types.xsd");

                if (File.Exists(langFileFullPath))
                {
                    // The restriction is looked for only among grandchildren of the complexType. A
                    // complexType without a name attribute throws, and the catch turns that into
                    // an empty result.
                    baseType = XDocument.Load(langFileFullPath).Descendants().Where(tag=>tag.Name.LocalName.Equals("complexType") && tag.Attribute("name").Value==elementTag).Elements().Elements().Where(
                     tag => tag.Name.LocalName.Equals("restriction")
                             && tag.Attribute("base") != null).Select(att => att.Attribute("base").Value).FirstOrDefault();
                }
            }
            catch (Exception)
            {
            }

            return baseType;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Adds one ordered entry for every dimension that owns a domain with the given id. Typed
        /// dimensions give "dim~domain@TypeMember" and explicit ones give "dim~domain". When called
        /// with an empty TypeMember, a typed entry ends in '@', and FunPriCreateContext leaves it
        /// out of both the id and the markup.
        /// </summary>
        private void GetDimDomFromIds(ClsMappingEle ObjClsMappingEle, IEnumerable<ClsDimDoms> ObjDimDoms, string DomId, string TypeMember, ref List<ClsDimDomOrder> ltDimDom)
        {
            foreach (ClsDimDoms objTagDimDom in ObjDimDoms)
            {
                foreach (ClsDoms objTagDom in objTagDimDom.PropPubLstDoms)
                {
                    if (objTagDom.PropPubIntId.ToString() == DomId)
                    {
                        if (objTagDimDom.PropPubBoolIsTypeDim)
                        {
                            // The order comes from the mapping, not the dimension, so all entries
                            // from one mapping share a sort key.
                            ltDimDom.Add(new ClsDimDomOrder(ObjClsMappingEle.PropPubIntOrder, objTagDimDom.PropPubStrDim + "~" + objTagDom.PropPubStrDom + "@" + TypeMember));
                        }
                        else
                        {
                            ltDimDom.Add(new ClsDimDomOrder(ObjClsMappingEle.PropPubIntOrder, objTagDimDom.PropPubStrDim + "~" + objTagDom.PropPubStrDom));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches sDir and all its subdirectories for a file whose path ends with StrFileName and
        /// stores the match in sFullPath. The break stops at the first match in a directory, but
        /// matches in subdirectories, searched afterwards, overwrite it, so the last match visited
        /// wins. A missing directory throws.
        /// </summary>
        public void StrFilePath(string sDir, ref string sFullPath,string StrFileName)
        {           
            foreach (string f in Directory.GetFiles(sDir))
            {
                if(f.EndsWith(StrFileName))
                {
                    sFullPath = f;
                    break;
                }
            }

            foreach (string d in Directory.GetDirectories(sDir))
            {
                StrFilePath(d, ref sFullPath, StrFileName);
            }
        }

        /// <summary>
        /// Pairs a dimension entry with its mapping's order so the entries can be sorted before
        /// they are placed in a context.
        /// </summary>
        private class ClsDimDomOrder
        {
            public int PropPubIntOrderId { get; set; }

            public string PropPubStrDimDom { get; set; }

            public ClsDimDomOrder(int iOrder, string sDimDom)
            {
                PropPubIntOrderId = iOrder;
                PropPubStrDimDom = sDimDom;
            }
        }

        #endregion
    }
}
