// Stand-in for the outside XBRL taxonomy library "TaxonomyLoader" (not served here).
// Only the types and members that WelmeTroModels reads (ClsCommon.cs), as plain data
// holders. Nothing in the project loads a taxonomy, so the DTS stays empty.

namespace TaxonomyLoader
{
    /// <summary>The process-wide loaded taxonomy (DTS).</summary>
    public static class TaxonomyManaging
    {
        public static Dts _DTS { get; set; } = new Dts();
    }

    /// <summary>A discoverable taxonomy set: its schemas, label and definition linkbases.</summary>
    public class Dts
    {
        public List<XsdSchema> XsdSchemas { get; set; } = new List<XsdSchema>();

        public List<LabelLinkbaseData> LabelLinkbaseData { get; set; } = new List<LabelLinkbaseData>();

        public List<DefinitionLinkbase> DefinitionLinkbases { get; set; } = new List<DefinitionLinkbase>();
    }

    public class XsdSchema
    {
        public List<XsdElement> Elements { get; set; } = new List<XsdElement>();

        public List<XsdSimpleType> SimpleTypes { get; set; } = new List<XsdSimpleType>();

        public List<ComplexTypeSimpleContent> ComplexTypes { get; set; } = new List<ComplexTypeSimpleContent>();
    }

    public class XsdElement
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    public class XsdSimpleType
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>A complexType with simpleContent; BaseType is the restriction base, e.g. "xbrli:monetaryItemType".</summary>
    public class ComplexTypeSimpleContent
    {
        public string Name { get; set; }

        public string BaseType { get; set; }
    }

    public class LabelLinkbaseData
    {
        public List<LabelArc> LabelArcs { get; set; } = new List<LabelArc>();
    }

    /// <summary>A label arc: FromHref is the locator href ("x.xsd#elementId"), Role the label role.</summary>
    public class LabelArc
    {
        public string FromHref { get; set; }

        public string Role { get; set; }
    }

    public class DefinitionLinkbase
    {
        public List<DefinitionLink> DefinitionLinks { get; set; } = new List<DefinitionLink>();
    }

    public class DefinitionLink
    {
        public List<DefinitionArc> DefArcs { get; set; } = new List<DefinitionArc>();
    }

    /// <summary>A definition arc: ToLabel is the target's name, ContextElement "segment"/"scenario" or null.</summary>
    public class DefinitionArc
    {
        public string ToLabel { get; set; }

        public string ContextElement { get; set; }

        public List<DefinitionArc> Children { get; set; } = new List<DefinitionArc>();
    }
}
