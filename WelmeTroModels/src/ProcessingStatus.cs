/*
 * Six processing states, with values from 0 for New to 5 for Success.
 */
using CommonClass;

namespace WelmeTro.Models
{
    //Global Declaration

    public enum ProcessingStatus
    {
        New,
        Picked,
        InProcess,
        InvalidDate,
        Failed,
        Success
    }





}
