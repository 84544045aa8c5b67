using CommonClass;
using System.Xml.Linq;

namespace WelmeTro.Models
{
    /// <summary>
    /// Model for one primary element read from a return's PreLnkBases.xml, with its text, period
    /// type, data type, abstract flag and selection state.
    /// </summary>
    public class ClsPriEles
    {
        /// <summary>
        /// Primary element Id
        /// </summary>
        public int PropPubIntId { get; set; }
        /// <summary>
        /// Primary element Name
        /// </summary>
        public string PropPubStrPri { get; set; }
        /// <summary>
        /// Primary element PriText
        /// </summary>
        public string? PropPubStrPriText { get; set; }
        /// <summary>
        /// Primary element PerType
        /// </summary>
        public string? PropPubStrPerType { get; set; }
        /// <summary>
        /// Primary element DataType
        /// </summary>
        public string? PropPubStrDataType { get; set; }
        /// <summary>
        /// Primary element IsAbstr
        /// </summary>
        public bool PropPubBoolIsAbstract { get; set; }
        /// <summary>
        /// Primary element Selected status
        /// </summary>
        public bool PropPubBoolIsSelected { get; set; }
        /// <summary>
        /// Fetches the primary elements associated with a particular Pre-Linkbase.
        /// </summary>
        /// <param name="ParamIntReturnId">Return Id</param>
        /// <param name="ParamStrRoleURI">Role URI associated with a pre-Linkbase</param>
        /// <returns>Returns a list of primary elements from the prelinkbase xml for a given return and role URI.</returns>
        public IEnumerable<ClsPriEles>? FunPubSelectByPreLnkBaseRoleURI(int ParamIntReturnId, string ParamStrRoleURI)
        {
            // First() throws when no Return in Returns.xml has this Id, and int.Parse throws on
            // any Return whose Id attribute is not an integer, even when a later element matches.
            ClsReturn clsReturn = XDocument.Load(PriConstStrReturnPath)
                    .Descendants("Return")
                    .Where(xele => int.Parse(xele.Attribute("Id")!.Value) == ParamIntReturnId)
                    .Select(b => new ClsReturn
                    {
                        PropPubIntId = ParamIntReturnId,
                        PropPubStrName = b.Attribute("Name")!.Value,
                        PropPubStrXSDPath = b.Attribute("XSDPath")!.Value,
                    }).First();

            // A return with no XSDPath gets null instead of a list, so callers have to handle null
            // as well as an empty sequence.
            if (clsReturn.PropPubStrXSDPath != null && clsReturn.PropPubStrXSDPath != string.Empty)
            {
                // The query is deferred: the file is read here, but the attributes are only parsed
                // when the caller enumerates the result, so a missing attribute or a bad bool or
                // int fails at that point.
                var prelnkbaseElements = XDocument.Load(PriConstStrDataRepoPath + "/" + ParamIntReturnId.ToString() + "/PreLnkBases.xml")
                                                .Descendants("PreLnkBase")
                                                .Where(a => a.Attribute("RoleURI")!.Value == ParamStrRoleURI)
                                                .Descendants("PriEle")
                                                .Select(b => new ClsPriEles
                                                {
                                                    PropPubStrPerType = b.Attribute("PerType")!.Value,
                                                    PropPubStrDataType = b.Attribute("DataType")!.Value,
                                                    PropPubBoolIsAbstract = bool.Parse(b.Attribute("IsAbstr")!.Value),
                                                    PropPubStrPri = b.Attribute("Pri")!.Value,
                                                    PropPubIntId = int.Parse(b.Attribute("Id")!.Value),
                                                    PropPubStrPriText = b.Attribute("PriText")!.Value,
                                                    PropPubBoolIsSelected = bool.Parse(b.Attribute("Selected")!.Value)
                                                }
                                                );
                return prelnkbaseElements;
            }
            // default here means null for this reference type.
            return default;
        }
        /// <summary>
        /// Private read-only string variable to hold DataBasePath value
        /// </summary>
        private readonly string PriConstStrDataRepoPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath");
        /// <summary>
        /// Private read-only string variable to hold DataBasePath value to Returns.xml
        /// </summary>
        private readonly string PriConstStrReturnPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "Returns.xml";
    }
}
