/*
 * Reads form metadata from an XML file under the configured repository path. It matches form
 * elements by their id attribute and returns the content with line breaks removed, or an empty
 * object when nothing matches.
 */
using CommonClass;
using System;
using System.Linq;
using System.Xml.Linq;

namespace WelmeTro.Models
{
    public class ClsFormMetadata
    {
        public int PropPubIntFormId { get; set; }
        public string PropPubStrMDContent { get; set; }
        public ClsFormMetadata FunPubGetFormMetada(int IntFormId)
        {
            var XmlElements = from MD in XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_FormMetadata.xml").Descendants("form") where int.Parse(MD.Attribute("id").Value) == IntFormId select MD;
            if (XmlElements.Count() > 0)
                return XmlElements.Select(MD => new ClsFormMetadata { PropPubIntFormId = IntFormId, PropPubStrMDContent = MD.Element("contents").ToString().Substring(10, MD.Element("contents").ToString().Length - 21).Replace("\r", "").Replace("\n", "") }).First();
            return new ClsFormMetadata();
        }
    }
}
