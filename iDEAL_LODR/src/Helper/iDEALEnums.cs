/*
 * Defines the fixed option sets used across the LODR code as enums nested in one holder class.
 * Seven of the nine enums give each member a Description attribute that holds its display text.
 * MasterType and GenerationStatusId carry bare numeric codes instead.
 */
using System.ComponentModel;

namespace iDEAL_LODR.Helper
{
    public class iDEALEnums
    {
        /// <summary>
        /// The constructor does nothing; the nested enums are reached as iDEALEnums.RoundingLevel
        /// and so on, without creating an instance.
        /// </summary>
        public iDEALEnums()
        {

        }

        /// <summary>
        /// Numbering starts at 1 here and in the other described enums, so default(RoundingLevel),
        /// which is 0, matches no member and can be used to detect an unset value.
        /// </summary>
        public enum RoundingLevel
        {
            [Description("Crores")]
            Crores = 1,
            [Description("Lakhs")]
            Lakhs = 2,
            [Description("Millions")]
            Millions = 3,
            [Description("Billions")]
            Billions = 4
        }
        

        public enum EntityType
        {
            [Description("Foreign")]
            Foreign = 1,
            [Description("Indian")]
            Indian = 2,
            [Description("No PAN")]
            NoPan = 3
        }

        public enum AccountingYearEnd
        {
            [Description("Not Required")]
            NotRequired = 1,
            [Description("FY")]
            FY = 2,
            [Description("CY")]
            CY = 3
        }

        public enum Segment
        {
            [Description("Not Required")]
            NotRequired = 1,
            [Description("Retail")]
            Retail = 2,
            /// <summary>
            /// Display text differs from the member name, so UI labels must come from the
            /// Description attribute rather than from ToString().
            /// </summary>
            [Description("Oil to Chemicals (O2C)")]
            OilTOChemicals = 3,
            [Description("Oil and Gas")]
            OilAndGas = 4,
            [Description("Digital Services")]
            DigitalService = 5,
            [Description("Financial Services")]
            FinancialSerivce = 6,
            [Description("Unallocable")]
            Unallocable = 7,
            [Description("Others")]
            Others = 8
        }

        public enum Period
        {
            [Description("Monthly")]
            Monthly = 1,

            [Description("Quarterly")]
            Quarterly = 2,

            /// <summary>
            /// ToString() gives "Half_Yearly" with an underscore, while the description reads "Half
            /// Yearly".
            /// </summary>
            [Description("Half Yearly")]
            Half_Yearly = 3,

            [Description("Yearly")]
            Yearly = 4
        }

        public enum ReportingPeriod
        {
            [Description("First half yearly")]
            FirstHalfYear = 1,
            [Description("Second half yearly")]
            SecondHalfYear = 2
        }

        public enum FixDepAddInt
        {
            [Description("No")]
            No = 1,
            [Description("Yes")]
            Yes = 2,
            [Description("NA")]
            NA = 3
        }

        /// <summary>
        /// MasterFlag values of the masters read by number.
        /// </summary>
        public enum MasterType
        {
            /// <summary>
            /// The codes are not contiguous, so casting a number outside this set yields an unnamed
            /// value; Enum.IsDefined tells the two apart.
            /// </summary>
            CurrencyRate = 2,
            PartyDetails = 3,
            RelatedParty = 4,
            ToBeConsideredMaster = 7,
            BasicofALPMaster = 8,
            NatureOfTransactionMaster = 9
        }

        /// <summary>
        /// Status of an instance log row; 9 and 11 count as submitted.
        /// </summary>
        public enum GenerationStatusId
        {
            /// <summary>
            /// Gaps such as 6 fall outside this enum, so a cast of 6 still succeeds but matches no
            /// member.
            /// </summary>
            InstanceGenerationFailed = 5,
            ValidationError = 7,
            ApprovedBySuperUser = 8,
            ValidationSuccess = 9,
            RenderingError = 10,
            RenderingSuccess = 11
        }
    }
}
