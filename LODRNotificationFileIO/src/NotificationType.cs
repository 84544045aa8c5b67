/*
 * Lists the notification kinds, whose names are written to and parsed back from each Event entry's
 * Name attribute.
 */
using Microsoft.Extensions.Configuration;

namespace LODRNotificationFileIO
{
    public enum NotificationType
    {
        SubmitReminder,
        ApprovalReminder,
        RejectedReminder,
        UploadReminder,
        UploadedSucessfully,
        WelcomeEmail,
        ResetPassword,
        WelcomeNewUserEmail,
        AccLock,
        EditUser,
        EditUserDept,
        MasterUpload,
        ReminderEmail
    }
}
