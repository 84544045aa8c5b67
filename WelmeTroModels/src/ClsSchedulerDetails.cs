/*
 * Keeps schedule entries for returns as Row elements under a Document root in one XML file whose
 * path comes from configuration, and reads Returns.xml and XML_Period.xml to resolve return names
 * and reporting periods. Inserts, updates, deletes and lookups each load the whole scheduler
 * document through one private helper, change it in memory, and write the whole document back
 * through the matching save helper. New rows take one more than the largest existing Id, and the
 * first row gets 1001. The same class is both the record whose properties fill a row and the
 * service that acts on the file, so callers set the properties before calling insert or update.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.ComponentModel;   //The Display Name Attribute in this namespace specifies the name of a property  
//When It Is Displayed In The View Page  
//DataAnnotation for Display property(Name of a Field)  
using Microsoft.AspNetCore.Mvc.Rendering;

namespace WelmeTro.Models
{
	using Serilog;
	using System.Globalization;

	public class ClsSchedulerDetails : ClsMasterModel
	{
		ILogger logger = Serilog.Log.ForContext<ClsSchedulerDetails>();
		/// <summary>
		/// Full path of the scheduler file, built once from the RepositoryPath and XmlDataBasePath
		/// settings. The load and save helpers at the end of the class both use it.
		/// </summary>
		private readonly string schedulerFileName = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_InstanceScheduler.xml";
		public int ScheduleId { get; set; }
		public int ReturnId { get; set; }
		public string ReturnName { get; set; }
		public IEnumerable<SelectListItem> PropPubEnForms { get; set; }
		public string ReportFrequency { get; set; }
		public string ReportingDate { get; set; }
		public string RunDate { get; set; }
		public string ScheduleDateTime { get; set; }
		public string EmailIds { get; set; }
		public string CreatedBy { get; set; }
		public string CreationDate { get; set; }
		public bool IsRepeat { get; set; }
		public bool IsActive { get; set; }
		[DisplayName("Report Filter Value")]
		public string AuditDataFilterValue { get; set; }
		public bool IsAuditDataFilterApplicable { get; set; }
		public int ProcStatus { get; set; }

		/// <summary>
		/// Finds the reporting period name for a return. It looks up the return's PeriodId in
		/// Returns.xml, matches it to the Period_Id of a Row in XML_Period.xml, and reads that
		/// Row's PeriodName. Returns an empty string when no row matches or when loading or
		/// querying throws, because the exception is only logged.
		/// </summary>
		public string GetReportingFrequency(int xmlReturnId)
		{
			string xResult = string.Empty;
			XDocument xDocReturn = null;
			XDocument xDocPeriods = null;
			try
			{
				xDocReturn = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath")
				   + "Returns.xml");
				xDocPeriods = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath")
				   + "XML_Period.xml");
				if (xDocReturn != null && xDocPeriods != null)
				{
					// The join runs over every return before the Where narrows it to the requested
					// Id. FirstOrDefault gives null when nothing matches, and the check below
					// handles that case.
					var xPeriodName = (from Return in xDocReturn.Descendants("Return")
									   join Period in xDocPeriods.Descendants("Row")
									   on Return.Attribute("PeriodId").Value equals Period.Attribute("Period_Id").Value
									   select new
									   {
										   Return,
										   Period
									   }).Where(a => a.Return.Attribute("Id").Value == xmlReturnId.ToString()).Select(a => new { PeriodName = a.Period.Attribute("PeriodName").Value }).FirstOrDefault();
					if (xPeriodName != null)
					{
						xResult = xPeriodName.PeriodName;
					}
				}
			}
			catch (Exception ex)
			{
				logger.Error(ex, "Exception in GetReportingFrequency. ReturnId={rid}", xmlReturnId);
			}
			finally
			{
				if (xDocReturn != null)
				{
					xDocReturn = null;
				}
				if (xDocPeriods != null)
				{
					xDocPeriods = null;
				}
			}
			return xResult;
		}
		/// <summary>
		/// Builds a new document holding a single row with Id 1001 and saves it over the scheduler
		/// file. Any rows already in the file are replaced. InsertInstanceScheduler calls this only
		/// when the file does not exist yet.
		/// </summary>
		public int CreateInstanceScheduler()
		{
			ScheduleId = 1001;
			// XAttribute throws on a null value, so a missing run date is stored as an empty
			// string. AuditDataFilterValue below is defaulted with ?? for the same reason.
			RunDate = RunDate == null ? "" : RunDate;
			XDocument xDoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
										new XComment("***** Instance Scheduler Details ******"),
										new XElement("Document",
											new XElement("Row",
											   new XAttribute("Id", ScheduleId),
											   new XAttribute("ReturnId", ReturnId),
											   new XAttribute("ReportingFrequency", ReportFrequency),
											   new XAttribute("ScheduledDateTime", ScheduleDateTime),
											   new XAttribute("ReportingDate", ReportingDate),
											   new XAttribute("RunDate", RunDate),
											   new XAttribute("CreatedBy", CreatedBy),
											   new XAttribute("CreationDate", DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt")),
											   new XAttribute("EmailIds", EmailIds),
											   new XAttribute("RepeatStatus", IsRepeat),
											   new XAttribute("ActiveStatus", IsActive),
											   new XAttribute("AuditDataFilterValue", AuditDataFilterValue ?? ""),
											   new XAttribute("ProcessingStatus", "0")
											   )));
			FunPriSaveSchedulerXml(xDoc);
			return ScheduleId;
		}

		/// <summary>
		/// Adds the current property values as a new row and returns its Id. If the file is
		/// missing, it creates the file through CreateInstanceScheduler. If the document cannot be
		/// loaded, the result stays -1.
		/// </summary>
		public int InsertInstanceScheduler()
		{
			int ScheduleId = -1;
			RunDate = RunDate == null ? "" : RunDate;
			// Uses the same path concatenation as schedulerFileName.
			if (!File.Exists(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_InstanceScheduler.xml"))
			{
				ScheduleId = CreateInstanceScheduler();
				return ScheduleId;
			}
			else
			{

				XDocument xDoc = FunPriLoadSchedulerXml();
				if (xDoc != null)
				{


					// maxId loads the file again on its own, so the Id comes from the saved
					// contents, not from the copy being edited here.
					ScheduleId = maxId();
					xDoc.Element("Document").Add(new XElement("Row",
											   new XAttribute("Id", ScheduleId),
											   new XAttribute("ReturnId", ReturnId),
											   new XAttribute("ReportingFrequency", ReportFrequency),
											   new XAttribute("ScheduledDateTime", ScheduleDateTime),
											   new XAttribute("ReportingDate", ReportingDate),
											   new XAttribute("RunDate", RunDate),
											   new XAttribute("CreatedBy", CreatedBy),
											   new XAttribute("CreationDate", DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt")),
											   new XAttribute("EmailIds", EmailIds),
											   new XAttribute("RepeatStatus", IsRepeat),
											   new XAttribute("ActiveStatus", IsActive),
											   new XAttribute("AuditDataFilterValue", AuditDataFilterValue ?? ""),
											   new XAttribute("ProcessingStatus", "0")
											   ));
				}
				FunPriSaveSchedulerXml(xDoc);
			}
			return ScheduleId;
		}

		//Update instance scheuler to xml
		public void UpdateInstanceScheduler(int Id)
		{
			// Overwrites the row whose Id matches with the current property values and saves the
			// file. CreationDate is never changed, so the row keeps the value set on insert.
			XDocument xDoc = FunPriLoadSchedulerXml();
			if (xDoc != null)
			{


				// First throws InvalidOperationException when no row has this Id, and the
				// exception goes to the caller.
				XElement xUpdate = xDoc.Element("Document").Elements("Row").Where(xUser => xUser.Attribute("Id").Value == Id.ToString()).First();

				xUpdate.SetAttributeValue("ReturnId", ReturnId);
				xUpdate.SetAttributeValue("ReportingFrequency", ReportFrequency);
				xUpdate.SetAttributeValue("ScheduledDateTime", ScheduleDateTime);
				xUpdate.SetAttributeValue("ReportingDate", ReportingDate);
				// An empty or null RunDate leaves the stored run date as it is instead of clearing
				// it.
				if (!string.IsNullOrEmpty(RunDate))
				{
					xUpdate.SetAttributeValue("RunDate", RunDate);
				}
				xUpdate.SetAttributeValue("CreatedBy", CreatedBy);
				xUpdate.SetAttributeValue("EmailIds", EmailIds);
				xUpdate.SetAttributeValue("RepeatStatus", IsRepeat);
				xUpdate.SetAttributeValue("ActiveStatus", IsActive);
				// SetAttributeValue removes the attribute when given null. Readers in this class
				// then treat the missing attribute as "0".
				xUpdate.SetAttributeValue("AuditDataFilterValue", AuditDataFilterValue);
				xUpdate.SetAttributeValue("ProcessingStatus", ProcStatus);


			}
			FunPriSaveSchedulerXml(xDoc);
		}
		public bool ValidatwithSchduleDate(DateTime ReportingDate, DateTime ScheduleDate)
		{
			bool CheckVal = false;
			// Compares calendar dates only and ignores time of day. The check passes when the
			// schedule date is at least 25 days after the reporting date. For example, reporting
			// on day 1 with a schedule on day 26 of the same month passes, and day 25 fails.
			if (ReportingDate.AddDays(25).Date <= ScheduleDate.Date)
			{
				CheckVal = true;
			}

			return CheckVal;
		}
		/*ReportingDate(Bef)>=Report Date*/
		public bool ValidatwithSdlDateRptngDt(DateTime ReportingDate, DateTime ScheduleDate)
		{
			bool CheckVal = false;
			// True when the reporting date falls on or after the schedule date, comparing calendar
			// dates only.
			if (ReportingDate.Date >= ScheduleDate.Date)
			{
				CheckVal = true;
			}

			return CheckVal;
		}
		public int ReturnIDForUpdate(string ReturnName)
		{
			string path = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "Returns.xml"; //path for Returns.xml file    
			XDocument xdoc = XDocument.Load(path);
			// Reads Returns.xml fresh on each call and matches the Name exactly. First throws when
			// no return has that name, and Convert.ToInt32 throws when the Id is not numeric.
			return Convert.ToInt32((from xml in xdoc.Element("Returns").Elements("Return")
									where xml.Attribute("Name").Value == ReturnName
									select xml).First().Attribute("Id").Value);

		}

		/// <summary>
		/// Computes the next schedule Id, which is the largest Id plus one. For example, rows with
		/// Ids 1001 and 1005 give 1006. A file with no rows gives 1001, and a file that fails to
		/// load throws instead of returning a value.
		/// </summary>
		private int maxId()
		{
			int maxID = 0;
			XDocument xdocument = FunPriLoadSchedulerXml();
			if (xdocument != null)
			{


				if (xdocument.Descendants("Row").Count() == 0)
					return 1001;
				else
				{
					maxID = xdocument.Descendants("Row").Select(emp => int.Parse(emp.Attribute("Id").Value)).Max();
					return maxID = maxID + 1;
				}
			}
			else
			{
				throw new Exception("Unable to load schedular document.");
			}
		}

		/// <summary>
		/// Lists every scheduled row together with its return's name. It returns an empty list when
		/// the scheduler file cannot be loaded or Returns.xml does not exist.
		/// </summary>
		public List<ClsSchedulerDetails> SelectInstanceScheduler()
		{
			List<ClsSchedulerDetails> posts = new List<ClsSchedulerDetails>();

			string path = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "Returns.xml";

			var xScheduler = FunPriLoadSchedulerXml();
			if (xScheduler == null)
			{
				logger.Error("Unable to load schedular file.");
				return posts;
			}
			if (File.Exists(path))
			{

				XDocument xDoc = XDocument.Load(path);
				if (xScheduler != null && xDoc != null)
				{
					// This is an inner join, so a row whose ReturnId has no matching Return in
					// Returns.xml is left out of the result. The Id and ReturnId attributes must
					// be present and numeric, or the query throws.
					posts = (from Eelement in xScheduler.Descendants("Row")
							 join Return in xDoc.Descendants("Return")
							 on Eelement.Attribute("ReturnId").Value equals Return.Attribute("Id").Value
							 select new ClsSchedulerDetails
							 {
								 ScheduleId = Convert.ToInt32(Eelement.Attribute("Id").Value),
								 ReturnId = Convert.ToInt32(Eelement.Attribute("ReturnId").Value),
								 ReturnName = Convert.ToString(Return.Attribute("Name").Value),
								 ReportFrequency = Eelement.Attribute("ReportingFrequency").Value,
								 ScheduleDateTime = Eelement.Attribute("ScheduledDateTime").Value,
								 ReportingDate = Eelement.Attribute("ReportingDate").Value,
								 RunDate = Eelement.Attribute("RunDate").Value,
								 CreatedBy = Eelement.Attribute("CreatedBy").Value,
								 EmailIds = Eelement.Attribute("EmailIds").Value,
								 IsRepeat = Convert.ToBoolean(Eelement.Attribute("RepeatStatus").Value),
								 IsActive = Convert.ToBoolean(Eelement.Attribute("ActiveStatus").Value),
								 AuditDataFilterValue = Eelement.Attribute("AuditDataFilterValue") == null ? "0" : string.IsNullOrEmpty(Eelement.Attribute("AuditDataFilterValue").Value) ? "0" : Eelement.Attribute("AuditDataFilterValue").Value,
								 IsAuditDataFilterApplicable = new ClsDataFilterConfig().IsApplicable(Convert.ToInt32(Eelement.Attribute("ReturnId").Value)),
								 ProcStatus = Eelement.Attribute("ProcessingStatus") == null ? 0 : int.Parse(Eelement.Attribute("ProcessingStatus").Value)
							 }).ToList();
				}
			}

			return posts;
		}


		//deleting active row in scheduler file
		public bool FunPubBoolDeleteInActive(string Status)
		{
			try
			{
				XDocument xdoc = null;
				xdoc = FunPriLoadSchedulerXml();
				// Removes every row whose ActiveStatus text equals Status exactly. Booleans are
				// written as "true" or "false", so the text passed in must match that spelling.
				// Returns false when anything throws, including when the document fails to load.
				xdoc.Descendants("Row").Where(xml2 => xml2.Attribute("ActiveStatus").Value == Status).Remove();
				FunPriSaveSchedulerXml(xdoc);
				return true;
			}
			catch (Exception ex)
			{
				logger.Error(ex, "Error while deleting in active row in scheduler file.");
				return false;
			}
		}



		//deleting existing row in scheduler file
		public bool FunPubBoolDeleteExisting(string Id, string RetrunId)
		{
			try
			{
				XDocument xdoc = null;
				xdoc = FunPriLoadSchedulerXml();
				// A row is removed only when both its Id and its ReturnId match.
				var rows = xdoc.Descendants("Row").Where(xml2 => xml2.Attribute("Id").Value == Id && xml2.Attribute("ReturnId").Value == RetrunId);
				if (rows.Count() > 0)
				{
					rows.Remove();
					FunPriSaveSchedulerXml(xdoc);
				}
				else
				{
					logger.Warning("Unable to find scheduler entry for SchedulerId={id} ReturnId={rid}", Id, RetrunId);
				}
				// Still returns true when no row matched; that case only logs a warning and skips
				// the save. False comes back only after an exception.
				return true;
			}
			catch (Exception ex)
			{
				logger.Error(ex, "Error while deleting row from scheduler file. SchedulerId={id} ReturnId={rid}", Id, RetrunId);
			}
			return false;
		}

		//get the schedule details from scheduler ID
		public ClsSchedulerDetails FunPubStrGetSchedulerDetailsById(string id)
		{
			ClsSchedulerDetails xScheduler = null;
			XDocument xSchedularDoc = FunPriLoadSchedulerXml();
			if (xSchedularDoc != null)
			{
				// Returns null when the file does not load or no row has this Id. ReturnName is
				// not filled in on the object this method returns.
				XElement xmlScheduler = xSchedularDoc.Descendants("Row").Where(e => e.Attribute("Id").Value == id).FirstOrDefault();
				if (xmlScheduler != null)
				{

					xScheduler = new ClsSchedulerDetails()
					{
						ScheduleId = Convert.ToInt32(xmlScheduler.Attribute("Id").Value),
						ReturnId = Convert.ToInt32(xmlScheduler.Attribute("ReturnId").Value),
						ReportFrequency = xmlScheduler.Attribute("ReportingFrequency").Value,
						ScheduleDateTime = xmlScheduler.Attribute("ScheduledDateTime").Value,
						ReportingDate = xmlScheduler.Attribute("ReportingDate").Value,
						RunDate = xmlScheduler.Attribute("RunDate").Value,
						CreatedBy = xmlScheduler.Attribute("CreatedBy").Value,
						EmailIds = xmlScheduler.Attribute("EmailIds").Value,
						IsRepeat = Convert.ToBoolean(xmlScheduler.Attribute("RepeatStatus").Value),
						IsActive = Convert.ToBoolean(xmlScheduler.Attribute("ActiveStatus").Value),
						IsAuditDataFilterApplicable = new ClsDataFilterConfig().IsApplicable(Convert.ToInt32(xmlScheduler.Attribute("ReturnId").Value)),
						ProcStatus = xmlScheduler.Attribute("ProcessingStatus") == null ? 0 : int.Parse(xmlScheduler.Attribute("ProcessingStatus").Value)
					};

					// A missing or empty filter value is stored back into the file as "0", so this
					// read can also write to disk.
					if (xmlScheduler.Attribute("AuditDataFilterValue") == null || string.IsNullOrEmpty(xmlScheduler.Attribute("AuditDataFilterValue").Value))
					{
						xScheduler.AuditDataFilterValue = "0";
						xmlScheduler.SetAttributeValue("AuditDataFilterValue", "0");
						FunPriSaveSchedulerXml(xSchedularDoc);
					}
					else
					{
						xScheduler.AuditDataFilterValue = xmlScheduler.Attribute("AuditDataFilterValue").Value;
					}
				}
			}


			return xScheduler;
		}

		public ClsInstanceLog GetInstanceLogObjBySchedulerDetails(ClsSchedulerDetails sDeatils)
		{
			ClsInstanceLog result = null;
			if (sDeatils == null)
			{
				return result;
			}
			try
			{
				DateTime dtProposedDate;
				// RunDate must match the "dd-MMM-yyyy hh:mm:ss tt" pattern under the invariant
				// culture, with a 12-hour clock and an AM/PM marker. The same pattern is used when
				// CreationDate is written. If parsing fails, the error is logged and null is
				// returned.
				if (DateTime.TryParseExact(sDeatils.RunDate, "dd-MMM-yyyy hh:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dtProposedDate))
				{
					result = new ClsInstanceLog().Select(sDeatils.ReturnId, dtProposedDate, sDeatils.CreatedBy);
					if (result == null)
					{
						logger.Error("Unable to fetch instance log object for SchedulerDetails={@sDeatils}", sDeatils);
					}
				}
				else
				{
					logger.Error("Unable to parse DateTime to fetch InstanceLog for SchedulerDetails={@sDeatils}", sDeatils);
				}

			}
			catch (Exception ex)
			{
				logger.Error(ex, " Error while fetching instance log object using scheduler details. sDeatils={@sDeatils}", sDeatils);
			}
			return result;

		}

		/// <summary>
		/// Every write to the scheduler file in this class goes through this helper. Its boolean
		/// result is not checked by any caller here.
		/// </summary>
		private bool FunPriSaveSchedulerXml(XDocument XDoc)
		{
			return CommonClass.ParallalOperations.SaveXDocument(XDoc, schedulerFileName);
		}

		/// <summary>
		/// Every read of the scheduler file in this class goes through this helper. Its callers
		/// here check for a null result before use in some places but not in all.
		/// </summary>
		private XDocument FunPriLoadSchedulerXml()
		{
			return CommonClass.ParallalOperations.GetXDocument(schedulerFileName);
		}

	}
}
