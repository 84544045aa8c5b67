namespace CommonClass
{
    /// <summary>
    /// A mapped column of a template table and whether it groups the table's rows.
    /// </summary>
    public class MapTablesIsGroup
    {
        public string MapColmnName { get; set; }

        public bool MapColumnIsGroup { get; set; }
    }
}
