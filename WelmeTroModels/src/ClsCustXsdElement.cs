/*
 * Holds an XmlElement together with a prefix string; no behaviour.
 */
using System.Xml;
namespace WelmeTro.Models
{
    public class ClsCustXsdElement
    {
        public XmlElement PropPubXsdEle { get; set; }
        public string PropPubStrPrefix { get; set; }
    }
}
