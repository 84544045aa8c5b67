/*
 * Pairs user models with user history records, extending ClsMasterModel.
 */
using System.Collections.Generic;

namespace WelmeTro.Models
{
    public class ClsUserListModel : ClsMasterModel
    {
        public IEnumerable<ClsUserModel> PropPubEnUserMod { get; set; }
        public IEnumerable<ClsUserHistory> ProPubUserHistory { get; set; }

    }
}
