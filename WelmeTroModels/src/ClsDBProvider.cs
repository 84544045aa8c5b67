/*
 * Loads the provider list from XML_DB_Providers.xml, found by joining the RepositoryPath and
 * XmlDataBasePath config values with the file name, and turns each Row under the Document root
 * into a ClsDBProvider with an id and a name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Data;

namespace WelmeTro.Models
{
	#region "Properties"
	public class ClsDBProvider
	{
		//*** Public Property Definition - START ***//
		public int PropPubIntProviderId { get; set; }
		public string PropPubStrProviderName { get; set; }

		//*** Public Property Definition - END ***//

		public IEnumerable<ClsDBProvider> FunPubCDPSelect()
		{
			var Xdoc = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_DB_Providers.xml")
					.Element("Document").Elements("Row").Select(xdoc => xdoc);

			List<ClsDBProvider> lstClsDBProvider = new List<ClsDBProvider>();
			foreach (XElement xdocCDP in Xdoc)
			{
				ClsDBProvider objClsDBProvider = new ClsDBProvider();
				// Every Row must have Provider_Id and ProviderName; a missing attribute or a
				// non-numeric id throws and stops the whole load.
				objClsDBProvider.PropPubIntProviderId = Convert.ToInt32(xdocCDP.Attribute("Provider_Id").Value);
				objClsDBProvider.PropPubStrProviderName = xdocCDP.Attribute("ProviderName").Value;
				lstClsDBProvider.Add(objClsDBProvider);
			}
			return lstClsDBProvider;
		}
	}
	#endregion
}
