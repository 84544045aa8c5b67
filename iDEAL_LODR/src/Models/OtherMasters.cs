namespace iDEAL_LODR.Models
{
    /// <summary>
    /// A description-only master row (basis of ALP, nature of transaction).
    /// </summary>
    public class OtherMasters
    {
        public string DESCRIPTION { get; set; }
    }
}
