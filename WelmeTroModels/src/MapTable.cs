namespace WelmeTro.Models
{
    /// <summary>
    /// A destination column of an extract mapping (ClsExtractModel.PropPubEnMTDestColmns).
    /// </summary>
    public class MapTable
    {
    }
}
