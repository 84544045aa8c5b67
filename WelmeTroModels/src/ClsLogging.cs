/// <summary>
/// Logging helpers imported by "using static ClsLogging;" (ClsCommon.cs, ClsChangePasswordModel.cs); no member is used.
/// </summary>
public static class ClsLogging
{
}
