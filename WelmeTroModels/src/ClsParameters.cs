/*
 * Carries one string key paired with one string value, with no checks.
 */
using CommonClass;
using System.ComponentModel.DataAnnotations;

namespace WelmeTro.Models
{
    public class ClsParameters
    {
        public string PropPubStrKey
        {
            get; set;
        }
        public string PropPubStrValue
        {
            get; set;
        }
    }
}
