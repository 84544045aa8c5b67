/*
 * Removes duplicate facts from an XML instance file in place. The public entry point locks on the
 * file path, loads the document and gathers repeated context and unit ids into a list. It then
 * groups every child of the root that has a contextRef by local name, contextRef and unitRef, and
 * keeps one rebuilt element per group. The other group members, and footnoteLink children that
 * point at their ids, go to a separate DuplicatesEle_ file beside the instance. The rest of the
 * file holds an element comparer, a namespace lookup, an id-part matcher and an error-log writer.
 */
using System.Diagnostics.Metrics;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using CommonClass;

namespace WelmeTro.Models
{
    /// <summary>
    /// Treats two elements as equal when their local names and contextRef values match, ignoring
    /// namespace, unitRef and content. An element without a contextRef attribute throws a
    /// NullReferenceException in both methods.
    /// </summary>
    public class Comparer : IEqualityComparer<XElement>
    {
        public bool Equals(XElement x, XElement y)
        {
            return x.Name.LocalName == y.Name.LocalName
                && x.Attribute("contextRef").Value == y.Attribute("contextRef").Value;
        }

        /// <summary>
        /// Hashes the same two pieces that Equals compares, so equal elements always get equal
        /// hashes. Concatenating the strings lets "ab"+"c" and "a"+"bc" collide, but Equals still
        /// tells them apart.
        /// </summary>
        public int GetHashCode(XElement obj)
        {
            return (obj.Name.LocalName + obj.Attribute("contextRef").Value).GetHashCode();
        }
    }
    public class ClsInstanceValidate
    {
        /// <summary>
        /// Returns true whenever no exception occurs, including when the path is empty or the file
        /// does not exist, in which case nothing is read or written. When duplicates are found,
        /// both the instance file and the DuplicatesEle_ file are written.
        /// </summary>
        public static bool FunPubValidInstanceForDuplicate(string InstanceFilePath)
        {
            System.Threading.Mutex mutex = null;
            try
            {
                // The mutex is keyed by the file path and released in the finally block. This
                // means a failure anywhere below, including in loading or saving, still releases
                // it.
                mutex = CommonClass.ParallalOperations.AcquireMutex(InstanceFilePath);
                #region Check For Redundancy (Context and Unit)
                // Collects duplicate context and unit ids from both the helper calls and the
                // grouping loops below.
                List<errorDetails> errorList = new List<errorDetails>();

                if (string.IsNullOrEmpty(InstanceFilePath) == false)
                {
                    if (System.IO.File.Exists(InstanceFilePath))
                    {
                        XDocument InstanceDoc = XDocument.Load(InstanceFilePath);
                        FunCheckForDuplicate("context", "id", InstanceDoc, InstanceFilePath, ref errorList);
                        FunCheckForDuplicate("unit", "id", InstanceDoc, InstanceFilePath, ref errorList);

                        var root = InstanceDoc.Root;

                        // Groups contexts by id and records one entry for each id that occurs more
                        // than once. Three contexts with id c1 add a single entry for c1. A
                        // context without an id attribute throws here.
                        foreach (var item in root.Elements().Where(a => a.Name.LocalName.Equals("context")).GroupBy(Ele => new { Ele.Attribute("id").Value }).Where(Ele1 => Ele1.Count() > 1).Select(Ele2 => Ele2.First()))
                        {
                            errorList.Add(new errorDetails
                            {
                                ElementName = item.Name.LocalName,
                                contextRef = item.Attribute("id").Value,
                            });
                        }

                        foreach (var item in root.Elements().Where(a => a.Name.LocalName.Equals("unit")).GroupBy(Ele => new { Ele.Attribute("id").Value }).Where(Ele1 => Ele1.Count() > 1).Select(Ele2 => Ele2.First()))
                        {
                            errorList.Add(new errorDetails
                            {
                                ElementName = item.Name.LocalName,
                                contextRef = item.Attribute("id").Value,
                            });
                        }

                        // This query is lazy. It is enumerated again by the grouping below and by
                        // the Remove call further down, and each time it reflects the root's
                        // children at that moment.
                        var AllElements = root.Elements().Where(a => a.Attribute("contextRef") != null);

                        // Projects each fact into its namespace, local name, contextRef, unitRef,
                        // decimals, text value and id, with missing attributes as empty strings.
                        // Facts are grouped without their namespace. Only these four attributes
                        // and the concatenated text are carried into the rebuilt elements, so any
                        // other attributes and child elements are not kept.
                        var groups = AllElements.Select(a => new { Prefix = a.GetPrefixOfNamespace(a.Name.Namespace), NS = a.Name.Namespace, PriEle = a.Name.LocalName, CRef = a.Attribute("contextRef").Value, URef = (a.Attribute("unitRef") != null) ? a.Attribute("unitRef").Value : string.Empty, Decimals = (a.Attribute("decimals") != null) ? a.Attribute("decimals").Value : string.Empty, Val = a.Value, Id = (a.Attribute("id") != null) ? a.Attribute("id").Value : string.Empty }).GroupBy(a => new { a.PriEle, a.CRef, a.URef });

                        // Facts chosen to stay in the instance, one per group.
                        List<XElement> LstHavingId = new List<XElement>();

                        // Facts moved to the duplicates file, later joined by the footnote link
                        // elements that refer to them.
                        List<XElement> LstNoneId = new List<XElement>();

                        // Ids of moved facts with their first three characters cut off, for
                        // matching against footnote link attributes.
                        List<string> LstStrFootNoteForRemove = new List<string>();

                        foreach (var Grpd in groups)
                        {
                            // Marks whether the first member of a group without ids has already
                            // been kept.
                            bool boolContRef = true;
                            // Counts how many members carrying an id have been kept in this group.
                            // It never goes past one.
                            int count1 = 0;
                            foreach (var GrpEle in Grpd)
                            {

                                // When any member of the group has an id, the first member with an
                                // id is kept. Every other member, including members without an id
                                // that come before it, is moved. For a group of [no id, id F1, id
                                // F2], F1 stays and the other two are moved.
                                if (Grpd.Count(q => q.Id != string.Empty) > 0)
                                {
                                    if (GrpEle.Id != string.Empty && count1 == 0)
                                    {
                                        XElement TEle = new XElement(GrpEle.NS + GrpEle.PriEle, GrpEle.Val);
                                        TEle.SetAttributeValue("contextRef", GrpEle.CRef);
                                        if (GrpEle.URef != string.Empty)
                                        {
                                            TEle.SetAttributeValue("unitRef", GrpEle.URef);
                                        }
                                        if (GrpEle.Decimals != string.Empty)
                                        {
                                            TEle.SetAttributeValue("decimals", GrpEle.Decimals);
                                        }
                                        if (GrpEle.Id != string.Empty)
                                        {
                                            TEle.SetAttributeValue("id", GrpEle.Id);
                                        }
                                        LstHavingId.Add(TEle);
                                        count1++;
                                    }
                                    else
                                    {
                                        // A moved member's id is cut by three characters for
                                        // footnote matching. For example, ab_F7 becomes F7. An id
                                        // shorter than three characters throws
                                        // ArgumentOutOfRangeException.
                                        XElement TEle = new XElement(GrpEle.NS + GrpEle.PriEle, GrpEle.Val);
                                        TEle.SetAttributeValue("contextRef", GrpEle.CRef);
                                        if (GrpEle.URef != string.Empty)
                                        {
                                            TEle.SetAttributeValue("unitRef", GrpEle.URef);
                                        }
                                        if (GrpEle.Decimals != string.Empty)
                                        {
                                            TEle.SetAttributeValue("decimals", GrpEle.Decimals);
                                        }
                                        if (GrpEle.Id != string.Empty)
                                        {
                                            TEle.SetAttributeValue("id", GrpEle.Id);
                                            LstStrFootNoteForRemove.Add(GrpEle.Id.Remove(0, 3));
                                        }
                                        LstNoneId.Add(TEle);
                                    }
                                }
                                else
                                {
                                    // When no member has an id, the first member in document order
                                    // is kept and the rest are moved. Because no member in this
                                    // branch has an id, no footnote ids are recorded here.
                                    if (boolContRef)
                                    {
                                        boolContRef = false;
                                        XElement TEle = new XElement(GrpEle.NS + GrpEle.PriEle, GrpEle.Val);
                                        TEle.SetAttributeValue("contextRef", GrpEle.CRef);
                                        if (GrpEle.URef != string.Empty)
                                        {
                                            TEle.SetAttributeValue("unitRef", GrpEle.URef);
                                        }
                                        if (GrpEle.Decimals != string.Empty)
                                        {
                                            TEle.SetAttributeValue("decimals", GrpEle.Decimals);
                                        }
                                        if (GrpEle.Id != string.Empty)
                                        {
                                            TEle.SetAttributeValue("id", GrpEle.Id);
                                        }
                                        LstHavingId.Add(TEle);
                                    }
                                    else
                                    {
                                        XElement TEle = new XElement(GrpEle.NS + GrpEle.PriEle, GrpEle.Val);
                                        TEle.SetAttributeValue("contextRef", GrpEle.CRef);
                                        if (GrpEle.URef != string.Empty)
                                        {
                                            TEle.SetAttributeValue("unitRef", GrpEle.URef);
                                        }
                                        if (GrpEle.Decimals != string.Empty)
                                        {
                                            TEle.SetAttributeValue("decimals", GrpEle.Decimals);
                                        }
                                        if (GrpEle.Id != string.Empty)
                                        {
                                            TEle.SetAttributeValue("id", GrpEle.Id);
                                            LstStrFootNoteForRemove.Add(GrpEle.Id.Remove(0, 3));
                                        }
                                        LstNoneId.Add(TEle);
                                    }
                                }
                            }
                        }

                        // Lazy query over the root's footnoteLink children. It is evaluated again
                        // by each later use, so it sees the document after the removals below.
                        var FootNoteLinkEle = root.Elements().Where(a => a.Name.LocalName == "footnoteLink");
                        List<XElement> LstRemoveFNLink = new List<XElement>();//For Remove Footnote Link XElement

                        //For Remove Footnote Link XElement which is for the XElemnt with have FootNoteLinkkey & which is in Duplicate List
                        if (FootNoteLinkEle.Count() > 0)
                        {
                            foreach (var ele in FootNoteLinkEle.Elements())
                            {
                                // A child of a footnoteLink is selected when its href, with four
                                // characters cut, or its label or to, with nine characters cut,
                                // equals a recorded id. The checks are tried in that order, and
                                // the first match adds the element once. An attribute value
                                // shorter than its cut throws ArgumentOutOfRangeException.
                                if (ele.Attributes().Where(x => x.Name.LocalName == "href" && LstStrFootNoteForRemove.Contains(x.Value.Remove(0, 4))).Count() > 0)
                                {
                                    LstRemoveFNLink.Add(ele);
                                }

                                else if (ele.Attributes().Where(x => x.Name.LocalName == "label" && LstStrFootNoteForRemove.Contains(x.Value.Remove(0, 9))).Count() > 0)
                                {
                                    LstRemoveFNLink.Add(ele);
                                }

                                else if (ele.Attributes().Where(x => x.Name.LocalName == "to" && LstStrFootNoteForRemove.Contains(x.Value.Remove(0, 9))).Count() > 0)
                                {
                                    LstRemoveFNLink.Add(ele);
                                }
                            }
                        }

                        //Add When XElelment Duplicate List

                        LstNoneId.AddRange(LstRemoveFNLink);
                        // The footnote elements were added to the moved list while still attached,
                        // and are now detached from the instance. Every footnoteLink is removed
                        // only if all of them together have no child elements left.
                        LstRemoveFNLink.Remove();
                        if (FootNoteLinkEle.Elements().Count() <= 0)
                        {
                            FootNoteLinkEle.Remove();
                        }

                        // Detaches every original fact from the root, including the members that
                        // are kept, because those survive only as the rebuilt copies.
                        AllElements.Remove();

                        // Kept facts are appended after the root's remaining children, so they end
                        // up after the contexts, units and other elements rather than in their
                        // former positions.
                        InstanceDoc.Root.Add(LstHavingId);
                        // Overwrites the instance file before the duplicates file is written. A
                        // failure in the next step leaves the instance already changed.
                        InstanceDoc.Save(InstanceFilePath);

                        if (LstNoneId.Count > 0)
                        {
                            // Declares the prefixes that the moved facts and footnote links may
                            // use on the Duplicates root.
                            XDocument DuplicateDoc = new XDocument(
                            new XDeclaration("1.0", "utf-8", null),
                            new XElement("Duplicates",
                            new XAttribute(XNamespace.Xmlns + "in-rbi-rep", "http://www.rbi.org/in/xbrl/2012-04-25/rbi"),
                            new XAttribute(XNamespace.Xmlns + "rbi-core", "http://www.rbi.org/in/xbrl/rbi-core"),
                            new XAttribute(XNamespace.Xmlns + "link", "http://www.xbrl.org/2003/linkbase"),
                            new XAttribute(XNamespace.Xmlns + "xlink", "http://www.w3.org/1999/xlink")));
                            DuplicateDoc.Root.Add(LstNoneId);

                            // The duplicates file is written in the instance's directory under the
                            // instance file name with DuplicatesEle_ in front. It is overwritten
                            // if it already exists.
                            string Dup = Path.GetDirectoryName(InstanceFilePath) + "\\DuplicatesEle_" + Path.GetFileName(InstanceFilePath);
                            DuplicateDoc.Save(Dup);
                        }
                    }
                }
                #endregion Check For Redundancy (Context and Unit)

                return true;
            }
            catch (Exception ex)
            {
                // Callers get a plain Exception carrying only the original message. The original
                // exception type and stack trace are not kept.
                throw new Exception(ex.Message);
            }
            finally
            {
                CommonClass.ParallalOperations.ReleaseMutex(mutex);
            }
        }

        /// <summary>
        /// Walks the root's children with the given local name and reports every value of the given
        /// attribute seen more than once. The first occurrence is only recorded in the seen list.
        /// </summary>
        private static void FunCheckForDuplicate(string ElementName, string ElementAttribute, XDocument InstanceDoc, string InstanceFilePath, ref List<errorDetails> errorList)
        {
            try
            {
                var element = InstanceDoc.Root.Elements().Where(context => context.Name.LocalName.Equals(ElementName)).ToList();
                List<string> duplicates = new List<string>();
                foreach (XElement ele in element)
                {
                    // First() throws InvalidOperationException when an element lacks the
                    // attribute. The attribute is matched by local name only.
                    var attr = ele.Attributes().Where(attr => attr.Name.LocalName.Equals(ElementAttribute)).First();
                    if (!duplicates.Contains(attr.Value))
                    {
                        duplicates.Add(attr.Value);
                    }
                    else
                    {
                        // errorDetails is a struct, so the Contains call below compares it field
                        // by field through the default value equality. A value repeated three
                        // times therefore adds one entry.
                        errorDetails e = default(errorDetails);
                        e.ElementName = ele.Name.LocalName.ToString();
                        e.contextRef = attr.Value;

                        if (!errorList.Contains(e))
                        {
                            errorList.Add(e);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns true when some entry in LstIdAttr has the same number of underscore-separated
        /// parts as idAttr and contains every part of it, in any order. For example, A_B_C matches
        /// C_A_B. Repeated parts are not counted separately, so A_A_B also matches A_B_C.
        /// </summary>
        private static bool FunCheckForContextRef(XAttribute idAttr, List<string> LstIdAttr)
        {
            try
            {
                List<string> lstAttrvalue = idAttr.Value.Split('_').ToList();
                foreach (string strIdAttrValue in LstIdAttr)
                {
                    List<string> existingAttrValue = strIdAttrValue.Split('_').ToList();
                    if (lstAttrvalue.Count.Equals(existingAttrValue.Count))//Same counting Attribute than only go for search
                    {
                        int count = 0;
                        foreach (string attrvalue in lstAttrvalue)
                        {
                            if (existingAttrValue.Contains(attrvalue))
                            {
                                count++;
                            }
                        }
                        if (count.Equals(lstAttrvalue.Count))
                        {
                            return true;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Moves to the first element, which is the root when one exists, and returns every
        /// namespace in scope there. This includes the xml prefix that XmlNamespaceScope.All adds.
        /// </summary>
        public static IDictionary<String, String> GetXmlNamespaces(XDocument xDoc)
        {
            XPathNavigator xPathNavigator = xDoc.CreateNavigator();

            xPathNavigator.MoveToFollowing(XPathNodeType.Element);

            return xPathNavigator.GetNamespacesInScope(XmlNamespaceScope.All);
        }

        /// <summary>
        /// Appends one ErrorDetails block per call to the log file, creating the file with an
        /// InstanceErrorDetails root when it is missing. Earlier blocks are kept.
        /// </summary>
        private static void FunWriteErrorLog(List<errorDetails> errorList, string ErrorLogPath)
        {
            string ErrorElement = string.Empty;
            try
            {
                XDocument xDocErrorLog;
                if (File.Exists(ErrorLogPath) == false)
                {
                    xDocErrorLog = new XDocument(new XDeclaration("1.0", "UTF-8", "Standalone"),
                    new XElement("InstanceErrorDetails"));
                }
                else
                {
                    xDocErrorLog = XDocument.Load(ErrorLogPath);
                }

                // Date is the local time of the call, and ErrorCount is the number of entries in
                // this batch.
                XElement xErrorDetails = new XElement("ErrorDetails",
                                                new XAttribute("Date", DateTime.Now), //current datetime in system
                                                new XAttribute("ErrorCount", errorList.Count)); //count of error
                
                xErrorDetails.Add(new XElement("ErrorMessage", "Duplicate of following elements are found in XBRL document."));

                XElement DuplicateElementList = new XElement("DuplicateElementList");
                // Entries are numbered from 1 in list order. A null unitRef is written as an empty
                // element.
                for(int i=0;i< errorList.Count; i++)
                {
                    DuplicateElementList.Add(
                        new XElement("Element", new XAttribute("id", (i+1)),
                        new XElement("ElementName", errorList[i].ElementName),
                        new XElement("contextRef", errorList[i].contextRef),
                        new XElement("unitRef", errorList[i].unitRef)
                        ));
                }
                xErrorDetails.Add(DuplicateElementList);

                xDocErrorLog.Root.Add(xErrorDetails);
                xDocErrorLog.Save(ErrorLogPath);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// A value type, so copies are independent and equality compares all three properties.
        /// </summary>
        private struct errorDetails
        {
          
            public string ElementName { get; set; }

            public string contextRef {  get; set; }

            public string unitRef { get; set; }
        }
    }
}
