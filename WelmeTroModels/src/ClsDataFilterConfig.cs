/*
 * Looks in DataFilterConfig.xml for a Row whose ReturnId equals the given id and whose IsSelected
 * is exactly "true". IsApplicable only reports whether such a row exists, while
 * GetDataFilterDetails also returns the first match's Option1 and Option2 labels. Both treat a
 * missing file as no match.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Data;

namespace WelmeTro.Models
{
	public class ClsDataFilterConfig
	{
		public ClsDataFilterDetails GetDataFilterDetails(int returnId)
		{
			string filterFilePath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"\DataFilterConfig.xml";
			ClsDataFilterDetails returnObj = new ClsDataFilterDetails();
			// ReturnId -1 means no filter: it stays when the file is missing or no row matches,
			// and is replaced by returnId only on a match.
			returnObj.ReturnId = -1;
			if (!File.Exists(filterFilePath))
			{
				return returnObj;
			}
			var xml = XDocument.Load(filterFilePath);
			IEnumerable<XElement> xDataFilter;
			// Comparison is by string, so a ReturnId of "7" matches 7 but "07" does not; each Row
			// needs both attributes or the query throws.
			xDataFilter = xml.Descendants("Row").Where(e => e.Attribute("ReturnId").Value == returnId.ToString() && e.Attribute("IsSelected").Value == "true");
			if (xDataFilter != null)
			{
				if (xDataFilter.Count() > 0)
				{
					var item = xDataFilter.First();
					returnObj.Option1Label = item.Attribute("Option1").Value;
					returnObj.Option2Label = item.Attribute("Option2").Value;
					returnObj.ReturnId = returnId;
				}
			}
			return returnObj;

		}

		public bool IsApplicable(int returnId)
		{
			string filterFilePath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + @"\DataFilterConfig.xml";
			if (File.Exists(filterFilePath))
			{
				var xml = XDocument.Load(filterFilePath);
				IEnumerable<XElement> xDataFilter;
				xDataFilter = xml.Descendants("Row").Where(e => e.Attribute("ReturnId").Value == returnId.ToString() && e.Attribute("IsSelected").Value == "true");
				if (xDataFilter != null)
				{
					if (xDataFilter.Count() > 0)
					{
						return true;
					}
				}

			}
			return false;


		}

	}
}
