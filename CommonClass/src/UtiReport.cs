using System;

namespace CommonClass
{
    /// <summary>
    /// Database Type
    /// Access
    /// SqlServer
    /// Oracle
    /// Excel
    /// </summary>
    public enum DatabaseType
    {
        Access,
        SQLServer,
        Oracle,
        Excel
    }

    /// <summary>
    /// Report Rendering Type
    /// HtmlRendering
    /// ExcelRendering
    /// Both
    /// </summary>
    public enum RenderingType
    {
        HtmlRendering,
        ExcelRendering,
        Both
    }
}
