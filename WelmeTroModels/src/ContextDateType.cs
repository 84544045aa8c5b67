namespace WelmeTro.Models
{
    /// <summary>
    /// Adjustment applied to a context date (FT/TT of a mapping row, see ClsCommon.FunPriCalcDatePerType);
    /// 0 means no adjustment.
    /// </summary>
    public enum ContextDateType
    {
        StartOfTheFirstMonthOfTheYear = 1,
        EndOfTheMonth,
        StartOfTheCalendarYear,
        StartOfTheQuarter,
        StartOfTheFinancialYear,
        EndOfTheFirstQuarter,
        EndOfTheHalfYear,
        StartOfThirdQuarterOfTheCalendarYear,
        EndOfNextTheFinancialYear,
        BiMonthlyEnd,
        BiMonthlyStart,
        FortnightEnd,
        FortnightStartPrevMonth,
        FortnightEndPrevMonth,
        FortnightStart2MonthsBack,
        FortnightEnd2MonthsBack,
        FortnightStart3MonthsBack,
        WeeklyStartFrom1Apr2017,
        FridayEnd,
        FridayStartPrevMonth,
        FridayStart2MonthsBack
    }
}
