/*
 * Turns an XBRL-style instance file on related party transactions into an HTML report.
 * HtmlRendering first streams the file through FunPubGetContext, which fills contextCollection
 * with each context and the facts that point to it. It then loads the same file again through
 * FunPubXBRLRendererProcessar to get a flat fact list for the general information table. That
 * table is written to disk, and ParallelHtmlRendering appends a second table built by
 * RelatedPartyHtmlRenderingSection1: one row per typed-dimension value, plus a total row. Facts
 * are told apart by ushort codes looked up from their element names in PubPropDictionary, and the
 * reporting-period end date taken from the first table must be set before the second is built.
 */
using System.Xml;
using System.Xml.Linq;
using System.IO;
using CommonClass;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text;
using System.Net;

namespace WelmeTro
{
	public class ClsCustomRenderingForRelatedParty
	{
		/// <summary>
		/// Maps element local names, and dimension names, to the ushort codes used in every switch
		/// below; a name not in the map gets code 0, which matches no case, so such a fact is
		/// silently left out of the report.
		/// </summary>
		protected Dictionary<string, ushort> PubPropDictionary { get; set; }
		/// <summary>
		/// Codes 101 to 118 are single company-level facts shown in the general information table;
		/// each constant must equal the value given for its name in the constructor's dictionary,
		/// or the matching case never fires.
		/// </summary>
		protected const ushort constNameOfTheCompany= 101;
		protected const ushort constScripCode= 102;
		protected const ushort constNSESymbol= 103;
		protected const ushort constMSEISymbol= 104;
		protected const ushort constDateOfStartOfFinancialYear= 105;
		protected const ushort constDateOfEndOfFinancialYear= 106;
		protected const ushort constReportingPeriod= 107;
		protected const ushort constDateOfStartOfReportingPeriod= 108;
		protected const ushort constDateOfEndOfReportingPeriod= 109;
		protected const ushort constWhetherTheCompanyHasAnyRelatedParty= 110;
		protected const ushort constLevelOfRoundingUsedInFinancialStatements= 111;
		protected const ushort constWhetherTheCompanyHasEnteredIntoAnyRelatedPartyTransactionDuringThePeriod= 112;
		protected const ushort constWeDeclareThatTheAcceptanceOfFixedDepositsByTheBansOrNonBankingFinanceCompanyAreAtTheTermsUniformlyApplicableOrOfferedToAllShareholdersOrPublic= 113;
		protected const ushort constWeDeclareThatTheScheduledCommercialBankAsPerRBICircularRBIDBR20151619DatedMarch032016HasAllowedAdditionalInterestOfOnePerCentPerAnnumOverAndAboveTheRateOfInterestMentionedInTheScheduleOfInterestRatesOnSavings= 114;
		protected const ushort constWhetherTheCompanyIsAHighValueDebtListedEntityAccordingToRegulation151A= 115;
		protected const ushort constWhetherTheUpdatedRelatedPartyTransactionsPolicyHasBeenUploadedOnTheWebsiteOfTheCompany= 116;
		protected const ushort constLatestDateOnWhichRelatedPartyTransactionsPolicyIsUpdated= 117;
		protected const ushort constWebsiteLinkForUpdatedRelatedPartyTransactionsPolicyOfTheCompany= 118;
		/// <summary>
		/// Codes from 201 up are per-transaction facts; RelatedPartyHtmlRenderingSection1 subtracts
		/// 200 to get the cell index, so 201 lands in column 1 (entity name) and 222 in column 22
		/// (notes).
		/// </summary>
		protected const ushort constNameOfListedEntityOrSubsidiaryEnteringIntoTheTransaction= 201;
		protected const ushort constPANOfListedEntityOrSubsidiaryEnteringIntoTheTransaction= 202;
		protected const ushort constNameOfCounterParty= 203;
		protected const ushort constPANOfCounterParty= 204;
		protected const ushort constRelationshipOfTheCounterpartyWithTheListedEntityOrItsSubsidiary= 205;
		protected const ushort constTypeOfRelatedPartyTransaction= 206;
		protected const ushort constDetailsOfOtherRelatedPartyTransaction= 207;
		protected const ushort constValueOfTheRelatedPartyTransactionAsApprovedByTheAuditCommittee= 208;
		protected const ushort constRemarksOnApprovalByAuditCommittee= 209;
		protected const ushort constAmountOfRelatedPartyTransactionDuringTheReportingPeriod= 210;
		/// <summary>
		/// The dictionary gives this code to the element named AmountOfRelatedPartyTransaction; one
		/// code serves two columns, since the context reference decides between index 11 and 12.
		/// </summary>
		protected const ushort constAmountOfRelatedPartyTransactionOpeing= 211;
		protected const ushort constNatureOfFinancialIndebtedness= 213;
		protected const ushort constDetailsOfOtherIndebtedness= 214;
		protected const ushort constCostOfFinancialIndebtedness= 215;
		protected const ushort constTenureOfFinancialIndebtedness= 216;
		protected const ushort constNatureOfTheLoansOrInterCorporateDepositsOrAdvancesOrInvestments= 217;
		protected const ushort constInterestRateOfLoansOrInterCorporateDepositsOrAdvancesOrInvestments= 218;
		protected const ushort constTenureOfLoansOrInterCorporateDepositsOrAdvancesOrInvestments= 219;
		protected const ushort constTypeOfOfLoansOrInterCorporateDepositsOrAdvancesOrInvestmentsSecuredOrUnsecured= 220;
		protected const ushort constPurposeForWhichTheFundsWillBeUtilisedByTheUltimateRecipientOfFundsForEndusage= 221;
		protected const ushort constRelatedPartyTransactionExplanatory= 222;
		protected const ushort constTotalAmountOfRelatedPartyTransactionDuringTheReportingPeriod= 223;

		/// <summary>
		/// Written by the general-table switch in HtmlRendering and parsed with DateTime.Parse in
		/// RelatedPartyHtmlRenderingSection1, so it must hold a parseable date before
		/// ParallelHtmlRendering runs; left empty, the parse throws FormatException.
		/// </summary>
		string DateOfEndOfReportingPeriod = string.Empty;

		public ClsCustomRenderingForRelatedParty()
		{
			// Keys are compared case-sensitively with the default string comparer, and no key maps
			// to 212; the closing-balance column is reached only through code 211 plus one.
			PubPropDictionary = new Dictionary<string, ushort>
			{
				{"NameOfTheCompany",101},
				{"ScripCode",102},
				{"NSESymbol",103},
				{"MSEISymbol",104},
				{"DateOfStartOfFinancialYear",105},
				{"DateOfEndOfFinancialYear",106},
				{"ReportingPeriod",107},
				{"DateOfStartOfReportingPeriod",108},
				{"DateOfEndOfReportingPeriod",109},

				{"WhetherTheCompanyHasAnyRelatedParty",110},
				{"LevelOfRoundingUsedInFinancialStatements",111},
				{"WhetherTheCompanyHasEnteredIntoAnyRelatedPartyTransactionDuringThePeriod",112},
				{"WeDeclareThatTheAcceptanceOfFixedDepositsByTheBansOrNonBankingFinanceCompanyAreAtTheTermsUniformlyApplicableOrOfferedToAllShareholdersOrPublic",113},
				{"WeDeclareThatTheScheduledCommercialBankAsPerRBICircularRBIDBR20151619DatedMarch032016HasAllowedAdditionalInterestOfOnePerCentPerAnnumOverAndAboveTheRateOfInterestMentionedInTheScheduleOfInterestRatesOnSavings",114},
				{"WhetherTheCompanyIsAHighValueDebtListedEntityAccordingToRegulation151A",115},
				{"WhetherTheUpdatedRelatedPartyTransactionsPolicyHasBeenUploadedOnTheWebsiteOfTheCompany",116},
				{"LatestDateOnWhichRelatedPartyTransactionsPolicyIsUpdated",117},
				{"WebsiteLinkForUpdatedRelatedPartyTransactionsPolicyOfTheCompany",118},

				{"NameOfListedEntityOrSubsidiaryEnteringIntoTheTransaction",201},
				{"PANOfListedEntityOrSubsidiaryEnteringIntoTheTransaction",202},
				{"NameOfCounterParty",203},
				{"PANOfCounterParty",204},
				{"RelationshipOfTheCounterpartyWithTheListedEntityOrItsSubsidiary",205},
				{"TypeOfRelatedPartyTransaction",206},
				{"DetailsOfOtherRelatedPartyTransaction",207},
				{"ValueOfTheRelatedPartyTransactionAsApprovedByTheAuditCommittee",208},
				{"RemarksOnApprovalByAuditCommittee",209},
				{"AmountOfRelatedPartyTransactionDuringTheReportingPeriod",210},
				{"AmountOfRelatedPartyTransaction",211},
				{"NatureOfFinancialIndebtedness",213},
				{"DetailsOfOtherIndebtedness",214},
				{"CostOfFinancialIndebtedness",215},
				{"TenureOfFinancialIndebtedness",216},
				{"NatureOfTheLoansOrInterCorporateDepositsOrAdvancesOrInvestments",217},
				{"InterestRateOfLoansOrInterCorporateDepositsOrAdvancesOrInvestments",218},
				{"TenureOfLoansOrInterCorporateDepositsOrAdvancesOrInvestments",219},
				{"TypeOfOfLoansOrInterCorporateDepositsOrAdvancesOrInvestmentsSecuredOrUnsecured",220},
				{"PurposeForWhichTheFundsWillBeUtilisedByTheUltimateRecipientOfFundsForEndusage",221},
				{"RelatedPartyTransactionExplanatory",222}
			};

		}

		/// <summary>
		/// Shared between HtmlRendering, which sets and writes it, and ParallelHtmlRendering, which
		/// appends to the same file; it is cleared when rendering fails.
		/// </summary>
		private string renderedFileWithPath = string.Empty;

		/// <summary>
		/// Builds the HTML report for one instance file and returns the rendered file's name, or
		/// the spreadsheet name when spreadsheet output is enabled. On an exception inside, the
		/// stored output path is cleared and the exception goes on to the caller.
		/// </summary>
		public string HtmlRendering(int intReturnId, string strInstancePath)
		{
			// Declared outside the try so the return at the end can see the name, which the Excel
			// branch may have changed.
			string strRenderedInstanceName=string.Empty;
			try
			{
				// For "ABC_Instance.xml" this gives "ABC", then "ABC_Render", then
				// "ABC_Render.html"; Replace removes every occurrence of the extension text, not
				// only the trailing one.
				strRenderedInstanceName = new FileInfo(strInstancePath).Name.Replace(new FileInfo(strInstancePath).Extension, "").Replace("_Instance", "_Render") + ".html";
					
				//Creating DownloadPath directory if not exist
				string repPath = System.IO.Path.Combine(Config.Get("RepositoryPath"),Config.Get("RenderPath"), intReturnId.ToString());
				// CreateDirectory also makes any missing parent folders, so only this final check
				// is needed.
				if (!Directory.Exists(repPath))
				{
					Directory.CreateDirectory(repPath);
				}

				// The target is keyed by return id and file name, so rendering the same instance
				// again overwrites the earlier output through WriteAllText below.
				renderedFileWithPath = System.IO.Path.Combine(repPath , strRenderedInstanceName);				
				var htmlReport = new System.Text.StringBuilder();
				
				// A verbatim interpolated string, so each literal CSS brace is doubled; a single
				// brace here would be read as an interpolation hole and fail to compile.
				string styles = $@"<style type='text/css'>
                table {{
                border:1px;
                }}
                th {{
                background-color:  #C0C0C0;
                  padding: 5px 8px;
                }}
                td {{
                background-color: #ffffff;
                  padding: 5px 8px;
                }}
                thead {{
 
                  color: #fff;
                }}

                td {{
                  border-bottom: 1px solid #cecfd5;
                  border-right: 1px solid #cecfd5;
                }}
                td:first-child {{
                  border-left: 1px solid #cecfd5;
                }}
                </style>
                ";
				
				// Must run first: it fills contextCollection, which ParallelHtmlRendering reads,
				// and it throws if the file is missing or is not well-formed XML.
				FunPubGetContext(strInstancePath);
				
                // Returns null on any load or parse error, which would make the Where below throw
                // ArgumentNullException.
                var allContextRrefList = FunPubXBRLRendererProcessar(strInstancePath);

                // General information table: one header cell and one value cell per recognised
                // fact, in the order the facts appear in the file.
                string html = @"<Table><tr><th colspan='2'>General information about company</th></tr>";

                // Every fact from FunPubXBRLRendererProcessar carries an empty dimension list, so
                // this filter keeps all of them; a code that appears twice produces two rows.
                foreach (var context in allContextRrefList.Where(x => x.PropPubLstDimDom.Count() <= 0))
                    switch(context.PropPubStrPrimaryElementHashCode)
                    {
                        
                        // Each case adds a label row and the fact value after HtmlEncode, so
                        // markup characters in a value appear as text instead of being parsed as
                        // HTML.
                        case constNameOfTheCompany: 
                            html += "<tr><th>Name of The Company</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;

                        case constScripCode: 
                            html += "<tr><th>BSE Scrip Code</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;

                        case constNSESymbol: 
                            html += "<tr><th>NSE Symbol</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;

                        case constMSEISymbol: 
                            html += "<tr><th>MSE Symbol</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;

						case constDateOfStartOfFinancialYear: 
                            html += "<tr><th>Date of Start of Financial Year</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;

						case constDateOfEndOfFinancialYear: 
                            html += "<tr><th>Date of End of Financial Year</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;

						case constReportingPeriod: 
                            html += "<tr><th>Reporting Period</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;

						case constDateOfStartOfReportingPeriod: 
                            html += "<tr><th>Date of Start of Reporting Period</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;

						// Besides the row, this keeps the raw value for the transaction table; if
						// the fact occurs more than once, the last one wins.
						case constDateOfEndOfReportingPeriod: 
                            html += "<tr><th>Date of End of Reporting Period</th>"; 
							html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
							DateOfEndOfReportingPeriod = context.PropPubStrValue;
							break;

						case constWhetherTheCompanyHasAnyRelatedParty: 
                            html += "<tr><th>Whether the company has any related party</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;

						case constLevelOfRoundingUsedInFinancialStatements: 
                            html += "<tr><th>Level of rounding to be used in disclosing related party transactions</th>"; 
							html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
							break;

						case constWhetherTheCompanyHasEnteredIntoAnyRelatedPartyTransactionDuringThePeriod: 
                            html += "<tr><th>Whether the company has entered into any Related Party transaction during the selected half year for which it wants to submit disclosure</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;

						case constWeDeclareThatTheAcceptanceOfFixedDepositsByTheBansOrNonBankingFinanceCompanyAreAtTheTermsUniformlyApplicableOrOfferedToAllShareholdersOrPublic: 
                            html += "<tr><th> (I) We declare that the acceptance of fixed deposits by the bans/Non-Banking Finance Company are at the terms uniformly applicable/offered to all shareholders/public</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;

						case constWeDeclareThatTheScheduledCommercialBankAsPerRBICircularRBIDBR20151619DatedMarch032016HasAllowedAdditionalInterestOfOnePerCentPerAnnumOverAndAboveTheRateOfInterestMentionedInTheScheduleOfInterestRatesOnSavings: 
                            html += "<tr><th> (II) We declare that the scheduled commercial bank, as per RBI circular RBI/DBR/2015-16/19 dated March 03, 2016, has allowed additional interest of one per cent per annum, over and above the rate of interest mentioned in the schedule of interest rates on savings or a term deposits of bank’s staff and their exclusive associations as well as on deposits of Chairman, Chairman & Managing Director, Executive Director or such other Executives appointed for a fixed tenure.</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;

						case constWhetherTheCompanyIsAHighValueDebtListedEntityAccordingToRegulation151A: 
                            html += "<tr><th> (III)    Whether the company is a ‘high value debt listed entity’ according to regulation 15 (1A)</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;

						case constWhetherTheUpdatedRelatedPartyTransactionsPolicyHasBeenUploadedOnTheWebsiteOfTheCompany: 
                            html += "<tr><th>Whether the updated Related Party Transactions (RPT) Policy (in compliance with Reg. 23 of SEBI LODR) has been uploaded on the website of the Company?</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;

						case constLatestDateOnWhichRelatedPartyTransactionsPolicyIsUpdated: 
                            html += "<tr><th> Latest Date on which RPT policy is updated</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;

						case constWebsiteLinkForUpdatedRelatedPartyTransactionsPolicyOfTheCompany: 
                            html += "<tr><th>Indicate Company website link for updated RPT policy of the Company</th>"; 
                            html += "<td>" + WebUtility.HtmlEncode(context.PropPubStrValue) + "</td></tr>"; 
                            break;
                    }

                // The line breaks put space between this table and the transaction table that is
                // appended to the same file next.
                html += "</Table>";
                html += "<br><br>";

                // The style block is put in front of the table so the whole string goes into one
                // WriteAllText call.
                styles += html;

				// Creates or truncates the file; ParallelHtmlRendering must come after this
				// because it opens the file in append mode.
				File.WriteAllText(path: renderedFileWithPath, contents: styles);
				ParallelHtmlRendering();
				// Read back after appending so the Excel copy holds both tables together.
				var finalRenderedFile = File.ReadAllText(renderedFileWithPath);

                // Blocks the calling thread for 20 seconds before the optional Excel step and the
                // return.
                System.Threading.Thread.Sleep(20000);

				// Convert.ToBoolean accepts "True" or "False" in any casing; any other text throws
				// FormatException, and a null value gives false.
				if(Convert.ToBoolean(Config.Get("IsExcelRendering")))
				{
					// Unlike repPath, this joins the repository path, render path and return id by
					// plain concatenation, putting a separator only before the file name; for
					// "ABC_Render.html" the file becomes "ABC_Render.xls".
					var renderedFileNameForExcel = Config.Get("RepositoryPath")+Config.Get("RenderPath")+intReturnId.ToString()+Path.DirectorySeparatorChar+strRenderedInstanceName.Replace(".html",".xls");
					// The HTML text is saved unchanged under the .xls name.
					excelRendering(finalRenderedFile, renderedFileNameForExcel);
					strRenderedInstanceName = strRenderedInstanceName.Replace(".html",".xls");
				}
			}
			catch(Exception)
			{
				// Clearing the path stops a later append from writing to a half-written report;
				// the bare throw keeps the original stack trace.
				renderedFileWithPath = string.Empty;
				throw;
			}

			return strRenderedInstanceName;
		}

		private void ParallelHtmlRendering()
		{
			// Only one task is queued, so WhenAll here just waits for
			// RelatedPartyHtmlRenderingSection1; an exception inside reaches the caller wrapped in
			// an AggregateException.
			var tasks = new List<Task<StringBuilder>>();
								
			// Contexts with exactly one typed dimension become transaction rows; the later
			// FirstOrDefault on that list can therefore never return null.
			var sec1Collection  = contextCollection.Where(e => 1 == e.Value.Context.PropPubLstTypedDimDom.Count).ToList();
			// Only the context whose id is exactly "MainD" feeds the total row; since dictionary
			// keys are unique, this list has at most one entry.
			var sec2Collection  = contextCollection.Where(e => "MainD" == e.Value.Context.PropPubStrContextID).ToList();
			
			var task1 = Task.Run(() => RelatedPartyHtmlRenderingSection1(sec1Collection, sec2Collection));
			tasks.Add(task1);
		
			Task.WhenAll(tasks).Wait();
			
			// Passing true opens the file for appending, so the transaction table follows the
			// general table written earlier.
			using (StreamWriter writer = new StreamWriter(renderedFileWithPath, true))
			{
				writer.WriteLine(task1.Result.ToString());
			}
		}

		/// <summary>
		/// Keyed by context id and filled by FunPubGetContext; entries stay across calls on the
		/// same object, and Add throws on an id that is already present.
		/// </summary>
		private Dictionary<string, ClsCollection> contextCollection = new Dictionary<string, ClsCollection>();

		/// <summary>
		/// Builds the 23-column transaction table: a two-level header, one data row per
		/// typed-dimension value, then a total row. Sr No numbering runs across the data rows and
		/// continues into the total row.
		/// </summary>
		StringBuilder RelatedPartyHtmlRenderingSection1(List<KeyValuePair<string, ClsCollection>> sec1Collection, List<KeyValuePair<string, ClsCollection>> sec2Collection)
		{
			var section1html = new StringBuilder();
			
			// The header colspans add up to the 23 cells of each data row:
			// 1+2+3+1+1+1+1+1+2+4+5+1.
			section1html.Append("<Table><tr><th colspan='23'><div style='float:left;display:inline-block;'>Related party transactions</div></th></tr>");
			section1html.Append("<tr><th rowspan='2'>Sr No</th>");
			section1html.Append("<th colspan='2'>Details of the party (listed entity /subsidiary) entering into the transaction</th>");
			section1html.Append("<th colspan='3'>Details of the counterparty</th>");
			section1html.Append("<th rowspan='2'>Type of related party transaction</th>");
			section1html.Append("<th rowspan='2'>Details of  other related party transaction</th>");
			section1html.Append("<th rowspan='2'>Value of the related party transaction as approved by the audit committee</th>");
			section1html.Append("<th rowspan='2'>Remarks on approval by audit committee</th>");
			section1html.Append("<th rowspan='2'>Value of transaction during the reporting period</th>");
			section1html.Append("<th colspan='2'>In case monies are due to either party as a result of the transaction</th>");
			section1html.Append("<th colspan='4'>In case any financial indebtedness is incurred to make or give loans, inter-corporate deposits, advances or investments</th>");
			section1html.Append("<th colspan='5'>Details of the loans, inter-corporate deposits, advances or investments</th>");
			section1html.Append("<th rowspan='2'>Notes</th></tr>");
			section1html.Append("<tr><th rowspan='1'>Name</th>");
			section1html.Append("<th rowspan='1'>PAN</th>");
			section1html.Append("<th rowspan='1'>Name</th>");
			section1html.Append("<th rowspan='1'>PAN</th>");
			section1html.Append("<th rowspan='1'>Relationship of the counterparty with the listed entity or its subsidiary</th>");
			section1html.Append("<th rowspan='1'>Opening balance</th>");
			section1html.Append("<th rowspan='1'>Closing balance</th>");
			section1html.Append("<th rowspan='1'>Nature of indebtedness (loan/ issuance of debt/ any other etc.)</th>");
			section1html.Append("<th rowspan='1'>Details of other indebtedness</th>");
			section1html.Append("<th rowspan='1'>Cost</th>");
			section1html.Append("<th rowspan='1'>Tenure</th>");
			section1html.Append("<th rowspan='1'>Nature (loan/ advance/ intercorporate deposit/ investment )</th>");
			section1html.Append("<th rowspan='1'>Interest Rate (%)</th>");
			section1html.Append("<th rowspan='1'>Tenure</th>");
			section1html.Append("<th rowspan='1'>Secured/ unsecured</th>");
			section1html.Append("<th rowspan='1'>Purpose for which the funds will be utilised by the ultimate recipient of funds (endusage)</th></tr>");

			// Sr No counter: it starts at 1, rises once per data row, and the total row gets the
			// next number, so three data rows number 1 to 3 and the total shows 4.
			int count=1;
			int headerRowCount = 23;
			// One cell per column, indexed by fact code minus 200; index 0 holds the Sr No.
			string[] rowStr = new string[headerRowCount];
			string[] rowStrNewRow = new string[3];
			string section2htmlRowData = string.Empty;
			int iCount =0;
			int i =0;

			// Groups the contexts by the text value of their single typed dimension, so contexts
			// sharing that value merge into one table row.
			var section1rows = sec1Collection.Select(e => e.Value).GroupBy(ee => ee.Context.PropPubLstTypedDimDom.Distinct().FirstOrDefault().PropPubStrDomain).ToList();
			// Groups by the dimension-list object of each context's first fact; a context with no
			// facts makes FirstOrDefault return null and this line throw.
			var section2rows = sec2Collection.Select(e => e.Value).GroupBy(ee => ee.ContextRefList.Distinct().FirstOrDefault().PropPubLstDimDom).ToList();
			
			// Throws FormatException when the reporting-period end date was never captured or
			// cannot be parsed.
			var currentYearDate = DateTime.Parse(DateOfEndOfReportingPeriod);			

			foreach(var item in section1rows)
			{
				section2htmlRowData = string.Empty;

				// Every cell is reset to an empty cell, so a column with no fact in this group
				// still renders and the row keeps 23 cells.
				for(int j=0; j<headerRowCount; j++)
				{
					rowStr[j] = @"<td></td>";	
				}

				foreach(var itemrow in item)
				{

					var currentRow =itemrow;

					// Context ids are the dictionary keys, so this finds just the one entry whose
					// id matches currentRow.
					var section1Details = sec1Collection.Select(e => e.Value).Where(ee => ee.Context.PropPubStrContextID == currentRow.Context.PropPubStrContextID.ToString()).ToList();

					foreach(var itemDetails in section1Details)
					{
						rowStr[0] = "<td>"+count.ToString()+"</td>";
						
						foreach(var resultRow in itemDetails.ContextRefList)
						{				
							// When two facts in a group share a code, the later one overwrites the
							// cell.
							switch(resultRow.PropPubStrPrimaryElementHashCode)
							{
								case ClsCustomRenderingForRelatedParty.constNameOfListedEntityOrSubsidiaryEnteringIntoTheTransaction: 
									// For this code 201 minus 200 gives index 1, the entity Name
									// column; the other text cases use the same subtraction.
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;
								
								case ClsCustomRenderingForRelatedParty.constPANOfListedEntityOrSubsidiaryEnteringIntoTheTransaction: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constNameOfCounterParty: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constPANOfCounterParty: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constRelationshipOfTheCounterpartyWithTheListedEntityOrItsSubsidiary: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constTypeOfRelatedPartyTransaction: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constDetailsOfOtherRelatedPartyTransaction: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constValueOfTheRelatedPartyTransactionAsApprovedByTheAuditCommittee: 
									// Amount cells are not HTML-encoded but parsed as numbers and
									// divided by 10,000,000: "25000000" shows as 2.5. A
									// non-numeric value throws FormatException, and parsing and
									// printing both follow the current culture.
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+(double.Parse(resultRow.PropPubStrValue)/10000000).ToString()+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constRemarksOnApprovalByAuditCommittee: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constAmountOfRelatedPartyTransactionDuringTheReportingPeriod: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+(double.Parse(resultRow.PropPubStrValue)/10000000).ToString()+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constNatureOfFinancialIndebtedness: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constDetailsOfOtherIndebtedness: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constCostOfFinancialIndebtedness: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constTenureOfFinancialIndebtedness: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constNatureOfTheLoansOrInterCorporateDepositsOrAdvancesOrInvestments: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constInterestRateOfLoansOrInterCorporateDepositsOrAdvancesOrInvestments: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constTenureOfLoansOrInterCorporateDepositsOrAdvancesOrInvestments: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constTypeOfOfLoansOrInterCorporateDepositsOrAdvancesOrInvestmentsSecuredOrUnsecured: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constPurposeForWhichTheFundsWillBeUtilisedByTheUltimateRecipientOfFundsForEndusage: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;

								case ClsCustomRenderingForRelatedParty.constRelatedPartyTransactionExplanatory: 
									rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+WebUtility.HtmlEncode(resultRow.PropPubStrValue)+"</td>";
									break;
									
								case ClsCustomRenderingForRelatedParty.constAmountOfRelatedPartyTransactionOpeing: 
									// A reference containing "_PY" goes to index 11 (Opening
									// balance); any other goes to index 12 (Closing balance), one
									// past the code's own slot.
									var openingBalance = (double.Parse(resultRow.PropPubStrValue)/10000000);
									if(resultRow.PropPubStrContextRef.Contains("_PY"))
									{
										rowStr[resultRow.PropPubStrPrimaryElementHashCode-200]="<td>"+openingBalance.ToString()+"</td>";
									}
									else
									{
										rowStr[resultRow.PropPubStrPrimaryElementHashCode-199]="<td>"+openingBalance.ToString()+"</td>";
									}
									break;
							}
						}
					}

					iCount++;
				}	
				
				// Counts groups, not facts, so a row merged from several contexts still takes one
				// Sr No.
				count++;
				section1html.Append(section2htmlRowData);
				// The cells are joined with line breaks, which HTML ignores between cells; the
				// row's opening tag comes from the header's last row or the previous row's closing
				// tag.
				section1html.Append(String.Join(Environment.NewLine, rowStr));
                section1html.AppendLine("</tr>");
			}
			
			// Starts the row for the total section.
			section1html.AppendLine("<tr>");
			// At most one group, since only the "MainD" context is in sec2Collection.
			foreach(var item in section2rows)
			{
				string htmlTempToAdd = string.Empty;
				
				// The total row has three cells: Sr No, the "Total" label and the amount.
				for(int j=0; j<3; j++)
				{
					rowStrNewRow[j] = @"<td></td>";	
				}

				foreach(var itemrow in item)
				{

					var currentRow =itemrow;

					var section2Details = sec2Collection.Select(e => e.Value).Where(ee => ee.Context.PropPubStrContextID == currentRow.Context.PropPubStrContextID.ToString()).ToList();

					foreach(var itemDetails in section2Details)
					{
						// Takes the counter value as it stands after the data rows, which is one
						// past the last data row number.
						rowStrNewRow[0] = "<td>"+count.ToString()+"</td>";
						
						rowStrNewRow[1] = "<td>"+"Total "+"</td>";

						foreach(var resultRow in itemDetails.ContextRefList)
						{				
							switch(resultRow.PropPubStrPrimaryElementHashCode)
							{
								case ClsCustomRenderingForRelatedParty.constAmountOfRelatedPartyTransactionDuringTheReportingPeriod: 
									// Only the reporting-period amount is shown in the total row,
									// scaled like the data rows; if several such facts exist, the
									// last one wins.
									rowStrNewRow[2]="<td>"+(double.Parse(resultRow.PropPubStrValue)/10000000).ToString()+"</td>";
									break;
							}
						}
					}

					i++;
				}	
				
				section1html.Append(htmlTempToAdd);
				section1html.Append(String.Join(Environment.NewLine, rowStrNewRow));
                section1html.AppendLine("</tr>");
			}
            section1html.AppendLine("</tr>");

			// Closes the table and adds spacing after it.
			section1html.AppendLine("</table></br></br>");  

			return section1html;
		}		

		/// <summary>
		/// This writes the text, so rendering again with the same name replaces the existing file
		/// rather than adding to it.
		/// </summary>
		public void excelRendering(string txtRenderDoc, string StrRenderFileName)
		{
			// Creates or overwrites the file with the text as given.
			File.WriteAllText(StrRenderFileName, txtRenderDoc);
		}

		/// <summary>
		/// Streams the instance file once with XmlReader. Each context element becomes an entry in
		/// contextCollection with its dimensions, and each element with a contextRef attribute
		/// becomes a fact attached to that context, provided the context has already been read.
		/// </summary>
		private void FunPubGetContext(string filePath)
        {
            uint ContextCount = 0;
            string ContextId;

            using (XmlReader reader = XmlReader.Create(filePath))
            {
                // ReadOuterXml moves the reader past the element it returns, so only the branches
                // that skip an element call Read; otherwise the loop would stall or skip nodes.
                while (!reader.EOF)
                {
                    if (reader.IsStartElement())
                    {
                        if (reader.LocalName.Equals("context"))
                        {
                            // Parses only this element's subtree, so the whole document is never
                            // held in memory at once.
                            XElement srcTree = XElement.Parse(reader.ReadOuterXml());
                            ClsCollection ClsEleColl = new ClsCollection();
                            ClsEleColl.Context = new ClsContext();
                            ClsContext objContext = ClsEleColl.Context;
                            // Throws NullReferenceException when a context has no id attribute.
                            ContextId = objContext.PropPubStrContextID = srcTree.Attribute("id").Value;

                            foreach (var element in srcTree.Elements())
                            {
                                // Only dimensions under scenario are collected; a segment inside
                                // entity is not read.
                                if (element.Name.LocalName == "scenario")
                                {
                                    foreach (var TypDimElement in element.Elements())
                                    {
                                        // A typed member keeps its dimension name without the
                                        // prefix and its whole text as the domain; the dimension
                                        // attribute must contain a colon, or Split(':')[1] throws.
                                        if (TypDimElement.Name.LocalName == "typedMember")
                                        {
                                            objContext.PropPubLstTypedDimDom.Add(
                                             new ClsDimDom
                                             {
                                                 PropPubStrDimension = TypDimElement.Attribute("dimension").Value.Split(':')[1],
                                                 PropPubStrDomain = TypDimElement.Value,
                                                 PropPubStrDomainMember = TypDimElement.HasElements ? TypDimElement.Elements().First().Name.LocalName : null
                                             });
                                        }
                                        else
                                        {
                                            ushort dimKey = 0;
                                            // Any non-typed member is treated as explicit: its
                                            // text must also be prefixed, so "ns:Member" stores
                                            // "Member" as the domain, and the dimension code is 0
                                            // when the name is not in the dictionary.
                                            PubPropDictionary.TryGetValue(TypDimElement.Attribute("dimension").Value.Split(':')[1], out dimKey);
                                            objContext.PropPubLstDimDom.Add(
                                             new ClsDimDom
                                             {
                                                 PropPubStrDimension = TypDimElement.Attribute("dimension").Value.Split(':')[1],
                                                 PropPubStrDimensionHashCode = dimKey,
                                                 PropPubStrDomain = TypDimElement.Value.Split(':')[1],
                                                 PropPubStrDomainMember = TypDimElement.HasElements ? TypDimElement.Elements().First().Name.LocalName : null
                                             });
                                        }
                                    }
                                }
                            }
                            // Added after all its dimensions are collected; a repeated context id
                            // throws ArgumentException.
                            contextCollection.Add(ContextId, ClsEleColl);
                        }
                        else if (!string.IsNullOrEmpty(ContextId = reader.GetAttribute("contextRef")))
                        {
                            // Reached for any element with a non-empty contextRef, including facts
                            // whose context is not in the collection, which are parsed and then
                            // dropped.
                            XElement srcTree = XElement.Parse(reader.ReadOuterXml());
                            ClsCollection contextChild;
                            // A fact is kept only if its context appeared earlier in the file.
                            if (contextCollection.TryGetValue(srcTree.Attribute("contextRef").Value, out contextChild))
                            {
                                List<ClsDimDom> context = new List<ClsDimDom>();
                                ClsContextRef resultItem = new ClsContextRef();
                                string str = srcTree.Attribute("contextRef").Value;
                                // Unless the reference contains the marker text checked here, one
                                // entry holding the fact's value is put in the fact's dimension
                                // list; with the marker the list stays empty.
                                if (!srcTree.Attribute("contextRef").Value.Contains("OOOOOOOO"))
                                {
                                    context.Add(new ClsDimDom
                                    {
                                        PropPubStrDimension = "",
                                        PropPubStrDimensionHashCode = 0,
                                        PropPubStrDomain = srcTree.Value,
                                        PropPubStrDomainMember = ""
                                    });
                                }

                                // Missing unit or decimals attributes become empty strings, while
                                // a missing id below becomes null.
                                resultItem.PropPubUnit = srcTree.Attribute("unitRef") != null ? srcTree.Attribute("unitRef").Value : "";
                                resultItem.PropPubDecimals = srcTree.Attribute("decimals") != null ? srcTree.Attribute("decimals").Value : "";
                                resultItem.PropPubStrPrimaryElement = srcTree.Name.LocalName;

                                ushort keyHashCode = 0;
                                // Code stays 0 for element names not in the dictionary, so such
                                // facts are stored but never rendered.
                                PubPropDictionary.TryGetValue(srcTree.Name.LocalName, out keyHashCode);
                                resultItem.PropPubStrPrimaryElementHashCode = keyHashCode;

                                resultItem.PropPubStrContextRef = srcTree.Attribute("contextRef").Value;

                                resultItem.PropPubStrValue = srcTree.Value;
                                resultItem.PropPubStrFootNoteId = srcTree.Attribute("id") != null ? srcTree.Attribute("id").Value : null;
                                resultItem.PropPubLstDimDom = context;
                                ContextCount++;
                                // Facts keep document order within their context, which decides
                                // which fact wins when two fill the same cell.
                                contextChild.ContextRefList.Add(resultItem);
                            }
                        }
                        else
                        {
                            // Skips a start element with no contextRef, moving the reader into its
                            // content so nested facts are still seen.
                            reader.Read();
                        }
                    }
                    else
                    {
                        reader.Read();
                    }
                }
            }
        }

		/// <summary>
		/// Builds a flat list of facts from the direct children of the root element that carry a
		/// contextRef; nested elements are not searched. Any failure returns null instead of
		/// throwing.
		/// </summary>
		public List<ClsContextRef> FunPubXBRLRendererProcessar(string StrInstancePath)
        {
            List<ClsContextRef> allContextRrefList;

            try
            {
                XDocument xmlDoc = null;

                try
                {
                    // A missing file leaves xmlDoc null, so the next line throws
                    // NullReferenceException, which the outer catch turns into a null result.
                    xmlDoc = XDocument.Load(StrInstancePath);
                }
                catch (FileNotFoundException)
                {
                }

                var allContextRef = xmlDoc.Elements().Elements().Where(p => p.Attribute("contextRef") != null);

                allContextRrefList = new List<ClsContextRef>();

                foreach (var element in allContextRef)
                {
                    List<ClsDimDom> context = new List<ClsDimDom>();

                    ClsContextRef resultItem = new ClsContextRef();
                    string[] strArr = element.Attribute("contextRef").Value.Split('_');

                    resultItem.PropPubUnit = element.Attribute("unitRef") != null ? element.Attribute("unitRef").Value : "";
                    resultItem.PropPubDecimals = element.Attribute("decimals") != null ? element.Attribute("decimals").Value : "";
                    resultItem.PropPubStrPrimaryElement = element.Name.LocalName;

                    ushort keyHashCode = 0;
                    // The lookup works as in FunPubGetContext: unknown names get code 0.
                    PubPropDictionary.TryGetValue(element.Name.LocalName, out keyHashCode);
                    resultItem.PropPubStrPrimaryElementHashCode = keyHashCode;

                    resultItem.PropPubStrContextRef = element.Attribute("contextRef").Value;

                    resultItem.PropPubStrValue = element.Value;

                    resultItem.PropPubStrFootNoteId = element.Attribute("id") != null ? element.Attribute("id").Value : null;
                    // Always an empty list here, which is why the general table's dimension filter
                    // lets every fact through.
                    resultItem.PropPubLstDimDom = context;
                    allContextRrefList.Add(resultItem);
                }
                return allContextRrefList;
            }
            catch (Exception)
            {
                // Every exception, parse errors included, becomes a null return, so callers must
                // check for null before using the list.
                return null;
            }
        }
	}
}
