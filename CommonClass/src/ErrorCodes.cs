namespace CommonFunction
{
    /// <summary>
    /// ValType codes of the validation configuration rows.
    /// </summary>
    public static class ErrorCodes
    {
        public const string Three = "3";
    }
}
