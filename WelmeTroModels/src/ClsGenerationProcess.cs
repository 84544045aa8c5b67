/*
 * Checks whether a reporting date closes a form's period, writes a generated instance document to
 * a per-form folder, and splices a reporting-date filter into SQL text. ValidateDate looks up the
 * period type and passes it to ValidateSelectedDate, which relies on LastOccurenceOfDay and
 * IsFortnightDate for the Friday-based periods. GenerateInstance records status 4 before its work
 * and status 6 after it, and a mutex serialises writes to the same file path. The five-argument
 * FunPriAddDateFilter runs the three-argument one first and then an optional audit-token
 * substitution.
 */
using CommonClass;
using Microsoft.AspNetCore.Http;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using System.IO.Compression;


namespace WelmeTro.Models
{
    public class ClsGenerationProcess
    {
        /// <summary>
        /// Any exception from the period lookup or the check yields false instead of propagating.
        /// </summary>
        public bool ValidateDate(int FormId, DateTime Date)
        {
            try
            {
                string PeriodType = new ClsPeriodViewModel().FunPubStrSelectPeriod(FormId.ToString());

                bool validate = ValidateSelectedDate(Date, PeriodType);
                return validate;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Type matching is exact and case-sensitive. Empty, NA and Daily accept any date, and an
        /// unrecognised type falls through to false.
        /// </summary>
        public bool ValidateSelectedDate(DateTime dateTime, string periodType)
        {
            if (periodType == "" || periodType == "NA")
            {
                return true;
            }
            else if (periodType == "Quarterly")
            {
                // Months divisible by 3 are 3, 6, 9 and 12, so day 30 of month 6 passes and day 30
                // of month 5 fails.
                if ((dateTime.Month % 3) == 0 && DateTime.DaysInMonth(dateTime.Year, dateTime.Month) == dateTime.Day)
                {
                    return true;
                }
            }
            else if (periodType == "Yearly")
            {
                if (dateTime.Month == 3 && DateTime.DaysInMonth(dateTime.Year, dateTime.Month) == dateTime.Day)
                {
                    return true;
                }
            }
            else if (periodType == "Yearly(Calendar Year)")
            {
                if (dateTime.Month == 12 && DateTime.DaysInMonth(dateTime.Year, dateTime.Month) == dateTime.Day)
                {
                    return true;
                }
            }
            else if (periodType == "Half Yearly")
            {
                if (dateTime.Month == 3 && DateTime.DaysInMonth(dateTime.Year, dateTime.Month) == dateTime.Day)
                {
                    return true;
                }
                else if (dateTime.Month == 9 && DateTime.DaysInMonth(dateTime.Year, dateTime.Month) == dateTime.Day)
                {
                    return true;
                }
            }
            else if (periodType == "Fortnightly")
            {
                if (IsFortnightDate(dateTime))
                {
                    return true;
                }
            }
            else if (periodType == "Daily")
            {
                return true;
            }
            else if (periodType == "Half Yearly(Calendar Year)")
            {
                if (dateTime.Month == 6 && DateTime.DaysInMonth(dateTime.Year, dateTime.Month) == dateTime.Day)
                {
                    return true;
                }
                else if (dateTime.Month == 12 && DateTime.DaysInMonth(dateTime.Year, dateTime.Month) == dateTime.Day)
                {
                    return true;
                }
            }
            else if (periodType == "Monthly")
            {
                // Stepping to the first of the next month and back one day finds the last day, so
                // month 2 gives 29 in a leap year and 28 otherwise.
                DateTime firstDayOfTheMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
                DateTime lastDayOfTheMonth = firstDayOfTheMonth.AddMonths(1).AddDays(-1);
                if (lastDayOfTheMonth.Day == dateTime.Day)
                {
                    return true;
                }
            }
            else if (periodType == "Fortnightly + Monthly")
            {
                // A fortnight date is accepted first. Otherwise month 3 needs its calendar last
                // day and every other month needs its last Friday.
                if (IsFortnightDate(dateTime))
                {
                    return true;
                }
                DateTime firstDayOfTheMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
                DateTime lastDayOfTheMonth = firstDayOfTheMonth.AddMonths(1).AddDays(-1);
                if (dateTime.Month != 3)
                {
                    // The comparison uses full DateTime equality and LastOccurenceOfDay returns
                    // midnight, so an input with a time of day never matches.
                    if (dateTime == LastOccurenceOfDay(dateTime, DayOfWeek.Friday))
                    {
                        return true;
                    }
                }
                else
                {
                    if (lastDayOfTheMonth.Day == dateTime.Day)
                    {
                        return true;
                    }
                }
            }
            else if (periodType == "Weekly")
            {
                if (dateTime.DayOfWeek == DayOfWeek.Friday)
                {
                    return true;
                }
            }
            else if (periodType == "Last Friday Of Month")
            {
                if (dateTime == LastOccurenceOfDay(dateTime, DayOfWeek.Friday))
                {
                    return true;
                }
            }
            return false;
        }
        public DateTime LastOccurenceOfDay(DateTime dt, DayOfWeek dow)
        {
            // This walks every day of dt's month from the 1st and keeps the last one that falls on
            // dow. Every weekday occurs in every month, so the dt fallback is always replaced.
            DateTime find = new DateTime(dt.Year, dt.Month, 1);
            DateTime retDate = dt;
            while (find.Month == dt.Month)
            {
                if (find.DayOfWeek == dow)
                    retDate = find;
                find = find.AddDays(1);
            }
            return retDate;
        }

        public bool IsFortnightDate(DateTime dt)
        {
            DateTime _checkDate = new DateTime(2008, 1, 4);
            // Whole days are counted from the fixed reference using dt.Date, so the time of day is
            // ignored. Any multiple of 14 before or after the reference, such as 28, gives
            // remainder 0.
            int _difference = (int)(dt.Date - _checkDate).TotalDays;
            if (_difference % 14 == 0)
            {
                return true;
            }
            if (dt.Day == 31 && dt.Month == 3)
            {
                return true;
            }
            int _daysInMonth = DateTime.DaysInMonth(dt.Year, dt.Month);
            // A Friday with fewer than 7 days left in its month is the month's last Friday. In a
            // 30-day month, day 24 leaves 6 and matches, while day 23 leaves 7 and does not.
            if (dt.DayOfWeek == DayOfWeek.Friday && (_daysInMonth - dt.Day) < 7)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The file is written under the form's instance folder, and only the file name is
        /// returned, not the path. If anything throws before the try block, the status stays at 4
        /// and no mutex is held.
        /// </summary>
        public string GenerateInstance(ClsInstanceLog ObjInstanceLog, ClsReturn objReturn, ClsBankDetailModel ObjClsBankDetailModel)
        {
            string Path = "";
            string Prefix_FileName = "";
            Mutex FilePathMutex = null;
            string objPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + ObjInstanceLog.FormId.ToString() + System.IO.Path.DirectorySeparatorChar + "Staging.xml";
            ClsCreateInstance _CreateInstance = new ClsCreateInstance();
            ObjInstanceLog.FunPubUpdateStatus(4, ObjInstanceLog.FormId, ObjInstanceLog.DTC, null);
            _CreateInstance.PropPubDTAsOfDate = ObjInstanceLog.ReportingDate;
            _CreateInstance.PropPubStrBankCode = ObjClsBankDetailModel.PropPubStrBankCode.ToString();
            _CreateInstance.PropPubStrBankName = ObjClsBankDetailModel.PropPubStrBankName;
            _CreateInstance.PropPubStrInstanceNameSpace = objReturn.PropPubStrInstanceNameSpace;
            _CreateInstance.PropPubStrReturnId = ObjInstanceLog.FormId;
            _CreateInstance.PropPubStrSchemaRef = objReturn.PropPubStrHref;
            _CreateInstance.PropPubStrTaxonomyNameSpace = objReturn.PropPubStrTaxonomyNameSpace;
            _CreateInstance.PropPubStrVersion = objReturn.PropPubStrVersion;
            _CreateInstance.FunPubCreateInstanceDoc(objPath);
            // The name joins, with underscores, the return name, the bank code, the reporting date
            // as dd-MMM-yyyy, the current time as dd-MM-yy_hh-mm-ss, and then Instance.xml.
            Prefix_FileName = objReturn.PropPubStrName + "_" + _CreateInstance.PropPubStrBankCode + "_" + ObjInstanceLog.ReportingDate.ToString("dd-MMM-yyyy") + "_" + DateTime.Now.ToString("dd-MM-yy_hh-mm-ss_") + "Instance.xml";
            Path = Config.Get("RepositoryPath") + Config.Get("InstancePath") + ObjInstanceLog.FormId.ToString() + System.IO.Path.DirectorySeparatorChar;
            if (!Directory.Exists(Path))
            {
                Directory.CreateDirectory(Path);
            }
            // The mutex is keyed on the full target path, so writers of the same file take turns.
            // It is taken only after the directory exists.
            FilePathMutex = ParallalOperations.AcquireMutex(Path + Prefix_FileName);
            try
            {
                using (StreamWriter sw = new StreamWriter(Path + Prefix_FileName))
                {
                    sw.WriteLine(_CreateInstance.PropPubStrXBRLtags);
                }

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                // Status 6 is recorded through a fresh log object whether or not the write
                // succeeded, and then the mutex is released.
                new ClsInstanceLog().FunPubUpdateStatus(6, ObjInstanceLog.FormId, ObjInstanceLog.DTC, "");
                ParallalOperations.ReleaseMutex(FilePathMutex);
            }
            return Prefix_FileName;
        }

        /// <summary>
        /// The date is inserted as a quoted dd-MMM-yyyy literal. If the configured token is
        /// present, every occurrence of it is replaced. Otherwise a column='date' condition is
        /// added, or the query is returned unchanged when the column name is null or blank.
        /// </summary>
        public string FunPriAddDateFilter(string strQuery, DateTime DTFilerDate, string RptDtClmnName)
        {
            if (strQuery.Contains(Config.Get("QreryFilterVar")))
            {
                return strQuery.Replace(Config.Get("QreryFilterVar"), "'" + DTFilerDate.ToString("dd-MMM-yyyy") + "'");
            }
            else
            {
                if (RptDtClmnName == null || RptDtClmnName.Trim() == string.Empty)
                    return strQuery;
                string FilterString = RptDtClmnName + "='" + DTFilerDate.ToString("dd-MMM-yyyy") + "'";
                if (strQuery.Contains("WHERE"))
                {
                    // Each case-sensitive occurrence of WHERE receives the condition followed by
                    // and.
                    return strQuery.Replace("WHERE", "WHERE " + FilterString + " and ");
                }
                else
                {
                    // The default tail is empty, so a query with no WHERE, GROUP BY or ORDER BY
                    // simply gets the condition appended at its end.
                    string[] _strQuery = new string[2] { strQuery, "" };
                    if (strQuery.Contains("GROUP BY"))
                    {
                        // For example, SELECT a FROM t GROUP BY a with column D becomes SELECT a
                        // FROM t  WHERE D='…' GROUP BY  a.
                        _strQuery = strQuery.Split(new List<string>() { "GROUP BY" }.ToArray<string>(), StringSplitOptions.RemoveEmptyEntries);
                        return _strQuery[0] + " WHERE " + FilterString + " GROUP BY " + _strQuery[1];
                    }
                    else if (strQuery.Contains("ORDER BY"))
                    {
                        _strQuery = strQuery.Split(new List<string>() { "ORDER BY" }.ToArray<string>(), StringSplitOptions.RemoveEmptyEntries);
                        return _strQuery[0] + " WHERE " + FilterString + " ORDER BY " + _strQuery[1];
                    }
                    else
                        return _strQuery[0] + " WHERE " + FilterString + _strQuery[1];
                }
            }
        }

        public string FunPriAddDateFilter(string strQuery, DateTime DTFilerDate, string RptDtClmnName,string auditFilterValue,string auditFilterClmnName)
        {
            // This token comes from AppSettings rather than Config.Get. When it is blank or
            // missing, the result equals that of the three-argument overload.
            var FilterVariableAudit = System.Configuration.ConfigurationManager.AppSettings["QueryFilterAuditToken"];
            if (string.IsNullOrWhiteSpace(FilterVariableAudit))
            {
                //Call old function to add Date Filter in SQL Query
                return FunPriAddDateFilter(strQuery, DTFilerDate, RptDtClmnName);
            }
            else
            {
                //First apply the typical ReportingPeriod filter on mentioned column in SQL where clause
                string updatedQuery = FunPriAddDateFilter(strQuery, DTFilerDate, RptDtClmnName);
                //Second apply filter on specified column in SQL where clause
                if (updatedQuery.Contains(FilterVariableAudit))
                {
                    // Embedded single quotes are doubled and null becomes empty, so a'b becomes
                    // 'a''b'. Every occurrence of the token is replaced.
                    return updatedQuery.Replace(FilterVariableAudit, "'" + (auditFilterValue ?? "").Replace("'", "''") + "'");
                }
                else
                {
                    return updatedQuery;
                }
            }
        }
    }
}
