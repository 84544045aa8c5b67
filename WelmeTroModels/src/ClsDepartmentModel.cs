/*
 * Stores departments as Row elements with DeptId, Name, EmailId, Status and optional Reports
 * attributes in XML_Dept.xml, under the RepositoryPath and XmlDataBasePath config values. Each
 * method loads the file afresh. Insert and update take the instance's name, email and active flag,
 * change the document and save it back whole. Selects return models built from rows, and lookups
 * by id use First, so an unknown id throws.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Data;

namespace WelmeTro.Models
{
	#region "Properties"
	public class ClsDepartmentModel : ClsMasterModel
	{
		//*** Public Property Definition - START ***//
		public int PropPubIntDeptId { get; set; }
		public string PropPubStrName { get; set; }
		public string PropPubStrEmail { get; set; }
		public string PropPubStrEmailCC { get; set; }
		public bool PropPubBoolIsActive { get; set; }
		public string PropPubStrReports { get; set; }
		public IEnumerable<ClsDepartmentModel> PropPubIEReports { get; set; }
		public IEnumerable<ClsDepartmentModel> PropPubIESelReports { get; set; }
		public string[] AvailableSelected { get; set; }
		public string[] RequestedSelected { get; set; }
		//*** Public Property Definition - END ***//


		private void FunPubVoidCreateDept()
		{
			XDocument DeptDoc = new XDocument(
				new XDeclaration("1.0", "utf-8", "yes"),

				new XComment("***** Dept Details ******"),
						new XElement("Document",
								  new XElement("Row",
															 new XAttribute("DeptId", "101"),
															 new XAttribute("Name", this.PropPubStrName),
															 new XAttribute("EmailId", this.PropPubStrEmail),
															  new XAttribute("Status", this.PropPubBoolIsActive))));
			DeptDoc.Save(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_Dept.xml");

		}

		/// <summary>
		/// Returns the highest DeptId plus one, so ids 101 and 104 give 105; Max throws if the file
		/// has no Row, and this method loads its own copy of the file, separate from the caller's.
		/// </summary>
		private int maxId()
		{
			XDocument xml = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_Dept.xml");
			XElement xDocument = new XElement("Document");

			int DeptId = xml.Descendants("Row")
					.Select(emp => int.Parse(emp.Attribute("DeptId").Value))
					.Max() + 1;

			return DeptId;
		}

		/// <summary>
		/// The first insert creates the file with id 101, and later inserts append a row with the
		/// next id.
		/// </summary>
		public void FunPubVoidInsertDept()
		{
			if (!File.Exists(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_Dept.xml"))
			{
				FunPubVoidCreateDept();
			}
			else
			{
				XDocument DeptDoc = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_Dept.xml");
				DeptDoc.Element("Document").Add(
							   new XElement("Row",
															 new XAttribute("DeptId", this.maxId()),
															 new XAttribute("Name", this.PropPubStrName),
															 new XAttribute("EmailId", this.PropPubStrEmail),
															  new XAttribute("Status", this.PropPubBoolIsActive)));
				DeptDoc.Save(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_Dept.xml");
			}
		}

		/// <summary>
		/// Only Name, Status and EmailId are overwritten, so any Reports attribute on the row is
		/// kept; the row must exist or First throws.
		/// </summary>
		public void FunPubVoidUpdateDept(int DeptId)
		{
			XDocument deptDoc = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_Dept.xml");
			XElement deptElement = deptDoc.Element("Document").Elements("Row").Where(xUser => xUser.Attribute("DeptId").Value == DeptId.ToString()).First();
			deptElement.SetAttributeValue("Name", PropPubStrName);
			deptElement.SetAttributeValue("Status", PropPubBoolIsActive);
			deptElement.SetAttributeValue("EmailId", PropPubStrEmail);
			deptDoc.Save(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_Dept.xml");
		}

		/// <summary>
		/// The file is read at call time, but rows are turned into models each time the result is
		/// enumerated; a missing EmailId becomes an empty string.
		/// </summary>
		public IEnumerable<ClsDepartmentModel> FunPubEnLiSelectDept()
		{
			var DeptDoc = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_Dept.xml")
					.Descendants("Row")
					.Select(Usr => new ClsDepartmentModel()
					{

						PropPubIntDeptId = Convert.ToInt32(Usr.Attribute("DeptId").Value),
						PropPubStrName = Usr.Attribute("Name").Value,
						PropPubStrEmail = Usr.Attribute("EmailId") != null ? Usr.Attribute("EmailId").Value : "",
						PropPubBoolIsActive = Convert.ToBoolean((Usr.Attribute("Status").Value)),
					});
			return DeptDoc;
		}

		/// <summary>
		/// Counts rows with the exact, case-sensitive name but a different DeptId, so a department
		/// being renamed is not matched against itself; with row 101 "HR", ("HR","101") gives false
		/// and ("HR","102") gives true.
		/// </summary>
		public bool FunPubIsDepartmentAlreadyExists(string DepartmentName, string DeptId)
		{
			if (XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_Dept.xml")
					.Descendants("Row").Where(xdocUser => xdocUser.Attribute("Name").Value == DepartmentName.ToString()
					&& xdocUser.Attribute("DeptId").Value != DeptId).Count() > 0)
			{
				return true;
			}

			return false;
		}

		public IEnumerable<ClsDepartmentModel> FunPubSelectAllActiveDepartments()
		{
			// Keeps rows whose Status text is "true", the form in which a bool true is saved; the
			// models built here do not set PropPubBoolIsActive.
			var xDept = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"\XML_Dept.xml")
									.Descendants("Row").Where(xDepartment => xDepartment.Attribute("Status").Value.ToString() == "true")
									.Select(Dept => new ClsDepartmentModel()
									{
										PropPubIntDeptId = int.Parse(Dept.Attribute("DeptId").Value),
										PropPubStrName = Dept.Attribute("Name").Value,
										PropPubStrEmail = Dept.Attribute("EmailId") != null ? Dept.Attribute("EmailId").Value : ""
									});
			return xDept;
		}

		public string FunPubStrGetDepatmentName(int DeptId)
		{
			string DepartmentName = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_Dept.xml")
																				.Descendants("Row").Where(xRole => int.Parse(xRole.Attribute("DeptId").Value) == DeptId)
																				.Select(xRole => xRole.Attribute("Name").Value).First();
			return DepartmentName;
		}

		public string FunPubStrGetDepatmentEmailId(int DeptId)
		{
			var emailid = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"\XML_Dept.xml")
																				.Descendants("Row").Where(xRole => int.Parse(xRole.Attribute("DeptId").Value) == DeptId).First();
			string DepartmentMailId = string.Empty;
			// A row without EmailId yields an empty string rather than null.
			if (emailid.Attribute("EmailId") != null)
			{
				DepartmentMailId = emailid.Attribute("EmailId").Value;
			}
			return DepartmentMailId;
		}
		public List<int> GetIntAllReportIdByDeptId(int DeptId)
		{
			var DeptDoc = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_Dept.xml")
					.Descendants("Row").Where(xForm => Convert.ToInt32((xForm.Attribute("DeptId").Value)) == DeptId).First();

			List<int> DeptList = new List<int>();

			// Reports holds ids separated by '|', so "3|12" gives [3, 12]; a missing or empty
			// attribute gives an empty list, and a non-numeric part throws.
			if (DeptDoc.Attribute("Reports") != null && DeptDoc.Attribute("Reports").Value != "")
			{
				foreach (string Department in DeptDoc.Attribute("Reports").Value.Split('|'))
				{
					DeptList.Add(Convert.ToInt32(Department));
				}
				return DeptList;
			}
			else
			{
				return DeptList;
			}

		}
	}
	#endregion
}
