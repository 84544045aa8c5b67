/*
 * Turns an XBRL instance into an HTML report page and returns the page's file name.
 * FunPubGetSegment parses the context elements with their explicit and typed segment members.
 * FunPubXBRLRendererProcessar parses the facts and decodes members from each contextRef string.
 * Every element or dimension local name is mapped through PubPropDictionary to a ushort code, and
 * the rendering switches branch on that code. NRDCSRRendering builds its whole page in memory and
 * writes it once. CRILCHtmlRendering empties the output file and then appends each finished
 * section through SaveLargeRenderData in page order, passing amounts through ValueAfterDivision
 * with the divider chosen at construction and pulling extra section 1 rows from a PreLnkBases
 * table through FunPubSelectStagClmnByPreLnkBaseId.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using System.Data;
using WelmeTro;


namespace CommonClass
{

    /// <summary>
    /// Instances are not shared state holders beyond two members: the name-to-code dictionary and
    /// the divider, both fixed in the constructor. A renderer object therefore reads the
    /// IsCRILCValueActual setting once and keeps the same divider for every later call on it.
    /// </summary>
    public class ClsCustomRendering
    {
        /// <summary>
        /// Amount divisor used by ValueAfterDivision in the CRILC page. It is 1 or 100000, set only
        /// in the constructor, so a fact value of 2500000 renders as 2500000 or as 25 depending on
        /// the setting.
        /// </summary>
        protected int divider;
        /// <summary>
        /// Maps the local part of an element or dimension name, the text after the prefix colon, to
        /// one of the const codes below. Fact and explicit-member parsing use TryGetValue, so an
        /// absent name gets 0, and 0 matches no case label because the codes start at 1.
        /// Typed-member parsing uses the indexer, so an unknown typed dimension name throws
        /// KeyNotFoundException.
        /// </summary>
        protected Dictionary<string, ushort> PubPropDictionary { get; set; }
        ///////////****************Dynamic Hashcode Assigned*******************//////////////

        protected const ushort constReturnName = 1; 
        /// <summary>
        /// The codes are const so they can serve as case labels in the rendering switches; the
        /// values run from 1 to 112 without gaps. Adding a rendered element takes both a const here
        /// and a dictionary entry in the constructor, otherwise its facts carry code 0 and fall
        /// through every switch.
        /// </summary>
        protected const ushort constReturnCode = 2;
        protected const ushort constNameOfReportingInstitution = 3;
        protected const ushort constValidationStatus = 4;
        protected const ushort constBankCode = 5;
        protected const ushort constReportStatus = 6;
        protected const ushort constReportingPeriodStartDate = 7;
        protected const ushort constReportForThePeriodEnded = 8;
        protected const ushort constReportingFrequency = 9;
        protected const ushort constDateOfAudit = 10;
        protected const ushort constReturnVersion = 11;
        protected const ushort constDateOfReport = 12;
        protected const ushort constNameOfSignatory = 13;
        protected const ushort constDesignationOfSignatory = 14;
        protected const ushort constPlaceOfSignature = 15;
        protected const ushort constDateOfDocumentAuthorisation = 16;
        protected const ushort constNonResidentDepositCodeScheme = 17;
        protected const ushort constAccountType = 18;
        protected const ushort constOriginalMaturity = 19;
        protected const ushort constRemainingMaturity = 20;
        protected const ushort constCountrySWIFTCode = 21;
        protected const ushort constAccountCurrencySWIFTCode = 22;
        protected const ushort constRecordTypeCode = 23;
        protected const ushort constRecordAmount = 24;
        protected const ushort constLegalEntityIdentifier = 25;
        protected const ushort constCorporateIdentityNumber = 26;
        protected const ushort constSectorCodeMaster = 27;
        protected const ushort constBankingArrangementMaster = 28;
        protected const ushort constInternalRating = 29;
        protected const ushort constExternalRating = 30;
        protected const ushort constAssetClassificationRLCMaster = 31;
        protected const ushort constDateOfNPAClassifiaction = 32;
        protected const ushort constDateFromWhichRestructuringSchemeBecameEfectiveIfAnyOfTheFacilityIsRestructured = 33;
        protected const ushort constBorrowerClassificationMaster = 34;
        protected const ushort constNPADueToForeignCountryRegulation = 35;
        protected const ushort constTypeOfSMAMaster = 36;
        protected const ushort constDateOfSMAClassifiaction = 37;
        protected const ushort constResolutionPlanStatusMaster = 38;
        protected const ushort constDateOfFilingWithNCLT = 39;
        protected const ushort constDateOfAdmissionInNCLT = 40;
        protected const ushort constLoanBuyoutOrTakeoverStatusMaster = 41;
        protected const ushort constDateOfBuyoutOrTakeover = 42;
        protected const ushort constAggregateWorkingCapitalLimitSanctionedForFundedExposure = 43;
        protected const ushort constAggregateLimitSanctionedForFundedExposure = 44;
        protected const ushort constAmountOutstandingForFundedExposureForCashAndCreditOverdraft = 45;
        protected const ushort constAmountOutstandingForFundedExposureForWorkingCapitalDemandLoan = 46;
        protected const ushort constAmountOutstandingForFundedExposureForInlandBills = 47;
        protected const ushort constAmountOutstandingForFundedExposureForPackingCredit = 48;
        protected const ushort constAmountOutstandingForFundedExposureForExportBills = 49;
        protected const ushort constAmountOutstandingForFundedExposureForTermLoan = 50;
        protected const ushort constAmountOutstandingForFundedExposureForBillsDiscountedInRespectOfSalesOnDeferredPaymentBasis = 51;
        protected const ushort constAmountOutstandingForFundedExposureForOtherFundedExposures = 52;
        protected const ushort constAggregateAmountOutstandingForFundedExposure = 53;
        protected const ushort constAmountEligibleForNettingFromFundedExposure = 54;
        protected const ushort constFundedCreditExposure = 55;
        protected const ushort constAggregateAmountOutstandingForSecuredFundedExposure = 56;
        protected const ushort constAggregateLimitSanctionedForNonFundedExposure = 57;
        protected const ushort constAmountOutstandingForNonFundedExposureForLetterOfCredit = 58;
        protected const ushort constAmountOutstandingForNonFundedExposureForGuarantees = 59;
        protected const ushort constAmountOutstandingForNonFundedExposureForAcceptances = 60;
        protected const ushort constAmountOfForeignExchangeContracts = 61;
        protected const ushort constAmountOfInterestRateDerivativesIncludingForeignInterestRateDerivatives = 62;
        protected const ushort constAmountOutstandingForFundedExposureForOtherNonFundedExposures = 63;
        protected const ushort constAggregateAmountOutstandingForNonFundedExposure = 64;
        protected const ushort constAmountEligibleForNettingFromNonFundedExposure = 65;
        protected const ushort constNonFundedCreditExposure = 66;
        protected const ushort constAggregateLimitSanctioned = 67;
        protected const ushort constAggregateAmountOutstanding = 68;
        protected const ushort constTotalAmountOutstandingOfWhichAdditionalFinanceClassifiedAsStandard = 69;
        protected const ushort constAggregateCreditExposure = 70;
        protected const ushort constAggregateCreditExposureAsPercentageOfCapitalFunds = 71;
        protected const ushort constAggregateInvestmentExposure = 72;
        protected const ushort constAggregateExposure = 73;
        protected const ushort constOfTotalExposureForeignCurrencyExposure = 74;
        protected const ushort constAggregateExposureAsPercentageOfCapitalFunds = 75;
        protected const ushort constExposureThroughOverseasBranchesOfIndianBanksOutOfTotalExposure = 76;
        protected const ushort constAmountOfAggregateProvisionsHeldForNPAs = 77;
        protected const ushort constDICGCAndOtherClaims = 78;
        protected const ushort constAmountOfUnsecuredAmountOutstandingOfTotalAmountOutstanding = 79;
        protected const ushort constBalanceInCurrentAccounts = 80;
        protected const ushort constAmountWrittenOffOutstandingInTheBooksOfTheBank = 81;
        protected const ushort constDateWhenPrudentiallyOrTechnicallyWrittenOff = 82;
        protected const ushort constTotalCreditSummationDuringTheReportingPeriod = 83;
        protected const ushort constTotalDebitSummationDuringTheReportingPeriod = 84;
        protected const ushort constReasonsForCategorisingAsNonCooperativeBorrower = 85;
        protected const ushort constDirectorIdentificationNumber = 86;
        protected const ushort constStatusOfDirectorMaster = 87;
        /// <summary>
        /// The Axis codes together with GroupBorrowerCode are matched against dimension codes
        /// (PropPubStrDimensionHashCode) rather than fact codes, because in the CRILC sections
        /// these values come from typed members of a context's segment, not from facts.
        /// </summary>
        protected const ushort constCustomerPermanentAccountNumberAxis = 88;
        protected const ushort constCustomerNameAxis = 89;
        protected const ushort constGroupBorrowerCode = 90;
        protected const ushort constGroupAxis = 91;
        protected const ushort constIndustryCodeAxis = 92;
        protected const ushort constIndustryNameAxis = 93;
        protected const ushort constLeadBankNameAxis = 94;
        protected const ushort constNameOfDirectorAxis = 95;
        protected const ushort constWhetherNilReporting = 96;
        protected const ushort constAuthorisedSignatoryMobileNumber = 97;
        protected const ushort constEMailIDOfAuthorisedReportingOfficial = 98;
        protected const ushort constAuthorisedSignatoryLandlineNumber = 99;
        protected const ushort constDateOfClassificationAsWilfulDefault = 100;
        protected const ushort constWhetherClassifiedAsRFAOrFraud = 101;
        protected const ushort constDateOfClassificationAsRFAOrFraud = 102;
        protected const ushort constWhetherHavingCCOrODFacility = 103;
        protected const ushort constAggregateCreditExposurePostCRMAndPostCCF = 104;
        protected const ushort constIntradayCreditLimitOfAggregateWorkingCapitalLimitSanctionedForFundedExposure = 105;
        protected const ushort constAggregateExposurePostCRMAndPostCCF = 106;
        protected const ushort constWriteOffThroughSettlement = 107;
        protected const ushort constOtherWriteOffs = 108;
        protected const ushort constAggregateWriteOffs = 109;
        protected const ushort constOnlyCurrentAccount = 110;
        /// <summary>
        /// OnlyCurrentAccount is read by section 3. RegulatoryCapital and CapitalInfusion have
        /// dictionary entries, but the capital funds table finds those facts by substring tests on
        /// the element name instead of by these codes.
        /// </summary>
        protected const ushort constRegulatoryCapital = 111;
        protected const ushort constCapitalInfusion = 112;

        /// <summary>
        /// Builds the name-to-code dictionary and derives divider from configuration. The
        /// collection initializer calls Add for each pair, so listing one name twice would throw
        /// ArgumentException during construction, before any rendering can run.
        /// </summary>
        public ClsCustomRendering()
        {
            // Keys use the default ordinal, case-sensitive comparer, so a key must equal the
            // element's local name in the instance character for character to receive its code.
            PubPropDictionary = new Dictionary<string, ushort>()
            {            
                { "ReturnName",constReturnName},   
                { "ReturnCode",constReturnCode},
                { "NameOfReportingInstitution",constNameOfReportingInstitution},
                { "ValidationStatus",constValidationStatus},    
 { "BankCode",constBankCode},            
 { "ReportStatus",constReportStatus },           
 { "ReportingPeriodStartDate",constReportingPeriodStartDate},            
 { "ReportForThePeriodEnded",constReportForThePeriodEnded},              
 { "ReportingFrequency",constReportingFrequency},             
 { "DateOfAudit",constDateOfAudit},           
 { "ReturnVersion",constReturnVersion},           
 { "DateOfReport",constDateOfReport},            
 { "NameOfSignatory",constNameOfSignatory},          
 { "DesignationOfSignatory",constDesignationOfSignatory},            
 { "PlaceOfSignature",constPlaceOfSignature},             
 { "DateOfDocumentAuthorisation",constDateOfDocumentAuthorisation},                
 { "NonResidentDepositCodeScheme",constNonResidentDepositCodeScheme},            
 { "AccountType",constAccountType},          
 { "OriginalMaturity",constOriginalMaturity},           
 { "RemainingMaturity",constRemainingMaturity},             
 { "CountrySWIFTCode",constCountrySWIFTCode},             
 { "AccountCurrencySWIFTCode",constAccountCurrencySWIFTCode},               
 { "RecordTypeCode",constRecordTypeCode},           
 { "RecordAmount",constRecordAmount},           
 { "LegalEntityIdentifier",constLegalEntityIdentifier},              
 { "CorporateIdentityNumber",constCorporateIdentityNumber },             
 { "SectorCodeMaster",constSectorCodeMaster},            
 { "BankingArrangementMaster",constBankingArrangementMaster},              
 { "InternalRating",constInternalRating},           
 { "ExternalRating",constExternalRating},            
 { "AssetClassificationRLCMaster",constAssetClassificationRLCMaster},                
 { "DateOfNPAClassifiaction",constDateOfNPAClassifiaction},              
 { "DateFromWhichRestructuringSchemeBecameEfectiveIfAnyOfTheFacilityIsRestructured",constDateFromWhichRestructuringSchemeBecameEfectiveIfAnyOfTheFacilityIsRestructured},            
 { "BorrowerClassificationMaster",constBorrowerClassificationMaster},                
 { "NPADueToForeignCountryRegulation",constNPADueToForeignCountryRegulation},               
 { "TypeOfSMAMaster",constTypeOfSMAMaster},             
 { "DateOfSMAClassifiaction",constDateOfSMAClassifiaction},             
 { "ResolutionPlanStatusMaster",constResolutionPlanStatusMaster},              
 { "DateOfFilingWithNCLT",constDateOfFilingWithNCLT},           
 { "DateOfAdmissionInNCLT",constDateOfAdmissionInNCLT},           
 { "LoanBuyoutOrTakeoverStatusMaster",constLoanBuyoutOrTakeoverStatusMaster},              
 { "DateOfBuyoutOrTakeover",constDateOfBuyoutOrTakeover},             
 { "AggregateWorkingCapitalLimitSanctionedForFundedExposure",constAggregateWorkingCapitalLimitSanctionedForFundedExposure},                 
 { "AggregateLimitSanctionedForFundedExposure",constAggregateLimitSanctionedForFundedExposure},               
 { "AmountOutstandingForFundedExposureForCashAndCreditOverdraft",constAmountOutstandingForFundedExposureForCashAndCreditOverdraft},            
 { "AmountOutstandingForFundedExposureForWorkingCapitalDemandLoan",constAmountOutstandingForFundedExposureForWorkingCapitalDemandLoan},             
 { "AmountOutstandingForFundedExposureForInlandBills",constAmountOutstandingForFundedExposureForInlandBills},            
 { "AmountOutstandingForFundedExposureForPackingCredit",constAmountOutstandingForFundedExposureForPackingCredit},            
 { "AmountOutstandingForFundedExposureForExportBills",constAmountOutstandingForFundedExposureForExportBills},            
 { "AmountOutstandingForFundedExposureForTermLoan",constAmountOutstandingForFundedExposureForTermLoan},             
 { "AmountOutstandingForFundedExposureForBillsDiscountedInRespectOfSalesOnDeferredPaymentBasis",constAmountOutstandingForFundedExposureForBillsDiscountedInRespectOfSalesOnDeferredPaymentBasis},                 
 { "AmountOutstandingForFundedExposureForOtherFundedExposures",constAmountOutstandingForFundedExposureForOtherFundedExposures },                
 { "AggregateAmountOutstandingForFundedExposure",constAggregateAmountOutstandingForFundedExposure},               
 { "AmountEligibleForNettingFromFundedExposure",constAmountEligibleForNettingFromFundedExposure},             
 { "FundedCreditExposure",constFundedCreditExposure},            
 { "AggregateAmountOutstandingForSecuredFundedExposure",constAggregateAmountOutstandingForSecuredFundedExposure},               
 { "AggregateLimitSanctionedForNonFundedExposure",constAggregateLimitSanctionedForNonFundedExposure },               
 { "AmountOutstandingForNonFundedExposureForLetterOfCredit",constAmountOutstandingForNonFundedExposureForLetterOfCredit},            
 { "AmountOutstandingForNonFundedExposureForGuarantees",constAmountOutstandingForNonFundedExposureForGuarantees},             
 { "AmountOutstandingForNonFundedExposureForAcceptances",constAmountOutstandingForNonFundedExposureForAcceptances},             
 { "AmountOfForeignExchangeContracts",constAmountOfForeignExchangeContracts},             
 { "AmountOfInterestRateDerivativesIncludingForeignInterestRateDerivatives",constAmountOfInterestRateDerivativesIncludingForeignInterestRateDerivatives},                 
 { "AmountOutstandingForFundedExposureForOtherNonFundedExposures",constAmountOutstandingForFundedExposureForOtherNonFundedExposures},               
 { "AggregateAmountOutstandingForNonFundedExposure",constAggregateAmountOutstandingForNonFundedExposure },                
 { "AmountEligibleForNettingFromNonFundedExposure",constAmountEligibleForNettingFromNonFundedExposure},             
 { "NonFundedCreditExposure",constNonFundedCreditExposure},             
 { "AggregateLimitSanctioned",constAggregateLimitSanctioned},              
 { "AggregateAmountOutstanding",constAggregateAmountOutstanding},            
 { "TotalAmountOutstandingOfWhichAdditionalFinanceClassifiedAsStandard",constTotalAmountOutstandingOfWhichAdditionalFinanceClassifiedAsStandard},              
 { "AggregateCreditExposure",constAggregateCreditExposure },             
 { "AggregateCreditExposureAsPercentageOfCapitalFunds",constAggregateCreditExposureAsPercentageOfCapitalFunds},               
 { "AggregateInvestmentExposure",constAggregateInvestmentExposure},            
 { "AggregateExposure",constAggregateExposure},            
 { "OfTotalExposureForeignCurrencyExposure",constOfTotalExposureForeignCurrencyExposure},               
 { "AggregateExposureAsPercentageOfCapitalFunds",constAggregateExposureAsPercentageOfCapitalFunds},               
 { "ExposureThroughOverseasBranchesOfIndianBanksOutOfTotalExposure",constExposureThroughOverseasBranchesOfIndianBanksOutOfTotalExposure },                
 { "AmountOfAggregateProvisionsHeldForNPAs",constAmountOfAggregateProvisionsHeldForNPAs},            
 { "DICGCAndOtherClaims",constDICGCAndOtherClaims},              
 { "AmountOfUnsecuredAmountOutstandingOfTotalAmountOutstanding",constAmountOfUnsecuredAmountOutstandingOfTotalAmountOutstanding},              
 { "BalanceInCurrentAccounts",constBalanceInCurrentAccounts},              
 { "AmountWrittenOffOutstandingInTheBooksOfTheBank",constAmountWrittenOffOutstandingInTheBooksOfTheBank },               
 { "DateWhenPrudentiallyOrTechnicallyWrittenOff",constDateWhenPrudentiallyOrTechnicallyWrittenOff},             
 { "TotalCreditSummationDuringTheReportingPeriod",constTotalCreditSummationDuringTheReportingPeriod},             
 { "TotalDebitSummationDuringTheReportingPeriod",constTotalDebitSummationDuringTheReportingPeriod},             
 { "ReasonsForCategorisingAsNonCooperativeBorrower",constReasonsForCategorisingAsNonCooperativeBorrower},               
 { "DirectorIdentificationNumber",constDirectorIdentificationNumber},              
 { "StatusOfDirectorMaster",constStatusOfDirectorMaster},              
 { "CustomerPermanentAccountNumberAxis",constCustomerPermanentAccountNumberAxis},               
 { "CustomerNameAxis",constCustomerNameAxis},               
 { "GroupBorrowerCode",constGroupBorrowerCode},            
 { "GroupAxis",constGroupAxis },            
 { "IndustryCodeAxis",constIndustryCodeAxis},               
 { "IndustryNameAxis",constIndustryNameAxis },               
 { "LeadBankNameAxis",constLeadBankNameAxis},               
 { "NameOfDirectorAxis",constNameOfDirectorAxis},               
 { "WhetherNilReporting",constWhetherNilReporting},              
 { "AuthorisedSignatoryMobileNumber",constAuthorisedSignatoryMobileNumber},             
 { "EMailIDOfAuthorisedReportingOfficial",constEMailIDOfAuthorisedReportingOfficial },              
 { "AuthorisedSignatoryLandlineNumber",constAuthorisedSignatoryLandlineNumber},               
 { "DateOfClassificationAsWilfulDefault",constDateOfClassificationAsWilfulDefault },                
 { "WhetherClassifiedAsRFAOrFraud",constWhetherClassifiedAsRFAOrFraud},             
 { "DateOfClassificationAsRFAOrFraud",constDateOfClassificationAsRFAOrFraud},              
 { "WhetherHavingCCOrODFacility",constWhetherHavingCCOrODFacility},               
 { "AggregateCreditExposurePostCRMAndPostCCF",constAggregateCreditExposurePostCRMAndPostCCF},               
 { "IntradayCreditLimitOfAggregateWorkingCapitalLimitSanctionedForFundedExposure", constIntradayCreditLimitOfAggregateWorkingCapitalLimitSanctionedForFundedExposure},              
 { "AggregateExposurePostCRMAndPostCCF",constAggregateExposurePostCRMAndPostCCF},              
 { "WriteOffThroughSettlement",constWriteOffThroughSettlement},              
 { "OtherWriteOffs",constOtherWriteOffs},              
 { "AggregateWriteOffs",constAggregateWriteOffs },                
 { "OnlyCurrentAccount",constOnlyCurrentAccount},            
 { "RegulatoryCapital",constRegulatoryCapital},             
 { "CapitalInfusion",constCapitalInfusion},
            };
            // Convert.ToBoolean accepts true or false in any letter case and returns false when
            // Config.Get yields null. Any other text throws FormatException, which makes
            // construction fail.
            bool IsCRILCValueActual = System.Convert.ToBoolean(Config.Get("IsCRILCValueActual"));
            // Defaults to 1 so amounts are shown exactly as in the instance unless the setting is
            // true.
            divider = 1;
            if (IsCRILCValueActual)
            {
                // With the setting on, every amount passed through ValueAfterDivision is divided
                // by 100000; for example 1250000 becomes 12.5. Percentage cells and text or date
                // cells are never divided.
                divider = 100000;
            }

        }

        /// <summary>
        /// Renders a page with a general info table, a non-resident deposit table and a sign info
        /// table, then writes it under RepositoryPath + RenderPath + IntReturnId. The markup is
        /// gathered in sbMain and written once at the end, so nothing reaches disk if parsing or
        /// building throws first. Only the file name is returned, not the folder, so callers must
        /// rebuild the folder from the same settings to open the page.
        /// </summary>
        public string NRDCSRRendering(int IntReturnId, string StrInstancePath)
        {
            StringBuilder sbMain = new StringBuilder();


            // ***********************Html CSS Element Setting************************
            sbMain.Append(@"<style type='text/css'>
    table {
background-color: #C0C0C0;
}
th {
background-color: #fcfcfc;
  padding: 5px 8px;
}
td {
background-color: #ffffff;
  padding: 5px 8px;
}
thead {
 
  color: #fff;
}

td {
  border-bottom: 1px solid #cecfd5;
  border-right: 1px solid #cecfd5;
}
td:first-child {
  border-left: 1px solid #cecfd5;
}
</style>
");

            // ********************End*******************************************

            // **********************Segment Context and Context Ref Variable Estabilish The Data From Xbrli *********
            FunPubGetSegment(StrInstancePath);
            // Each entry is one fact. Its PropPubLstDimDom holds the members decoded from its
            // contextRef, and that count splits the facts below into undimensioned ones for
            // general and sign info and dimensioned ones for deposit rows.
            // FunPubXBRLRendererProcessar returns null when it catches an exception, and Where
            // over a null source then throws ArgumentNullException.
            List<ClsContextRef> ContxRefList = FunPubXBRLRendererProcessar(StrInstancePath);

            // *********************End ***********************************
            // *********************General and sign Info Table Declaration Part ********************),
            string strGeneralTable = @"<Table><tr><th colspan='2'>General Info</th></tr>";
            // Sign info rows are collected in the same pass as general rows, but they are placed
            // on the page after the deposit table.
            string strSignInfoTable = @"<Table><tr><th colspan='2'>Sign Info</th></tr>";
            //********************End ***********************************

            // *********************General and Sign Info PartTable assign data and rendering *********************
            foreach (ClsContextRef Obj in ContxRefList.Where(x => x.PropPubLstDimDom.Count() <= 0))
            {
                // Dispatch uses the code looked up from the fact's element name. Facts whose name
                // is not in PubPropDictionary carry 0 and are dropped, as are known codes without
                // a case here. Rows follow the order of the facts in the instance, not the order
                // of these cases, and a fact repeated in the instance gives a repeated row.
                switch (Obj.PropPubStrPrimaryElementHashCode)
                {
                    case constReturnName:
                        strGeneralTable += "<tr><th>Return Name</th>";
                        // Values are HTML-encoded so characters such as < or & in the instance
                        // text show literally instead of being read as markup.
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constReturnCode:
                        strGeneralTable += "<tr><th>Return Code</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constNameOfReportingInstitution:
                        strGeneralTable += "<tr><th>Name Of Reporting Institution</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constValidationStatus:
                        strGeneralTable += "<tr><th>Validation Status</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constBankCode:
                        strGeneralTable += "<tr><th>Bank Code</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constReportStatus:
                        strGeneralTable += "<tr><th>Report Status</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constReportingPeriodStartDate:
                        strGeneralTable += "<tr><th>Reporting Period Start Date</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constReportForThePeriodEnded:
                        strGeneralTable += "<tr><th>Report For The Year Ended</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constReportingFrequency:
                        strGeneralTable += "<tr><th>Reporting Frequency</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constDateOfAudit:
                        strGeneralTable += "<tr><th>Date Of Audit</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constReturnVersion:
                        strGeneralTable += "<tr><th>Return Version</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constDateOfReport:
                        strGeneralTable += "<tr><th>Date Of Report</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;
                    // The four signatory codes write to the second table; every other matched code
                    // in this switch writes to the general table.
                    case constNameOfSignatory:
                        strSignInfoTable += "<tr><th>Name Of Signatory</th>";
                        strSignInfoTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constDesignationOfSignatory:
                        strSignInfoTable += "<tr><th>Designation Of Signatory</th>";
                        strSignInfoTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constPlaceOfSignature:
                        strSignInfoTable += "<tr><th>Place Of Signature</th>";
                        strSignInfoTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constDateOfDocumentAuthorisation:
                        strSignInfoTable += "<tr><th>Date Of Document Authorisation</th>";
                        strSignInfoTable += "<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>";
                        break;

                }
            }
            // Both tables are closed after the loop, so each stays well formed even when no fact
            // matched and it holds only its heading row.
            strGeneralTable += "</Table>";
            strSignInfoTable += "</Table>";
            // *********************************End ***************************************


            //************* Non Residential Deposite  Table Declaration Part ********************),
            StringBuilder strNonResidentialDepositeTable = new StringBuilder();
            // Nine columns: a serial number plus the eight deposit values appended by the loop
            // below.
            strNonResidentialDepositeTable.Append(@"<Table><tr><th colspan='9'>Non Resident  Deposit</th></tr>");
            // The heading cells follow the same left-to-right order as the cases below, which is
            // the only thing tying each value to its heading.
            strNonResidentialDepositeTable.Append(@"<tr><th>Sr No</th>");
            strNonResidentialDepositeTable.Append(@"<th>NRD Code Scheme</th>");
            strNonResidentialDepositeTable.Append(@"<th>Account Type</th>");
            strNonResidentialDepositeTable.Append(@"<th>Original Maturity</th>");
            strNonResidentialDepositeTable.Append(@"<th>Remaining Maturity</th>");
            strNonResidentialDepositeTable.Append(@"<th>Country  Code</th>");
            strNonResidentialDepositeTable.Append(@"<th>Currency Code</th>");
            strNonResidentialDepositeTable.Append(@"<th>Record Type</th>");
            strNonResidentialDepositeTable.Append(@"<th>Record Amount</td></th>");
            //****************End ****************************************
            // *****************Non Residential Data assign Dynamically  Table Declaration Part ********************),
            int loopvariableoftabIndex = 0;
            // A deposit record is assembled by position. The scheme-code fact opens a row and
            // takes the next serial number, the six middle codes each add one cell, and the
            // record-amount fact closes the row. The table therefore depends on the instance
            // listing each record's facts in that column order; a missing or reordered fact shifts
            // cells or leaves a row open.
            foreach (ClsContextRef Obj in ContxRefList.Where(x => x.PropPubLstDimDom.Count() > 0))
            {
                switch (Obj.PropPubStrPrimaryElementHashCode)
                {
                    case constNonResidentDepositCodeScheme:
                        // Pre-increment makes numbering start at 1: the first scheme-code fact
                        // gets 1 and the second gets 2.
                        strNonResidentialDepositeTable.Append("<tr><td>" + ++loopvariableoftabIndex + "</td>");
                        strNonResidentialDepositeTable.Append("<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td>");
                        break;
                    // Middle codes append one cell each without checking that a row has been
                    // opened.
                    case constAccountType:
                        strNonResidentialDepositeTable.Append("<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td>");
                        break;
                    case constOriginalMaturity:
                        strNonResidentialDepositeTable.Append("<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td>");
                        break;
                    case constRemainingMaturity:
                        strNonResidentialDepositeTable.Append("<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td>");
                        break;
                    case constCountrySWIFTCode:
                        strNonResidentialDepositeTable.Append("<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td>");
                        break;
                    case constAccountCurrencySWIFTCode:
                        strNonResidentialDepositeTable.Append("<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td>");
                        break;
                    case constRecordTypeCode:
                        strNonResidentialDepositeTable.Append("<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td>");
                        break;
                    case constRecordAmount:
                        // This case ends the row, so a record-amount fact must be the last fact of
                        // each record.
                        strNonResidentialDepositeTable.Append("<td>" + WebUtility.HtmlEncode(Obj.PropPubStrValue) + "</td></tr>");
                        break;
                }
            }
            //*******************End*****************************************
            // *********************Close BackTag Part  ********************),
            strNonResidentialDepositeTable.Append("</table>");
            // ****************************End ******************************************


            // *********************All table combained and write in html path ********************),
            sbMain.Append(strGeneralTable + "<br><br>");
            // Appending the StringBuilder with + calls its ToString, so the deposit markup is
            // copied into sbMain here. Page order is general info, deposits, then sign info,
            // whatever the order of facts in the instance.
            sbMain.Append(strNonResidentialDepositeTable + "<br><br>");
            sbMain.Append(strSignInfoTable);
            // **********************End ********************************************************



            // ***********************Getaing Html Path From Instance and Web Config then the file write at the specific path  ********************),
            string HtmlFileWritePath = new FileInfo(StrInstancePath).Name.Replace(new FileInfo(StrInstancePath).Extension, "").Replace("_Instance", "_Render") + ".html";
            // The folder is plain string concatenation of RepositoryPath, RenderPath and the
            // return id, so the two settings must carry their own trailing separators for the
            // parts to form a valid path. CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(Config.Get("RepositoryPath") +
            Config.Get("RenderPath") + IntReturnId.ToString()))
            {
                Directory.CreateDirectory(Config.Get("RepositoryPath") +
                Config.Get("RenderPath") + IntReturnId.ToString());
            }
            // Path.Combine adds the file name to that folder. A StreamWriter opened with only a
            // path overwrites an existing file, so rendering the same instance again replaces the
            // earlier page.
            using (StreamWriter outputFile = new StreamWriter(Path.Combine(Config.Get("RepositoryPath") +
             Config.Get("RenderPath") + IntReturnId.ToString() + Path.DirectorySeparatorChar,
             HtmlFileWritePath)))
            {
                // WriteLine adds a line terminator after the markup; leaving the using block
                // flushes and closes the file before the name is returned.
                outputFile.WriteLine(sbMain.ToString());
            }
            //**********************End ***********************************************************  
            return HtmlFileWritePath;

        }
        /// <summary>
        /// Entry point for the CRILC page: it logs a timestamp to the console and passes all three
        /// arguments to CRILCHtmlRendering, returning that method's file name unchanged.
        /// </summary>
        public string CRILCRendering(int intReturnId, string strInstancePath, int ProcessId)
        {

            Console.WriteLine("asf" + DateTime.Now.ToString());
            return CRILCHtmlRendering(intReturnId, strInstancePath, ProcessId);
        }

        //******Get Divide Value*******
        public double ValueAfterDivision(string PropPubStrValue, int divider)
        {
            return Convert.ToDouble(PropPubStrValue) / divider;
        }

        //**********GET Segment*************************

        public List<ClsContext> FunPubGetSegment(string StrInstancePath)
        {
            // Parses every context of the instance into a ClsContext holding its id and two member
            // lists, explicit and typed, kept in document order.
            XDocument xdoc = null;
            // A missing file is only reported on the console; xdoc then stays null and the query
            // below throws NullReferenceException to the caller. Other load errors, such as
            // malformed XML, are not caught here at all.
            try
            {
                // XDocument.Load reads the whole file into memory. Each parsing method loads the
                // instance separately, so one render reads it at least twice.
                xdoc = XDocument.Load(StrInstancePath);
            }
            catch (FileNotFoundException Ex)
            {
                Console.WriteLine(Ex.Message);
            }
            // Only direct children of the root element are examined, which is where XBRL places
            // contexts. The id attribute is required because facts refer to it and the CRILC
            // sections match suffixes of it. The query is lazy and runs when the loop enumerates
            // it.
            var Lstcontext = from p in xdoc.Elements().Elements()
                             where p.Attribute("id") != null
                                    && p.Name.LocalName == "context"
                             select p;
            List<ClsContext> LstFundedFinance = new List<ClsContext>();
            foreach (var element in Lstcontext)
            {
                ClsContext propPubClContextobj = new ClsContext();

                // ******************Getting Context ID ************* 

                propPubClContextobj.PropPubStrContextID = element.Attribute("id").Value;

                // ******************End Getting Context ID ************* 

                // ******************GETTING DIMENSION and Domain ************* 

                List<ClsDimDom> LstPubClDimdom = new List<ClsDimDom>();

                // Typed and explicit members are kept apart: typed members carry free text such as
                // a PAN or a customer name, explicit members carry a member name from the
                // taxonomy.
                List<ClsDimDom> LstPubClDimdomTyped = new List<ClsDimDom>();

                // Grandchildren of the context are scanned, which reaches a segment placed inside
                // entity; only an element whose local name is segment is read.
                foreach (var element2 in element.Elements().Elements())
                {

                    if (element2.Name.LocalName == "segment")
                    {
                        foreach (var element3 in element2.Elements())
                        {
                            // A typed member's text is kept whole because the text is the data
                            // itself, for example a customer name.
                            if (element3.Name.LocalName == "typedMember")
                            {

                                // The dimension attribute has the form prefix:LocalName and index
                                // 1 keeps LocalName. The code comes from the indexer, so a typed
                                // dimension missing from PubPropDictionary throws
                                // KeyNotFoundException and ends the parse. PropPubStrDomainMember
                                // is the local name of the member's first child element, or null
                                // when it has none.
                                LstPubClDimdomTyped.Add(new ClsDimDom
                                {
                                    PropPubStrDimension = element3.Attribute("dimension").Value.Split(':')[1],
                                    PropPubStrDimensionHashCode = PubPropDictionary[element3.Attribute("dimension").Value.Split(':')[1]],
                                    PropPubStrDomain = element3.Value,
                                    PropPubStrDomainMember = element3.HasElements ? element3.Elements().First().Name.LocalName : null
                                }
                                );


                            }
                            else
                            {
                                // Explicit members look their dimension up with TryGetValue, so an
                                // unknown explicit dimension is kept with code 0 instead of
                                // stopping the parse.
                                ushort hashcode = 0;
                                PubPropDictionary.TryGetValue(element3.Attribute("dimension").Value.Split(':')[1], out hashcode);

                                // Member text also has the form prefix:MemberName and only the
                                // part after the colon is stored; a value abc:TierIMember is
                                // stored as TierIMember. Text without a colon throws
                                // IndexOutOfRangeException.
                                LstPubClDimdom.Add(new ClsDimDom
                                {
                                    PropPubStrDimension = element3.Attribute("dimension").Value.Split(':')[1],
                                    PropPubStrDimensionHashCode = hashcode,
                                    PropPubStrDomain = element3.Value.Split(':')[1],
                                    PropPubStrDomainMember = element3.HasElements ? element3.Elements().First().Name.LocalName : null
                                }
                                );
                            }
                        }
                        // ******************END GETTING DIMENSION and Domain ************* 
                        //************ Now Assigning LstDimDom to Base Instance ***********
                        propPubClContextobj.PropPubLstTypedDimDom = LstPubClDimdomTyped;
                        // Both lists are assigned only when a segment exists, so a context without
                        // one keeps whatever ClsContext gives these properties initially.
                        // CRILCHtmlRendering filters on PropPubLstDimDom != null before counting
                        // members.
                        propPubClContextobj.PropPubLstDimDom = LstPubClDimdom;
                        //************ End Now Assigning LstDimDom to Base Instance ************
                    }


                }
                // Every context is added, with or without a segment, in document order. That order
                // decides which context First() returns when the CRILC sections look up an id
                // suffix shared by several contexts.
                LstFundedFinance.Add(propPubClContextobj);
            }//Lstcontext end
            return LstFundedFinance;
        }

        /// <summary>
        /// Parses every fact into a ClsContextRef: value, unit, decimals, element name and its
        /// dictionary code, plus dates and members decoded from the contextRef string rather than
        /// from the context element. Decoding expects ids made of underscore-separated parts: a
        /// kind prefix asof or fromto, the date part or parts, then one part per member. Any
        /// exception, including a missing file, makes the method return null.
        /// </summary>
        public List<ClsContextRef> FunPubXBRLRendererProcessar(string StrInstancePath)  //for ContextRef
        {
            try
            {
                XDocument xdoc = null;
                try
                {
                    // A FileNotFoundException leaves xdoc null; the query below then throws, and
                    // the outer catch turns that into a null result.
                    xdoc = XDocument.Load(StrInstancePath);
                }
                catch (FileNotFoundException) { }
                // A fact is any top-level element with a contextRef attribute; contexts and units
                // have none and are skipped.
                var Lstcontext = from p in xdoc.Elements().Elements()
                                 where p.Attribute("contextRef") != null
                                 select p;
                List<ClsContextRef> lstPubClContextRefObj = new List<ClsContextRef>();
                string[] value = null;
                foreach (var element in Lstcontext)
                {
                    List<ClsDimDom> LstPubClDimdom = new List<ClsDimDom>();
                    ClsContextRef propPubClContextRefObj = new ClsContextRef();
                    // For example asof_D_TierIMember splits into asof, D and TierIMember, and
                    // fromto_D1_D2_AMember splits into fromto, D1, D2 and AMember. The split is on
                    // every underscore, so a date or member text containing an underscore becomes
                    // several parts.
                    value = element.Attribute("contextRef").Value.Split('_');
                    // For asof ids, part 1 is stored as the to-date and members start at index 2;
                    // an id of only asof_D yields no members and the fact counts as undimensioned.
                    if (value[0] == "asof")
                    {
                         propPubClContextRefObj.PropPubStrToDate = value[1];



                         // Each remaining part becomes a ClsDimDom holding only the domain text,
                         // with an empty dimension name and code 0. Code that needs dimension
                         // codes must therefore use the contexts from FunPubGetSegment. Parts
                         // containing the text OOOOOOOO are not added.
                         for (int i = 2; i < value.Length; i++)
                         {
                            if (!value[i].Contains("OOOOOOOO"))
                            {
                             LstPubClDimdom.Add(new ClsDimDom
                             {
                                 PropPubStrDimension = "",
                                 PropPubStrDimensionHashCode = 0,
                                 PropPubStrDomain = value[i],
                                 PropPubStrDomainMember = ""

                             });
                         }
                        }

                    }

                    else if (value[0] == "fromto")
                    {
                         // For fromto ids, part 1 is stored as the to-date and part 2 as the
                         // from-date, and members start at index 3. A contextRef with any other
                         // prefix gets no dates and no members, so the renderers treat its fact as
                         // undimensioned.
                         propPubClContextRefObj.PropPubStrToDate = value[1];
                         propPubClContextRefObj.PropPubStrFromDate = value[2];


                        for (int i = 3; i < value.Length; i++)
                        {
                            if (!element.Attribute("contextRef").Value.Split('_')[i].Contains("OOOOOOOO"))
                            {
                            LstPubClDimdom.Add(new ClsDimDom
                            {
                                PropPubStrDimension = "",
                                PropPubStrDimensionHashCode = 0,
                                PropPubStrDomain = element.Attribute("contextRef").Value.Split('_')[i],
                                PropPubStrDomainMember = ""

                            });
                        }
                        }
                    }
                    //***************Assigning Value  ***************************************    

                    propPubClContextRefObj.PropPubUnit = element.Attribute("unitRef") != null ? element.Attribute("unitRef").Value : "";
                    // Missing unitRef or decimals attributes become empty strings, which is what
                    // text facts get.
                    propPubClContextRefObj.PropPubDecimals = element.Attribute("decimals") != null ? element.Attribute("decimals").Value : "";
                    // The local name drops the namespace prefix, the same form used for dictionary
                    // keys.
                    propPubClContextRefObj.PropPubStrPrimaryElement = element.Name.LocalName;
                    ushort hashcode = 0;
                    // TryGetValue leaves 0 for element names not in the dictionary; such facts are
                    // still returned but match no case in the renderers.
                    PubPropDictionary.TryGetValue(element.Name.LocalName, out hashcode);
                    propPubClContextRefObj.PropPubStrPrimaryElementHashCode = hashcode;


                    // The full contextRef is kept because the CRILC sections select a row's facts
                    // with EndsWith on it.
                    propPubClContextRefObj.PropPubStrContextRef = element.Attribute("contextRef").Value;
                    // XElement.Value joins all descendant text, so it is never null; an empty
                    // element gives an empty string, which ValueAfterDivision rejects with
                    // FormatException.
                    propPubClContextRefObj.PropPubStrValue = element.Value;
                    // The fact's id attribute is stored as its footnote id, or null when absent.
                    propPubClContextRefObj.PropPubStrFootNoteId = element.Attribute("id") != null ? element.Attribute("id").Value : null;

                    // *******Assign List
                    propPubClContextRefObj.PropPubLstDimDom = LstPubClDimdom;
                    lstPubClContextRefObj.Add(propPubClContextRefObj);
                }
                return lstPubClContextRefObj;
            }
            catch (Exception)
            {
                // Every failure, from a missing file to a malformed member, becomes a null result,
                // so a caller that enumerates the list without a null check throws.
                return null;
            }
            
        }

        /// <summary>
        /// Builds one ClsInstanceLoader per context with the context's id, its explicit and typed
        /// members parsed as in FunPubGetSegment, and the facts whose contextRef equals that id.
        /// These facts carry unit, decimals, element, code, contextRef and value, but no dates or
        /// decoded members. The document is rescanned for each context, so the work grows with
        /// contexts times top-level elements. Any exception returns null.
        /// </summary>
        public List<ClsInstanceLoader> FunPubInstanceLoader(string StrInstancePath)
        {

            List<ClsInstanceLoader> lstPubInstanceLoader = new List<ClsInstanceLoader>();
            try
            {
                XDocument xdoc = null;
                try
                {
                    xdoc = XDocument.Load(StrInstancePath);
                }
                catch (FileNotFoundException) { }
                // Counts processed contexts for the console progress lines only.
                int i = 0;
                var Lstcontext = from p in xdoc.Elements().Elements()
                                 where p.Attribute("id") != null && p.Name.LocalName == "context"
                                 select p;

                // Count() runs the lazy query once just for this log line; the foreach below runs
                // it again.
                Console.WriteLine(Lstcontext.Count().ToString() + " " + DateTime.Now.ToString());
                List<ClsInstanceLoader> _lstPubClInstanceLoader = new List<ClsInstanceLoader>();
                foreach (var element in Lstcontext)
                {
                    ClsInstanceLoader Obj = new ClsInstanceLoader();

                    // ******************Getting Context ID ************* 

                    Obj.PropPubStrContextID = element.Attribute("id").Value;

                    // ******************End Getting Context ID ************* 

                    // ******************GETTING DIMENSION and Domain ************* 

                    List<ClsDimDom> LstPubClDimdom = new List<ClsDimDom>();

                    List<ClsDimDom> LstPubClDimdomTyped = new List<ClsDimDom>();
                    // Same segment parsing as FunPubGetSegment, including the KeyNotFoundException
                    // for an unknown typed dimension, which here ends in the null return from the
                    // outer catch.
                    foreach (var element2 in element.Elements().Elements())
                    {

                        if (element2.Name.LocalName == "segment")
                        {
                            foreach (var element3 in element2.Elements())
                            {
                                //****** If element3 dimension value has typedMember

                                if (element3.Name.LocalName == "typedMember")
                                {

                                    // The indexer lookup is the step that throws for an unknown
                                    // typed dimension name.
                                    LstPubClDimdomTyped.Add(new ClsDimDom
                                    {
                                        PropPubStrDimension = element3.Attribute("dimension").Value.Split(':')[1],
                                        PropPubStrDimensionHashCode = PubPropDictionary[element3.Attribute("dimension").Value.Split(':')[1]],
                                        PropPubStrDomain = element3.Value,
                                        PropPubStrDomainMember = element3.HasElements ? element3.Elements().First().Name.LocalName : null
                                    }
                                    );
                                }
                                //****** If element3 dimension value dont has typedMember

                                else
                                {
                                    ushort hashcode = 0;
                                    PubPropDictionary.TryGetValue(element3.Attribute("dimension").Value.Split(':')[1], out hashcode);

                                    LstPubClDimdom.Add(new ClsDimDom
                                    {
                                        PropPubStrDimension = element3.Attribute("dimension").Value.Split(':')[1],
                                        PropPubStrDimensionHashCode = hashcode,
                                        PropPubStrDomain = element3.Value.Split(':')[1],
                                        PropPubStrDomainMember = element3.HasElements ? element3.Elements().First().Name.LocalName : null
                                    }
                                    );

                                }
                                //****** Else End
                            }

                            // ******************END GETTING DIMENSION and Domain ************* 
                            //************ Now Assigning LstDimDom to Base Instance ***********
                            Obj.PropPubLstTypedDimDom = LstPubClDimdomTyped;
                            Obj.PropPubLstDimDom = LstPubClDimdom;
                            //************ End Now Assigning LstDimDom to Base Instance ************
                        }

                    }

                    // loopIndex takes the value before the increment, so for the first context the
                    // two log lines show 0 and then 1.
                    int loopIndex = i++;
                    Console.WriteLine(loopIndex.ToString() + " - " + DateTime.Now.ToString());
                    // Exact equality ties facts to this context only; unlike the suffix matching
                    // in CRILCHtmlRendering, facts of another context with the same ending cannot
                    // be picked up.
                    var contextd = from p in xdoc.Elements().Elements()
                                   where p.Attribute("contextRef") != null && p.Attribute("contextRef").Value == Obj.PropPubStrContextID
                                   select p;
                    List<ClsContextRef> lstPubClContextRefObj = new List<ClsContextRef>();
                    foreach (var element1 in contextd)
                    {
                        List<ClsDimDom> LstPubClDimdom1 = new List<ClsDimDom>();
                        ClsContextRef propPubClContextRefObj = new ClsContextRef();
                        string[] value = element1.Attribute("contextRef").Value.Split('_');
                        propPubClContextRefObj.PropPubUnit = element1.Attribute("unitRef") != null ? element1.Attribute("unitRef").Value : "";
                        propPubClContextRefObj.PropPubDecimals = element1.Attribute("decimals") != null ? element1.Attribute("decimals").Value : "";
                        propPubClContextRefObj.PropPubStrPrimaryElement = element1.Name.LocalName;
                        ushort hashcode2 = 0;
                        PubPropDictionary.TryGetValue(element1.Name.LocalName, out hashcode2);
                        propPubClContextRefObj.PropPubStrPrimaryElementHashCode = hashcode2;

                        propPubClContextRefObj.PropPubStrContextRef = element1.Attribute("contextRef").Value;
                        propPubClContextRefObj.PropPubStrValue = element1.Value;
                        lstPubClContextRefObj.Add(propPubClContextRefObj);
                    }
                    // Facts are attached in document order, and a context with no facts gets an
                    // empty list rather than null.
                    Obj.PropPubContextRef = lstPubClContextRefObj;
                    lstPubInstanceLoader.Add(Obj);
                    Console.WriteLine(i.ToString() + " -- " + DateTime.Now.ToString());
                }

            }
            catch (Exception)
            {
                // Contexts already built are discarded and the caller receives null instead of a
                // partial list.
                return null;
            }
            return lstPubInstanceLoader;

        }


        //********** For Rendering 


        public string CRILCHtmlRendering(int intReturnId, string strInstancePath, int ProcessId)
        {
            // Builds the CRILC page section by section and appends each finished section to the
            // output file, so at most one section's markup is held in memory at a time. Page order
            // is style, general info, capital funds, section 1 large borrowers, section 2
            // written-off accounts, section 3 current-account balances, section 4 non-cooperative
            // borrowers, then sign info. The file name is derived as in NRDCSRRendering, and only
            // that name is returned.
            string htmlFilePath = new FileInfo(strInstancePath).Name.Replace(new FileInfo(strInstancePath).Extension, "").Replace("_Instance", "_Render") + ".html";


            // Path.Combine inserts separators between the parts, so unlike NRDCSRRendering the
            // settings need no trailing separator. If RenderPath is itself a rooted path,
            // Path.Combine drops RepositoryPath and starts from RenderPath.
            string directory = Path.Combine(Config.Get("RepositoryPath"), Config.Get("RenderPath"), intReturnId.ToString());

            if (!Directory.Exists(directory))
            {

                // Creates any missing parent folders as well.
                Directory.CreateDirectory(directory);
            }


            string htmlFilePath1 = Path.Combine(directory, htmlFilePath);

            // Every later write appends, so the file is first created or truncated to empty here.
            // Without this step a second render of the same instance would leave a second copy of
            // the page after the first.
            File.WriteAllText(htmlFilePath1, "");
            StringBuilder sbMain = new StringBuilder();
            sbMain.Append(@"<style type='text/css'>
    table {
border:1px;
}
th {
background-color:  #C0C0C0;
  padding: 5px 8px;
}
td {
background-color: #ffffff;
  padding: 5px 8px;
}
thead {
 
  color: #fff;
}

td {
  border-bottom: 1px solid #cecfd5;
  border-right: 1px solid #cecfd5;
}
td:first-child {
  border-left: 1px solid #cecfd5;
}
</style>
");

            // The style block becomes the first content of the file; sbMain is cleared and not
            // used again.
            SaveLargeRenderData(sbMain.ToString(), htmlFilePath1);
            sbMain.Clear();

            // ********************End*******************************************

            // **********************Segment Context and Context Ref Variable Estabilish The Data From Xbrli *********
            // TO retrieve all the context elements from Instance
            Console.WriteLine("FunPubGetSegment" + DateTime.Now.ToString());
            // Contexts with their explicit and typed members; each section picks the contexts that
            // define its rows from this list by counting members and testing id prefixes and
            // substrings.
            List<ClsContext> xbrlContext = FunPubGetSegment(strInstancePath);

            // To retrieve all the contextref elements from Instance
            List<ClsContextRef> xbrlContextRef = new List<ClsContextRef>();
            // Facts with their decoded members; each section takes a row's values from the facts
            // whose contextRef ends with that row's id suffix. A null result from parsing makes
            // the first Where below throw.
            xbrlContextRef = FunPubXBRLRendererProcessar(strInstancePath);

            // *********************End ***********************************
            // *********************General and sign Info Table Declaration Part ********************),
            string strGeneralTable = @"<Table><tr><th colspan='2'>General Info</th></tr>";
            string strSignInfoTable = @"<Table><tr><th colspan='2'>Sign Info</th></tr>";
            //********************End ***********************************

            // *********************General and Sign Info PartTable assign data and rendering *********************

            foreach (var obj in xbrlContextRef.Where(x => x.PropPubLstDimDom.Count() <= 0))
            {
                // Same dispatch as in NRDCSRRendering, considering only facts with no decoded
                // members. There is an extra nil-reporting row in the general table and three
                // extra contact rows in the sign info table.
                switch (obj.PropPubStrPrimaryElementHashCode)
                {
                    case constReturnName:
                        strGeneralTable += "<tr><th>Return Name</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constReturnCode:
                        strGeneralTable += "<tr><th>Return Code</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constNameOfReportingInstitution:
                        strGeneralTable += "<tr><th>Name Of Reporting Institution</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constValidationStatus:
                        strGeneralTable += "<tr><th>Validation Status</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constBankCode:
                        strGeneralTable += "<tr><th>Bank Code</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constReportStatus:
                        strGeneralTable += "<tr><th>Report Status</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constReportingPeriodStartDate:
                        strGeneralTable += "<tr><th>Reporting Period Start Date</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constReportForThePeriodEnded:
                        strGeneralTable += "<tr><th>Report For The Period Ended</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constReportingFrequency:
                        strGeneralTable += "<tr><th>Reporting Frequency</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constDateOfAudit:
                        strGeneralTable += "<tr><th>Date Of Audit</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constReturnVersion:
                        strGeneralTable += "<tr><th>Return Version</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constDateOfReport:
                        strGeneralTable += "<tr><th>Date Of Report</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    // Whether nil reporting is shown among the general header values.
                    case constWhetherNilReporting:
                        strGeneralTable += "<tr><th>Whether Nil Reporting</th>";
                        strGeneralTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constNameOfSignatory:
                        strSignInfoTable += "<tr><th>Name Of Signatory</th>";
                        strSignInfoTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constDesignationOfSignatory:
                        strSignInfoTable += "<tr><th>Designation Of Signatory</th>";
                        strSignInfoTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constPlaceOfSignature:
                        strSignInfoTable += "<tr><th>Place Of Signature</th>";
                        strSignInfoTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constDateOfDocumentAuthorisation:
                        strSignInfoTable += "<tr><th>Date Of Document Authorisation</th>";
                        strSignInfoTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    // The three authorised-signatory contact facts appear under mobile, e-mail and
                    // landline labels in the sign info table.
                    case constAuthorisedSignatoryMobileNumber:
                        strSignInfoTable += "<tr><th>Mobile No Of Signatory</th>";
                        strSignInfoTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constEMailIDOfAuthorisedReportingOfficial:
                        strSignInfoTable += "<tr><th>Email Id Of Signatory</th>";
                        strSignInfoTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;
                    case constAuthorisedSignatoryLandlineNumber:
                        strSignInfoTable += "<tr><th>Landline No Of Signatory</th>";
                        strSignInfoTable += "<td>" + WebUtility.HtmlEncode(obj.PropPubStrValue) + "</td></tr>";
                        break;

                }
            }
            // The general table is closed and written now; the sign info table stays in memory
            // until the end of the page.
            strGeneralTable += "</Table></br></br>";

            SaveLargeRenderData(strGeneralTable, htmlFilePath1);


            strSignInfoTable += "</Table></br>";
            // *********************************End ***************************************


            //************* Capital funds of the bank - Table Declaration Part ********************)
            Console.WriteLine("1 s" + DateTime.Now.ToString());
            // Capital funds table: one row per Tier-I or Tier-II capital fact, with amounts
            // divided by divider.
            string strTierITable = @"<Table><tr><th colspan='2'>Capital Funds of the Bank</th></tr>";

            List<ClsContext> lstBankCapitalInfusion = new List<ClsContext>();
            List<string> lstText = new List<string>();
            // Candidates have a segment, meaning a non-null explicit list, and no typed members;
            // the next filter keeps those with exactly one explicit member.
            lstBankCapitalInfusion = xbrlContext.Where(x => x.PropPubLstDimDom != null && x.PropPubLstTypedDimDom.Count() == 0).ToList();
            if (lstBankCapitalInfusion.Count() > 0)
            {
                foreach (var obj in lstBankCapitalInfusion.Where(x => x.PropPubLstDimDom.Count() == 1))
                {
                    // The id must contain asof and one of the two tier member names. For a
                    // qualifying context, the single explicit member's domain, for example
                    // TierIMember, becomes the suffix used to find its facts.
                    if ((obj.PropPubStrContextID.Contains("asof") && obj.PropPubStrContextID.Contains("TierIMember")) || (obj.PropPubStrContextID.Contains("asof") && obj.PropPubStrContextID.Contains("TierIIMember")))
                    {
                        // If two qualifying contexts have the same member, the domain is listed
                        // twice and its rows are rendered twice.
                        lstText.Add(obj.PropPubLstDimDom[0].PropPubStrDomain);
                    }
                }
            }
            foreach (var cText in lstText)
            {
                // Facts are matched by the ending of their contextRef, so every fact whose id ends
                // in the tier member is taken, whatever its date. For an id of the form
                // asof_D_TierIMember, PropPubLstDimDom[0] is that tier member.
                foreach (var obj in xbrlContextRef.Where(x => x.PropPubStrContextRef.EndsWith(cText)))
                {
                    // The switch is on member text rather than a code because member names such as
                    // TierIMember have no entry in PubPropDictionary.
                    switch (obj.PropPubLstDimDom[0].PropPubStrDomain)
                    {
                        case "TierIMember":
                            // The element name is tested by substring, not by code, so any element
                            // whose name contains CapitalInfusion or RegulatoryCapital is shown.
                            // Both tests run, so a name containing both texts would add two rows.
                            if (obj.PropPubStrPrimaryElement.Contains("CapitalInfusion"))
                            {
                                strTierITable += "<tr><th>Tier-I Capital Infusion during the period (April to date)</th>";
                                // With divider 100000, a value of 5000000 shows as 50. The double
                                // is appended with its default ToString, so no fixed number of
                                // decimals is applied.
                                strTierITable += "<td>" + ValueAfterDivision(obj.PropPubStrValue, divider) + "</td></tr>";
                            }
                            if (obj.PropPubStrPrimaryElement.Contains("RegulatoryCapital"))
                            {
                                strTierITable += "<tr><th>Regulatory Tier-I Capital of previous March</th>";
                                strTierITable += "<td>" + ValueAfterDivision(obj.PropPubStrValue, divider) + "</td></tr>";
                            }
                            break;
                        case "TierIIMember":
                            if (obj.PropPubStrPrimaryElement.Contains("CapitalInfusion"))
                            {
                                strTierITable += "<tr><th>Tier-II Capital Infusion during the period (April to date)</th>";
                                strTierITable += "<td>" + ValueAfterDivision(obj.PropPubStrValue, divider) + "</td></tr>";
                            }
                            if (obj.PropPubStrPrimaryElement.Contains("RegulatoryCapital"))
                            {
                                strTierITable += "<tr><th>Regulatory Tier-II Capital of previous March</th>";
                                strTierITable += "<td>" + ValueAfterDivision(obj.PropPubStrValue, divider) + "</td></tr>";
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            // The note row is appended even when no tier fact was found, so the table always has
            // at least its heading and this note.
            strTierITable += "<tr><td colspan='2'>Note: The regulatory capital as per extant guidelines on capital adequacy</td></tr> ";
            strTierITable += "</Table></br></br>";

            SaveLargeRenderData(strTierITable, htmlFilePath1);

            //********************End *****************************************
            //************* Section 1 Table Declaration Part ********************)

            List<ClsContext> conList = new List<ClsContext>();

            string lstLBCIDCF1 = "lstLBCIDCF";
            Console.WriteLine(lstLBCIDCF1 + DateTime.Now.ToString());

            // Section 1 is built in one StringBuilder: two heading rows, then one numbered row per
            // staging record, then one Total row per qualifying context. It is written to the file
            // once complete.
            StringBuilder sbLargeBorrowerGroupsIdentifiedDomain = new StringBuilder();


            //**************Sbmain stringbuilder Start Write In Html********************
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<Table><tr><th colspan='76'>Section 1 - Exposure to Large Borrowers (Global Operations, i.e., Domestic Operations and/or Overseas Operations of Indian Banks, if any)</th></tr>");
            //**************row 1********************
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<tr><th rowspan='2'>Sr No</th>");
            // In header row 1, single columns span both heading rows, while the funded and
            // non-funded outstanding groups span 9 and 7 columns whose sub-headings sit in row 2.
            // Sr No plus 75 value columns gives the 76 in the title's colspan.
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>PAN Number*</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Customer Name*</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>LEI</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>CIN</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Group Code*</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Group Name*</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Industry Code*</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Industry Name*</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Sector Code</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Banking Arrangement*</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Lead Bank Name*</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Internal Rating</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>External Rating</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Assets Classification*</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Date of NPA Classification</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Date from which Restructuring Scheme became effective, if any of the facility is restructured</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Borrower Classified as Wilful Default*</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Date of Classification as Wilful Default</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Whether classified as Fraud</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Date of classification as Fraud</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>NPA due to foreign country regulation (Yes/No)</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Special Mention Accounts(SMA)*</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Date of SMA Classification</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Resolution Plan Status*</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Date of filing with NCLT</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Date of addmission in NCLT</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Loan Buyout/Takeover Status</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Date of Buyout/Takeover</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Whether having CC/OD facility</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Aggregate Fund based Working Capital Limit</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>of which, intra-day credit limit</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Limit Sanctioned - Funded</th>");

            // Nine sub-columns: eight funded facilities plus their total, matching the first nine
            // headings of row 2.
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th colspan='9'>Amount Outstanding - Funded</th>");

            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Amount Eligible for netting from Funded Exposure</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Funded Credit Exposure</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Secured Funded Amount</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Limit Sanctioned - Non Funded</th>");

            // Seven sub-columns for the non-funded facilities and their total, matching the last
            // seven headings of row 2.
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th colspan='7'>Amount Outstanding - Non Funded</th>");

            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Amount Eligible for netting from Non Funded Exposure</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Non Funded Credit Exposure</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Total Limit Sanctioned to the Borrower</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Total Amount Outstanding (Funded + Non Funded)</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Of Which Additional Finance Which are Classified as Standard</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Total Credit Exposure (TCE)</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Total Credit Exposures (Post CRM and post CCF)</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>TCE as % of Capital Funds</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Total Investment Exposure</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Total Exposure (TE)</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>of TE, Foreign currency Exposure (in INR)</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Total Exposure (Post CRM and post CCF)</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>TE as % of Capital Funds</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Of TE, Exposure through Overseas' Branches of Indian Banks</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Total Provisions Held For NPAs</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>DICGC / ECGC / CGMTMSE / Other claims</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Of the Total Amount Outstanding (Funded and Non-Funded), Unsecured Amount Outstanding</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Balance in Current Account</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Amount technically/prudentially Written Off - Outstanding in memo/shadow heads, etc</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Date When Prudentially / Technically Written Off</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Write offs through settlement12</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Other Write offs13</th>");
            // The closing tr of header row 1 is inside this last heading string.
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th rowspan='2'>Total Written off </th></tr>");

            //****************row 2 *****************
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<tr><th>Cash Credit/ Overdraft</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th>Working Capital Demand Loan (including CPs)</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th>Inland Bills</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th>Packing Credit</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th>Export Bills</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th>Term Loan</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th>Bills discounted in respect of sales on deferred payment basis</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th>Other Funded Outstanding</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th>Total Funded - Outstanding</th>");

            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th>Letter of Credit</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th>Guarantees</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th>Acceptances</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th>Foreign Exchange Contracts</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th>Interest Rate Derivatives (incl FX Interest Rate Derivatives)</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th>Other Non-Funded Outstanding</th>");
            sbLargeBorrowerGroupsIdentifiedDomain.Append(@"<th>Total Non Funded - Outstanding</th></tr>");
            //******************************ends**********************

            System.Data.DataTable dtblBorrowerDetails = FunPubSelectStagClmnByPreLnkBaseId(intReturnId, 5, ProcessId);

            //**********Loop For Writing Data Stagging Xml to Stringbuilder Writing Data*************

            int loopCount = 0;
            // Rows come from the PreLnkBases table filtered by id 5. Columns are taken from the
            // first matching Row element, so each name read below must be an attribute of that
            // first row, or the indexer throws ArgumentException. A later row lacking an attribute
            // holds DBNull, which prints as an empty cell, and with no matching rows this loop
            // adds nothing.
            foreach (System.Data.DataRow row in dtblBorrowerDetails.Rows)
            {
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<tr>");

                // Serial numbers start at 1 and count only these staging rows; the rows built from
                // contexts are labelled Total instead.
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + ++loopCount + "</td>");

                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["PAN"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["BorrowerCustomerName"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["LEI"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["CIN"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["BorrowerGroupCode"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["GroupName"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["IndustryCode"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["IndustryName"].ToString() + "</td>");

                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["SectorCode"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["BankingArrangement"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["LeadBankName"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["InternalRating"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["ExternalRating"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["AssetsClassification"].ToString() + "</td>");

                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["DateOfNPA"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["DatefromwhichRestructuring"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["BorrowerClassifiedasFraudWilfullDefault"].ToString() + "</td>");
                // A column that the rows hold no value for gets an empty cell, so each value stays under its heading.
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td></td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td></td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td></td>");

                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["NPADueToForeignCountryRegulation"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["SpecialMentionAccountsSMA"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["DateOFSMAClass"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["ResolutionPlanStatus"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["DateOfFilingWithNCLT"].ToString() + "</td>");


                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["DateOfAddmissionInNCLT"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td></td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td></td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td></td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td></td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td></td>");




                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["limitSanctionedFunded"].ToString() + "</td>");

                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["CashCreditOverdraft"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["WorkingCapitalDemandLoan"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["InlandBills"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["PackingCredit"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["ExportBills"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["TermLoan"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["Billsdiscountedinrespectofsalesondeferredpaymentbasis"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["OtherFundedOutstanding"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["TotalFundedOutstanding"].ToString() + "</td>");



                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["AmountEligiblefornettingfromFundedExposure"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["FundedCreditExposure"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td></td>");

                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["LimitSanctionedNonFunded"].ToString() + "</td>");

                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["LetterofCredit"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["Guarantees"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["Acceptances"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["ForeignExchangeContracts"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["InterestRateDerivativesinclFXInterestRateDerivatives"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["OtherNonFundedOutstanding"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["TotalNonFundedOutstanding"].ToString() + "</td>");




                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["AmountEligiblefornettingfromNonFundedExposure"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td></td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["TotalLimitSanctionedtotheBorrower"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["TotalAmountOutstandingFundedNonFunded"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["OfWhichAdditionalFinance"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["TotalCreditExposure"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td></td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["TCEasPerofCapitalFunds"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["TotalInvestmentExposure"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["TotalExposure"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["OfTEForeignCurrencyExposure"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td></td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["TEasPerofCapitalFunds"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["OfTEExposurethroughOverseasBranchesofIndianBanks"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["TotalProvisionsHeldForNPAs"].ToString() + "</td>");


                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["DICGCECGCCGMTMSEOtherClaims"].ToString() + "</td>");





                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["OftheTotAmtOutstandingFundedandNonFundedUnsecuredAmtOutstd"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["BalanceinCurrentAccount"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["Amounttechnicallyprudentially"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + row["DateWhenPrudentiallyTechnicallyWrittenOff"].ToString() + "</td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td></td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td></td>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td></td>");


                sbLargeBorrowerGroupsIdentifiedDomain.Append("</tr>");
            }


            string lstLBCIDCF2 = "1s e";
            Console.WriteLine(lstLBCIDCF2 + DateTime.Now.ToString());
            List<ClsContext> conList1 = new List<ClsContext>();
            // Total rows come from contexts that have a segment, no typed members and exactly two
            // explicit members, with ids starting asof_.
            conList1 = xbrlContext.Where(x => x.PropPubLstDimDom != null
                        && x.PropPubLstTypedDimDom.Count() == 0).ToList();


            List<string> lstLBCIDCFAdjusted = new List<string>();
            int intLBCIDCFAdjusted = 0;
            if (conList1.Count() > 0)
            {
                foreach (var obj in conList1.Where(x => x.PropPubLstDimDom.Count() == 2))
                {
                    // Only asof_ contexts produce rows here; fromto_ contexts with two members are
                    // passed over.
                    if (obj.PropPubStrContextID.StartsWith("asof_"))
                    {
                        // Remove(0, 5) strips the five characters of asof_, so an id
                        // asof_D_AMember_BMember yields the suffix D_AMember_BMember. The row's
                        // facts are then the ones whose contextRef ends with this suffix.
                        lstLBCIDCFAdjusted.Add(obj.PropPubStrContextID.Remove(0, 5));
                        intLBCIDCFAdjusted++;
                    }

                }
            }

            // One row per suffix and 75 columns, indexes 0 to 74 in the order of the headings
            // after Sr No. Cells that nothing sets stay null and print as empty.
            string[,] LstLBCIDCFAdjustedAll = new string[intLBCIDCFAdjusted, 75];
            int intLBCIDCFAdjusted1 = 0;

            foreach (string cText in lstLBCIDCFAdjusted)
            {
                // Suffix matching can also catch facts of a fromto context with the same ending.
                // When several facts map to one cell, the one later in the document overwrites the
                // earlier.
                List<ClsContextRef> conRefList = xbrlContextRef.Where(x => x.PropPubStrContextRef.EndsWith
                      (cText)).ToList();
                // First() cannot fail, since the context that produced the suffix matches itself,
                // but a context earlier in document order with the same ending is returned
                // instead. Typed members of the returned context, matched by dimension code, fill
                // the identity columns.
                foreach (var obj in xbrlContext.Where(x => x.PropPubStrContextID.EndsWith(cText)).First().PropPubLstTypedDimDom)
                {
                    // Indexes 2, 3, 8 and 9 are skipped here because LEI, CIN, sector code and
                    // banking arrangement come from facts in the next loop.
                    switch (obj.PropPubStrDimensionHashCode)
                    {
                        case constCustomerPermanentAccountNumberAxis:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 0] = obj.PropPubStrDomain;
                            break;
                        case constCustomerNameAxis:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 1] = obj.PropPubStrDomain;
                            break;
                        case constGroupBorrowerCode:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 4] = obj.PropPubStrDomain;
                            break;
                        case constGroupAxis:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 5] = obj.PropPubStrDomain;
                            break;
                        case constIndustryCodeAxis:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 6] = obj.PropPubStrDomain;
                            break;
                        case constIndustryNameAxis:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 7] = obj.PropPubStrDomain;
                            break;
                        case constLeadBankNameAxis:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 10] = obj.PropPubStrDomain;
                            break;

                        default:
                            break;
                    }
                }

                // Fact codes place each value in its column: text and date facts are copied as
                // they are, amounts are divided by divider, and the two percentage facts are
                // multiplied by 100.
                foreach (var obj in conRefList)
                {
                    switch (obj.PropPubStrPrimaryElementHashCode)
                    {
                        case constLegalEntityIdentifier:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 2] = obj.PropPubStrValue;
                            break;
                        case constCorporateIdentityNumber:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 3] = obj.PropPubStrValue;
                            break;
                        case constSectorCodeMaster:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 8] = obj.PropPubStrValue;
                            break;
                        case constBankingArrangementMaster:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 9] = obj.PropPubStrValue;
                            break;
                        case constInternalRating:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 11] = obj.PropPubStrValue;
                            break;
                        case constExternalRating:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 12] = obj.PropPubStrValue;
                            break;
                        case constAssetClassificationRLCMaster:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 13] = obj.PropPubStrValue;
                            break;
                        case constDateOfNPAClassifiaction:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 14] = obj.PropPubStrValue;
                            break;
                        case constDateFromWhichRestructuringSchemeBecameEfectiveIfAnyOfTheFacilityIsRestructured:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 15] = obj.PropPubStrValue;
                            break;
                        case constBorrowerClassificationMaster:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 16] = obj.PropPubStrValue;
                            break;
                        case constDateOfClassificationAsWilfulDefault:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 17] = obj.PropPubStrValue;
                            break;
                        case constWhetherClassifiedAsRFAOrFraud:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 18] = obj.PropPubStrValue;
                            break;
                        case constDateOfClassificationAsRFAOrFraud:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 19] = obj.PropPubStrValue;
                            break;
                        case constNPADueToForeignCountryRegulation:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 20] = obj.PropPubStrValue;
                            break;
                        case constTypeOfSMAMaster:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 21] = obj.PropPubStrValue;
                            break;
                        case constDateOfSMAClassifiaction:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 22] = obj.PropPubStrValue;
                            break;
                        case constResolutionPlanStatusMaster:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 23] = obj.PropPubStrValue;
                            break;
                        case constDateOfFilingWithNCLT:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 24] = obj.PropPubStrValue;
                            break;
                        case constDateOfAdmissionInNCLT:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 25] = obj.PropPubStrValue;
                            break;
                        case constLoanBuyoutOrTakeoverStatusMaster:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 26] = obj.PropPubStrValue;
                            break;
                        case constDateOfBuyoutOrTakeover:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 27] = obj.PropPubStrValue;
                            break;
                        case constWhetherHavingCCOrODFacility:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 28] = obj.PropPubStrValue;
                            break;
                        case constAggregateWorkingCapitalLimitSanctionedForFundedExposure:
                            // For example 2500000 with divider 100000 is stored as 25, and with
                            // divider 1 it stays 2500000. The double is turned back into text
                            // under the current culture.
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 29] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constIntradayCreditLimitOfAggregateWorkingCapitalLimitSanctionedForFundedExposure:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 30] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateLimitSanctionedForFundedExposure:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 31] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOutstandingForFundedExposureForCashAndCreditOverdraft:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 32] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOutstandingForFundedExposureForWorkingCapitalDemandLoan:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 33] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOutstandingForFundedExposureForInlandBills:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 34] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOutstandingForFundedExposureForPackingCredit:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 35] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOutstandingForFundedExposureForExportBills:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 36] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOutstandingForFundedExposureForTermLoan:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 37] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOutstandingForFundedExposureForBillsDiscountedInRespectOfSalesOnDeferredPaymentBasis:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 38] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOutstandingForFundedExposureForOtherFundedExposures:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 39] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateAmountOutstandingForFundedExposure:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 40] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountEligibleForNettingFromFundedExposure:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 41] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constFundedCreditExposure:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 42] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateAmountOutstandingForSecuredFundedExposure:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 43] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateLimitSanctionedForNonFundedExposure:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 44] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOutstandingForNonFundedExposureForLetterOfCredit:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 45] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOutstandingForNonFundedExposureForGuarantees:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 46] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOutstandingForNonFundedExposureForAcceptances:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 47] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOfForeignExchangeContracts:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 48] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOfInterestRateDerivativesIncludingForeignInterestRateDerivatives:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 49] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOutstandingForFundedExposureForOtherNonFundedExposures:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 50] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateAmountOutstandingForNonFundedExposure:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 51] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountEligibleForNettingFromNonFundedExposure:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 52] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constNonFundedCreditExposure:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 53] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateLimitSanctioned:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 54] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateAmountOutstanding:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 55] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constTotalAmountOutstandingOfWhichAdditionalFinanceClassifiedAsStandard:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 56] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateCreditExposure:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 57] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateCreditExposurePostCRMAndPostCCF:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 58] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateCreditExposureAsPercentageOfCapitalFunds:
                            // Percentages are not divided: a fact value of 0.125 is stored as
                            // 12.5, whatever the divider.
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 59] = (Convert.ToDouble(obj.PropPubStrValue) * 100).ToString();
                            break;
                        case constAggregateInvestmentExposure:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 60] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateExposure:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 61] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constOfTotalExposureForeignCurrencyExposure:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 62] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateExposurePostCRMAndPostCCF:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 63] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateExposureAsPercentageOfCapitalFunds:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 64] = (Convert.ToDouble(obj.PropPubStrValue) * 100).ToString();
                            break;
                        case constExposureThroughOverseasBranchesOfIndianBanksOutOfTotalExposure:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 65] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOfAggregateProvisionsHeldForNPAs:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 66] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constDICGCAndOtherClaims:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 67] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountOfUnsecuredAmountOutstandingOfTotalAmountOutstanding:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 68] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constBalanceInCurrentAccounts:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 69] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAmountWrittenOffOutstandingInTheBooksOfTheBank:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 70] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constDateWhenPrudentiallyOrTechnicallyWrittenOff:
                            // Dates are copied as text, without division.
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 71] = obj.PropPubStrValue;
                            break;
                        case constWriteOffThroughSettlement:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 72] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constOtherWriteOffs:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 73] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateWriteOffs:
                            LstLBCIDCFAdjustedAll[intLBCIDCFAdjusted1, 74] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;

                        default:
                            break;
                    }
                }

                // Moves to the next array row once both loops have filled the current one, keeping
                // rows aligned with the suffix list.
                intLBCIDCFAdjusted1++;
            }

            // Each context row starts with Total in the Sr No column and then prints all 75 cells
            // HTML-encoded; a null cell encodes to null and leaves an empty td.
            for (int r = 0; r < LstLBCIDCFAdjustedAll.GetLength(0); r++)
            {
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<tr>");
                sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>Total</td>");
                for (int col = 0; col < LstLBCIDCFAdjustedAll.GetLength(1); col++)
                {
                    sbLargeBorrowerGroupsIdentifiedDomain.Append("<td>" + WebUtility.HtmlEncode(LstLBCIDCFAdjustedAll[r, col]) + "</td>");
                }
                sbLargeBorrowerGroupsIdentifiedDomain.Append("</tr>");
            }
            sbLargeBorrowerGroupsIdentifiedDomain.Append("</table></br></br>");

            // Section 1 is appended to the file and the builder cleared before section 2 starts.
            SaveLargeRenderData(sbLargeBorrowerGroupsIdentifiedDomain.ToString(), htmlFilePath1);


            sbLargeBorrowerGroupsIdentifiedDomain.Clear();
            //********************End *****************************************

            //********************Section2 ***********************************
            //**************SB Sturct Modify ********************
            string lstLBCIDCF3 = "1 e";
            Console.WriteLine(lstLBCIDCF3 + DateTime.Now.ToString());
            StringBuilder sbRegisterDomain = new StringBuilder();
            // Sr No plus 15 value columns, matching the colspan of 16.
            sbRegisterDomain.Append("<Table><tr><th colspan='16'>Section 2 - Reporting of Technically/Prudentially Written-off Accounts</th></tr>");
            sbRegisterDomain.Append("<tr><th>Sr No</th>");
            sbRegisterDomain.Append("<th>PAN Number</th>");
            sbRegisterDomain.Append("<th>Customer Name</th>");
            sbRegisterDomain.Append("<th>Group Code</th>");
            sbRegisterDomain.Append("<th>Group Name</th>");
            sbRegisterDomain.Append("<th>Industry Code</th>");
            sbRegisterDomain.Append("<th>Industry Name</th>");

            sbRegisterDomain.Append("<th>Borrower Classified as Wilful Default</th>");
            sbRegisterDomain.Append("<th>Date of Classification as Wilful Default</th>");
            sbRegisterDomain.Append("<th>Whether classified as Fraud</th>");
            sbRegisterDomain.Append("<th>Date of classification as Fraud</th>");
            sbRegisterDomain.Append("<th>Amount technically/prudentially Written Off - Outstanding in memo/shadow heads, etc</th>");
            sbRegisterDomain.Append("<th>Date When Prudentially / Technically Written Off </th>");
            sbRegisterDomain.Append("<th>Write offs through settlement2</th>");
            sbRegisterDomain.Append("<th>Other Write offs3</th>");
            sbRegisterDomain.Append("<th>Total Write off</th>");
            sbRegisterDomain.Append("</tr>");
            List<string> lstLBCIDCFRegister = new List<string>();
            int val = 0;
            // Rows come from contexts with at least six typed members and exactly one explicit
            // member whose id starts with asof_; the typed members supply the borrower identity
            // columns.
            conList = xbrlContext.Where(x => x.PropPubLstDimDom != null && x.PropPubLstTypedDimDom.Count() >= 6).ToList();

            if (conList.Count() > 0)
            {
                foreach (var obj in conList.Where(x => x.PropPubLstDimDom.Count() == 1))
                {
                    if (obj.PropPubStrContextID.StartsWith("asof_"))
                    {
                        lstLBCIDCFRegister.Add(obj.PropPubStrContextID.Remove(0, 5));
                        val++;
                    }
                }
            }
            // 15 columns in heading order: six identity values from typed members, then nine
            // values from facts.
            string[,] LstLBCIDCFAdjustedAllRegister = new string[val, 15];
            int val1 = 0;
            foreach (string cText in lstLBCIDCFRegister)
            {
                // As in section 1, First() returns the earliest context ending with the suffix,
                // which may be the context itself.
                foreach (var obj in xbrlContext.Where(x => x.PropPubStrContextID.EndsWith(cText)).First().PropPubLstTypedDimDom)
                {
                    switch (obj.PropPubStrDimensionHashCode)
                    {
                        case constCustomerPermanentAccountNumberAxis:
                            LstLBCIDCFAdjustedAllRegister[val1, 0] = obj.PropPubStrDomain;
                            break;
                        case constCustomerNameAxis:
                            LstLBCIDCFAdjustedAllRegister[val1, 1] = obj.PropPubStrDomain;
                            break;
                        case constGroupBorrowerCode:
                            LstLBCIDCFAdjustedAllRegister[val1, 2] = obj.PropPubStrDomain;
                            break;
                        case constGroupAxis:
                            LstLBCIDCFAdjustedAllRegister[val1, 3] = obj.PropPubStrDomain;
                            break;
                        case constIndustryCodeAxis:
                            LstLBCIDCFAdjustedAllRegister[val1, 4] = obj.PropPubStrDomain;
                            break;
                        case constIndustryNameAxis:
                            LstLBCIDCFAdjustedAllRegister[val1, 5] = obj.PropPubStrDomain;
                            break;

                        default:
                            break;
                    }
                }

                // Only the nine write-off related codes place values; any other fact in the same
                // context is ignored.
                foreach (var obj in xbrlContextRef.Where(x => x.PropPubStrContextRef.EndsWith(cText)))
                {
                    switch (obj.PropPubStrPrimaryElementHashCode)
                    {
                        case constBorrowerClassificationMaster:
                            LstLBCIDCFAdjustedAllRegister[val1, 6] = obj.PropPubStrValue;
                            break;
                        case constDateOfClassificationAsWilfulDefault:
                            LstLBCIDCFAdjustedAllRegister[val1, 7] = obj.PropPubStrValue;
                            break;
                        case constWhetherClassifiedAsRFAOrFraud:
                            LstLBCIDCFAdjustedAllRegister[val1, 8] = obj.PropPubStrValue;
                            break;
                        case constDateOfClassificationAsRFAOrFraud:
                            LstLBCIDCFAdjustedAllRegister[val1, 9] = obj.PropPubStrValue;
                            break;
                        case constAmountWrittenOffOutstandingInTheBooksOfTheBank:
                            // Amounts are divided by divider; the dates and classification values
                            // are copied unchanged.
                            LstLBCIDCFAdjustedAllRegister[val1, 10] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constDateWhenPrudentiallyOrTechnicallyWrittenOff:
                            LstLBCIDCFAdjustedAllRegister[val1, 11] = obj.PropPubStrValue;
                            break;
                        case constWriteOffThroughSettlement:
                            LstLBCIDCFAdjustedAllRegister[val1, 12] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constOtherWriteOffs:
                            LstLBCIDCFAdjustedAllRegister[val1, 13] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateWriteOffs:
                            LstLBCIDCFAdjustedAllRegister[val1, 14] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;

                        default:
                            break;
                    }
                }

                val1++;
            }
            for (int r = 0; r < LstLBCIDCFAdjustedAllRegister.GetLength(0); r++)
            {
                sbRegisterDomain.Append("<tr>");
                // Serial numbers are 1-based, taken from the array row index.
                sbRegisterDomain.Append("<td>" + (r + 1) + "</td>");


                for (int col = 0; col < LstLBCIDCFAdjustedAllRegister.GetLength(1); col++)
                {
                    sbRegisterDomain.Append("<td>" + WebUtility.HtmlEncode(LstLBCIDCFAdjustedAllRegister[r, col]) + "</td>");
                }
                sbRegisterDomain.Append("</tr>");
            }



            List<string> lstLBCIDCFRegisterAdjusted = new List<string>();
            int val2 = 0;

            // The Total row draws on contexts with no typed members and one explicit member whose
            // id starts asof_.
            conList = xbrlContext.Where(x => x.PropPubLstDimDom != null
             && x.PropPubLstTypedDimDom.Count() == 0).ToList();

            if (conList.Count() > 0)
            {
                foreach (var obj in conList.Where(x => x.PropPubLstDimDom.Count() == 1))
                {
                    if (obj.PropPubStrContextID.StartsWith("asof_"))
                    {
                        lstLBCIDCFRegisterAdjusted.Add(obj.PropPubStrContextID.Remove(0, 5));
                        val2++;
                    }

                }
            }
            // The array has exactly one row and every suffix writes into row 0, so a cell set by a
            // later suffix replaces the value from an earlier one, and a cell no suffix sets stays
            // empty. With no qualifying contexts the Total row is still printed, holding only
            // empty cells.
            string[,] LstLBCIDCFAdjustedAllRegisterAdjusted = new string[1, 15];
            int val3 = 0;
            foreach (string cText in lstLBCIDCFRegisterAdjusted)
            {
                foreach (var obj in xbrlContext.Where(x => x.PropPubStrContextID.EndsWith(cText)).First().PropPubLstTypedDimDom)
                {
                    switch (obj.PropPubStrDimensionHashCode)
                    {
                        case constCustomerPermanentAccountNumberAxis:
                            LstLBCIDCFAdjustedAllRegisterAdjusted[val3, 0] = obj.PropPubStrDomain;
                            break;
                        case constCustomerNameAxis:
                            LstLBCIDCFAdjustedAllRegisterAdjusted[val3, 1] = obj.PropPubStrDomain;
                            break;
                        case constGroupBorrowerCode:
                            LstLBCIDCFAdjustedAllRegisterAdjusted[val3, 2] = obj.PropPubStrDomain;
                            break;
                        case constGroupAxis:
                            LstLBCIDCFAdjustedAllRegisterAdjusted[val3, 3] = obj.PropPubStrDomain;
                            break;
                        case constIndustryCodeAxis:
                            LstLBCIDCFAdjustedAllRegisterAdjusted[val3, 4] = obj.PropPubStrDomain;
                            break;
                        case constIndustryNameAxis:
                            LstLBCIDCFAdjustedAllRegisterAdjusted[val3, 5] = obj.PropPubStrDomain;
                            break;

                        default:
                            break;
                    }
                }

                foreach (var obj in xbrlContextRef.Where(x => x.PropPubStrContextRef.EndsWith(cText)))
                {
                    switch (obj.PropPubStrPrimaryElementHashCode)
                    {
                        case constBorrowerClassificationMaster:
                            LstLBCIDCFAdjustedAllRegisterAdjusted[val3, 6] = obj.PropPubStrValue;
                            break;
                        case constDateOfClassificationAsWilfulDefault:
                            LstLBCIDCFAdjustedAllRegisterAdjusted[val3, 7] = obj.PropPubStrValue;
                            break;
                        case constWhetherClassifiedAsRFAOrFraud:
                            LstLBCIDCFAdjustedAllRegisterAdjusted[val3, 8] = obj.PropPubStrValue;
                            break;
                        case constDateOfClassificationAsRFAOrFraud:
                            LstLBCIDCFAdjustedAllRegisterAdjusted[val3, 9] = obj.PropPubStrValue;
                            break;
                        case constAmountWrittenOffOutstandingInTheBooksOfTheBank:
                            LstLBCIDCFAdjustedAllRegisterAdjusted[val3, 10] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constDateWhenPrudentiallyOrTechnicallyWrittenOff:
                            LstLBCIDCFAdjustedAllRegisterAdjusted[val3, 11] = obj.PropPubStrValue;
                            break;
                        case constWriteOffThroughSettlement:
                            LstLBCIDCFAdjustedAllRegisterAdjusted[val3, 12] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constOtherWriteOffs:
                            LstLBCIDCFAdjustedAllRegisterAdjusted[val3, 13] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateWriteOffs:
                            LstLBCIDCFAdjustedAllRegisterAdjusted[val3, 14] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;

                        default:
                            break;
                    }
                }
            }
            // Prints the single Total row after the numbered rows.
            for (int r = 0; r < LstLBCIDCFAdjustedAllRegisterAdjusted.GetLength(0); r++)
            {
                sbRegisterDomain.Append("<tr>");
                sbRegisterDomain.Append("<td>Total</td>");
                for (int col = 0; col < LstLBCIDCFAdjustedAllRegisterAdjusted.GetLength(1); col++)
                {
                    sbRegisterDomain.Append("<td>" + WebUtility.HtmlEncode(LstLBCIDCFAdjustedAllRegisterAdjusted[r, col]) + "</td>");
                }
                sbRegisterDomain.Append("</tr>");
            }
            sbRegisterDomain.Append("</table></br>");

            // Section 2 is appended to the file and the builder cleared.
            SaveLargeRenderData(sbRegisterDomain.ToString(), htmlFilePath1);

            sbRegisterDomain.Clear();
            //********************End *****************************************



            //********************Section3 ***********************************           

            StringBuilder sbDictionaryDomain = new StringBuilder();

            // Sr No plus seven value columns, matching the colspan of 8; the Lakh note heading
            // sits above the Balance in Current Account heading, which is alone in the second
            // header row.
            sbDictionaryDomain.Append(@"<Table><tr><th colspan='8'>Section 3 - Reporting of Balance in Current Account</th></tr>");

            sbDictionaryDomain.Append(@"<tr><th rowspan='2'>Sr No</th>");
            sbDictionaryDomain.Append(@"<th rowspan='2'>PAN Number*</th>");
            sbDictionaryDomain.Append(@"<th rowspan='2'>Customer Name*</th>");
            sbDictionaryDomain.Append("<th rowspan='2'>Total Credit Summation (Sum of all credit entries) during the month</th>");
            sbDictionaryDomain.Append("<th rowspan='2'>Total Debit Summation (Sum of all debit entries) during the month</th>");

            sbDictionaryDomain.Append(@"<th>(Amount in Rs. Lakh)</th>");
            sbDictionaryDomain.Append(@"<th rowspan='2'>Whether having CC/OD facility</th>");
            sbDictionaryDomain.Append(@"<th rowspan='2'>Wheher maintaining Only Current Account</th></tr>");
            sbDictionaryDomain.Append(@"<tr><th>Balance in Current Account</th></tr>");

            List<string> lstStageOriginalCheck = new List<string>();
            // Rows come from contexts with exactly two typed members and one explicit member,
            // whose id contains ReportingOfBalanceInCurrentAccountMember and starts with asof_.
            conList1 = xbrlContext.Where(x => x.PropPubLstDimDom != null && x.PropPubLstTypedDimDom.Count() == 2).ToList();

            int dt2 = 0;
            if (conList1.Count() > 0)
            {
                foreach (var obj in conList1.Where(x => x.PropPubLstDimDom.Count() == 1
                         && x.PropPubStrContextID.Contains("ReportingOfBalanceInCurrentAccountMember")))
                {
                    if (obj.PropPubStrContextID.StartsWith("asof_"))
                    {
                        lstStageOriginalCheck.Add(obj.PropPubStrContextID.Remove(0, 5));
                        dt2++;
                    }
                }
            }
            // Seven columns: PAN and customer name from typed members, then credit summation,
            // debit summation, balance, the CC/OD flag and the only-current-account flag from
            // facts.
            string[,] LstLBCIDCFAdjustedAllRegister1 = new string[dt2, 7];
            int dt3 = 0;
            foreach (string cText in lstStageOriginalCheck)
            {
                // First() returns the earliest context ending with the suffix; its typed PAN and
                // name members fill columns 0 and 1.
                foreach (var obj in xbrlContext.Where(x => x.PropPubStrContextID.EndsWith(cText)).First().PropPubLstTypedDimDom)
                {
                    switch (obj.PropPubStrDimensionHashCode)
                    {
                        case constCustomerPermanentAccountNumberAxis:
                            LstLBCIDCFAdjustedAllRegister1[dt3, 0] = obj.PropPubStrDomain;
                            break;
                        case constCustomerNameAxis:
                            LstLBCIDCFAdjustedAllRegister1[dt3, 1] = obj.PropPubStrDomain;
                            break;

                        default:
                            break;
                    }
                }

                foreach (var obj in xbrlContextRef.Where(x => x.PropPubStrContextRef.EndsWith(cText)))
                {
                    switch (obj.PropPubStrPrimaryElementHashCode)
                    {
                        // The three amounts are divided by divider; the two flags are copied as
                        // text.
                        case constTotalCreditSummationDuringTheReportingPeriod:
                            LstLBCIDCFAdjustedAllRegister1[dt3, 2] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constTotalDebitSummationDuringTheReportingPeriod:
                            LstLBCIDCFAdjustedAllRegister1[dt3, 3] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constBalanceInCurrentAccounts:
                            LstLBCIDCFAdjustedAllRegister1[dt3, 4] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constWhetherHavingCCOrODFacility:
                            LstLBCIDCFAdjustedAllRegister1[dt3, 5] = obj.PropPubStrValue;
                            break;
                        case constOnlyCurrentAccount:
                            LstLBCIDCFAdjustedAllRegister1[dt3, 6] = obj.PropPubStrValue;
                            break;
                        // Written-off amount and date facts are named here but place nothing, the
                        // same as the default case.
                        case constAmountWrittenOffOutstandingInTheBooksOfTheBank:
                            break;
                        case constDateWhenPrudentiallyOrTechnicallyWrittenOff:
                            break;

                        default:
                            break;
                    }
                }

                dt3++;
            }
            for (int r = 0; r < LstLBCIDCFAdjustedAllRegister1.GetLength(0); r++)
            {
                sbDictionaryDomain.Append("<br>");
                sbDictionaryDomain.Append("<tr>");
                sbDictionaryDomain.Append("<td>" + (r + 1) + "</td>");


                for (int col = 0; col < LstLBCIDCFAdjustedAllRegister1.GetLength(1); col++)
                {
                    sbDictionaryDomain.Append("<td>" + WebUtility.HtmlEncode(LstLBCIDCFAdjustedAllRegister1[r, col]) + "</td>");
                }
                sbDictionaryDomain.Append("</tr>");
            }


            List<string> lstStageOriginalCheck1 = new List<string>();
            // The Total row uses contexts with no typed members, one explicit member and the same
            // section member name in the id.
            conList1 = xbrlContext.Where(x => x.PropPubLstDimDom != null
                    && x.PropPubLstTypedDimDom.Count() == 0).ToList();

            int dt4 = 0;
            if (conList1.Count() > 0)
            {
                foreach (var obj in conList1.Where(x => x.PropPubLstDimDom.Count() == 1
                   && x.PropPubStrContextID.Contains("ReportingOfBalanceInCurrentAccountMember")))
                {
                    if (obj.PropPubStrContextID.StartsWith("asof_"))
                    {
                        lstStageOriginalCheck1.Add(obj.PropPubStrContextID.Remove(0, 5));
                        dt4++;
                    }
                }
            }
            // Single-row array as in section 2: every suffix writes into row 0, later values
            // replace earlier ones cell by cell, and the Total row prints even when nothing
            // qualified.
            string[,] LstLBCIDCFAdjustedAllRegisterAdjusted1 = new string[1, 7];
            int dt5 = 0;
            foreach (string cText in lstStageOriginalCheck1)
            {
                foreach (var obj in xbrlContext.Where(x => x.PropPubStrContextID.EndsWith(cText)).First().PropPubLstTypedDimDom)
                {
                    switch (obj.PropPubStrDimensionHashCode)
                    {
                        case constCustomerPermanentAccountNumberAxis:
                            LstLBCIDCFAdjustedAllRegisterAdjusted1[dt5, 0] = obj.PropPubStrDomain;
                            break;
                        case constCustomerNameAxis:
                            LstLBCIDCFAdjustedAllRegisterAdjusted1[dt5, 1] = obj.PropPubStrDomain;
                            break;

                        default:
                            break;
                    }
                }

                foreach (var obj in xbrlContextRef.Where(x => x.PropPubStrContextRef.EndsWith(cText)))
                {
                    switch (obj.PropPubStrPrimaryElementHashCode)
                    {
                        case constTotalCreditSummationDuringTheReportingPeriod:
                            LstLBCIDCFAdjustedAllRegisterAdjusted1[dt5, 2] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constTotalDebitSummationDuringTheReportingPeriod:
                            LstLBCIDCFAdjustedAllRegisterAdjusted1[dt5, 3] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constBalanceInCurrentAccounts:
                            LstLBCIDCFAdjustedAllRegisterAdjusted1[dt5, 4] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constWhetherHavingCCOrODFacility:
                            LstLBCIDCFAdjustedAllRegisterAdjusted1[dt5, 5] = obj.PropPubStrValue;
                            break;
                        case constOnlyCurrentAccount:
                            LstLBCIDCFAdjustedAllRegisterAdjusted1[dt5, 6] = obj.PropPubStrValue;
                            break;
                        case constAmountWrittenOffOutstandingInTheBooksOfTheBank:
                            break;
                        case constDateWhenPrudentiallyOrTechnicallyWrittenOff:
                            break;

                        default:
                            break;
                    }
                }

                dt5++;
            }
            for (int r = 0; r < LstLBCIDCFAdjustedAllRegisterAdjusted1.GetLength(0); r++)
            {
                sbDictionaryDomain.Append("<br>");
                sbDictionaryDomain.Append("<tr>");
                sbDictionaryDomain.Append("<td>Total</td>");
                for (int col = 0; col < LstLBCIDCFAdjustedAllRegisterAdjusted1.GetLength(1); col++)
                {
                    sbDictionaryDomain.Append("<td>" + WebUtility.HtmlEncode(LstLBCIDCFAdjustedAllRegisterAdjusted1[r, col]) + "</td>");
                }
                sbDictionaryDomain.Append("</tr>");
            }


            sbDictionaryDomain.Append("</table></br></br>");
            // Section 3 is appended to the file and the builder then cleared.
            SaveLargeRenderData(sbDictionaryDomain.ToString(), htmlFilePath1);

            sbDictionaryDomain.Clear();
            //********************End *****************************************

            StringBuilder sbMemberMappedDomain = new StringBuilder();
            //********************Section4 ***********************************
            sbMemberMappedDomain.Append(@"<Table><tr><th colspan='10'>Section 4: Reporting of Non co-operative Borrowers</th></tr>");
            //************Row First**************
            sbMemberMappedDomain.Append(@"<tr><th>Sr No</th>");
            // Headings are Sr No then eight value columns, in the order of array columns 0 to 7
            // filled below.
            sbMemberMappedDomain.Append(@"<th>PAN Borrower</th>");
            sbMemberMappedDomain.Append(@"<th>Borrower Name</th>");
            sbMemberMappedDomain.Append(@"<th>Total Exposure</th>");
            sbMemberMappedDomain.Append(@"<th>Total Amount Outstanding (Funded + Non Funded)</th>");
            sbMemberMappedDomain.Append(@"<th>Reasons for Categorising as Non - Cooperative Borrower **</th>");
            sbMemberMappedDomain.Append(@"<th>Full Name of Directors/ Partners/ Sole Proprietor</th>");
            sbMemberMappedDomain.Append(@"<th>Director Identification Number</th>");
            sbMemberMappedDomain.Append(@"<th>(Rs. Lakh)<br>Status ***</th></tr>");

            List<string> lstMember = new List<string>();
            List<string> lstMemberExtStart = new List<string>(); ;
            dt2 = 0;
            // Rows come from contexts with two or three typed members; through their dimension
            // codes these supply PAN, customer name and director name.
            conList1 = xbrlContext.Where(x => x.PropPubLstDimDom != null && (x.PropPubLstTypedDimDom.Count() == 2
               || x.PropPubLstTypedDimDom.Count() == 3)).ToList();


            if (conList1.Count() > 0)
            {
                // A context also needs exactly one explicit member and
                // ReportingOfNonCooperativeBorrowersMember in its id.
                foreach (var obj in conList1.Where(x => x.PropPubLstDimDom.Count() == 1
               && x.PropPubStrContextID.Contains("ReportingOfNonCooperativeBorrowersMember")))
                {
                    // asof_ ids qualify with two or three typed members, fromto_ ids only with
                    // three. Remove strips 5 or 7 characters, the lengths of asof_ and fromto_, so
                    // both kinds yield their date-and-members suffix; fromto_D1_D2_AMember becomes
                    // D1_D2_AMember.
                    if (obj.PropPubStrContextID.StartsWith("asof_"))
                    {
                        lstMember.Add(obj.PropPubStrContextID.Remove(0, 5));
                        dt2++;
                    }
                    else if (obj.PropPubStrContextID.StartsWith("fromto_") && obj.PropPubLstTypedDimDom.Count() == 3)
                    {
                        lstMember.Add(obj.PropPubStrContextID.Remove(0, 7));
                        dt2++;
                    }
                }
            }
            // Eight columns: PAN, name, total exposure, total outstanding, reasons, director name,
            // DIN and status, with one row per qualifying context.
            string[,] lstMemberMappedDomainAll = new string[dt2, 8];
            int lstMemberMappedDomainAllCount = 0;
            foreach (string cText in lstMember)
            {
                // First() returns the earliest context ending with the suffix; typed members fill
                // columns 0, 1 and 5 by dimension code.
                foreach (var obj in xbrlContext.Where(x => x.PropPubStrContextID.EndsWith(cText)).First().PropPubLstTypedDimDom)
                {
                    switch (obj.PropPubStrDimensionHashCode)
                    {
                        case constCustomerPermanentAccountNumberAxis:
                            lstMemberMappedDomainAll[lstMemberMappedDomainAllCount, 0] = obj.PropPubStrDomain;
                            break;
                        case constCustomerNameAxis:
                            lstMemberMappedDomainAll[lstMemberMappedDomainAllCount, 1] = obj.PropPubStrDomain;
                            break;
                        case constNameOfDirectorAxis:
                            lstMemberMappedDomainAll[lstMemberMappedDomainAllCount, 5] = obj.PropPubStrDomain;
                            break;

                        default:
                            break;
                    }
                }

                foreach (var obj in xbrlContextRef.Where(x => x.PropPubStrContextRef.EndsWith(cText)))
                {
                    switch (obj.PropPubStrPrimaryElementHashCode)
                    {
                        // Exposure and outstanding amounts are divided by divider; reasons, DIN
                        // and status are text copied as they are.
                        case constAggregateExposure:
                            lstMemberMappedDomainAll[lstMemberMappedDomainAllCount, 2] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constAggregateAmountOutstanding:
                            lstMemberMappedDomainAll[lstMemberMappedDomainAllCount, 3] = ValueAfterDivision(obj.PropPubStrValue, divider).ToString();
                            break;
                        case constReasonsForCategorisingAsNonCooperativeBorrower:
                            lstMemberMappedDomainAll[lstMemberMappedDomainAllCount, 4] = obj.PropPubStrValue;
                            break;
                        case constDirectorIdentificationNumber:
                            lstMemberMappedDomainAll[lstMemberMappedDomainAllCount, 6] = obj.PropPubStrValue;
                            break;
                        case constStatusOfDirectorMaster:
                            lstMemberMappedDomainAll[lstMemberMappedDomainAllCount, 7] = obj.PropPubStrValue;
                            break;

                        default:
                            break;
                    }
                }

                lstMemberMappedDomainAllCount++;
            }
            // Rows are numbered from 1, and this section has no Total row.
            for (int r = 0; r < lstMemberMappedDomainAll.GetLength(0); r++)
            {
                sbMemberMappedDomain.Append("<tr>");
                sbMemberMappedDomain.Append("<td>" + (r + 1) + "</td>");
                for (int col = 0; col < lstMemberMappedDomainAll.GetLength(1); col++)
                {
                    sbMemberMappedDomain.Append("<td>" + WebUtility.HtmlEncode(lstMemberMappedDomainAll[r, col]) + "</td>");
                }
                sbMemberMappedDomain.Append("</tr>");
            }

            sbMemberMappedDomain.Append("</table></br></br>");

            SaveLargeRenderData(sbMemberMappedDomain.ToString(), htmlFilePath1);
            sbMemberMappedDomain.Clear();

            // The sign info table built near the start is appended last, after section 4, so it
            // closes the page.
            SaveLargeRenderData(strSignInfoTable, htmlFilePath1);


            // Only the file name is returned; the file lies in the directory combined above.
            return htmlFilePath;
        }

        //*************End ******************

        public System.Data.DataTable FunPubSelectStagClmnByPreLnkBaseId(int ParamStrReturnId, int ParamStrPreLnkBaseId, int ProcessId)
        {
            string StagingFilePath = Config.Get("RepositoryPath") + Config.Get("InputFolderPath") + ParamStrReturnId.ToString() + Path.DirectorySeparatorChar + "Staging_" + ProcessId.ToString() + ".xml";
            // Reads PreLnkBases.xml for one return from RepositoryPath + XmlDataBasePath + return
            // id, keeping the Row elements whose PreLnkBaseId equals the requested id. Those rows
            // become a DataTable of string columns named after their attributes. XDocument.Load
            // throws if the file is missing or malformed, and nothing on the CRILC path catches
            // it, so the page stops after the sections already appended.
            XDocument preLnkBases = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + ParamStrReturnId.ToString() + Path.DirectorySeparatorChar + "PreLnkBases.xml");
            System.Data.DataTable dt = new System.Data.DataTable();

            // Descendants finds Row elements at any depth. A Row without a PreLnkBaseId attribute
            // makes .Value throw NullReferenceException when the filter reaches it. The id is
            // compared as text, so 5 matches only an attribute of exactly 5, not 05.
            var rows = preLnkBases.Descendants("Row").
                           Where(b => b.Attribute("PreLnkBaseId").Value == ParamStrPreLnkBaseId.ToString());

            // The query is lazy; Count(), First() and the loop below each re-run the filter over
            // the document.
            if (rows != null && rows.Count() > 0)
            {
                // Columns come only from the attributes of the first matching row, in that row's
                // order.
                foreach (var attr in rows.First().Attributes())
                {
                    // Columns.Add with only a name creates a string column.
                    dt.Columns.Add(attr.Name.LocalName);
                }
                foreach (var row in rows)
                {
                    System.Data.DataRow dr = dt.NewRow();

                    foreach (var attr in row.Attributes())
                    {
                        // An attribute on a later row that the first row lacks has no column, and
                        // setting it throws ArgumentException.
                        dr[attr.Name.LocalName] = row.Attribute(attr.Name.LocalName).Value;
                    }
                    dt.Rows.Add(dr);
                }
            }




            // With no matching rows the table has no columns and no rows.
            return dt;
        }

        /// <summary>
        /// Appends one chunk of markup to the output file, creating the file if it does not exist;
        /// CRILCHtmlRendering calls it once per section in page order.
        /// </summary>
        private void SaveLargeRenderData(string strForWrite, string FilePath)
        {
            try
            {
                String result = strForWrite;
                // Encoding.ASCII writes one byte per character and replaces each character outside
                // ASCII that is still present in the string with a question mark.
                MemoryStream ms = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(result));
                // FileMode.Append opens at the end of the file and creates it when missing, which
                // is why CRILCHtmlRendering empties the file before its first call.
                FileStream fs = new FileStream(FilePath, FileMode.Append, FileAccess.Write);
                ms.WriteTo(fs);
                fs.Close(); ms.Close();
            }
            catch (Exception ex)
            {
                // Any I/O or encoding error goes back to the caller, stopping the render after the
                // chunks already written.
                throw ex;
            }
        }
    }
}
