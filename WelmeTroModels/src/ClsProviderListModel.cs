/*
 * Carries a sequence of provider models, on top of ClsMasterModel.
 */
namespace WelmeTro.Models
{
    public class ClsProviderListModel : ClsMasterModel
    {
        public IEnumerable<ClsProviderModel> PropPubEnProviderMod { get; set; }
    }
}
