/*
 * Calls the shared database helpers directly, without the web app, against a small entity tree
 * seeded in the constructor and removed in Dispose by code prefix. The tests check what the
 * subsidiary-master procedure and FetchSubsidaryCount return for a head office, for a listed
 * subsidiary with a child, and for a subsidiary without children. They also check that a half-year
 * dropdown row added through AddMasterData reads back by its SR_NO. Execute and Scalar are the raw
 * SQL helpers that the other test classes import statically, and each call opens its own
 * connection.
 */
using System.Data;
using System.Linq;
using CommonClass;
using Oracle.ManagedDataAccess.Client;
using Xunit;

namespace LODR.Tests
{
    /// <summary>
    /// The parts' own database code against the PostgreSQL stand-in (database/setup.sh must have
    /// run). Each test inserts a small group with codes unique to it and deletes it afterwards:
    /// head office HO with subsidiaries A (listed, parent of A1) and B.
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// 'T' plus eight upper-case hex characters. Every code and the reporting head start with
        /// it, so Dispose can clear the master with one LIKE.
        /// </summary>
        private readonly string prefix = "T" + Guid.NewGuid().ToString("N")[..8].ToUpperInvariant();
        private string HO => prefix + "HO";
        private string A => prefix + "A";
        private string A1 => prefix + "A1";
        private string B => prefix + "B";
        private string Head => prefix + "Head";

        public DatabaseTests()
        {
            // The listed argument fills both SUB_LOGIN_ACCESS and LISTED_ENTITY, so HO and A get
            // "Yes" in both and A1 and B get "No".
            Insert(HO, "Head office", null, "Yes");
            Insert(A, "Subsidiary A", HO, "Yes");
            Insert(A1, "Step-down A1", A, "No");
            Insert(B, "Subsidiary B", HO, "No");
        }

        public void Dispose()
        {
            Execute("DELETE FROM TBL_SUBSIDARY_MASTER WHERE ENTITY_CODE LIKE :p", ("p", prefix + "%"));
            // The row that AddedMasterRowIsReadBackBySrNo adds is found by its reporting head,
            // which carries the prefix.
            Execute("DELETE FROM TBL_DROPDOWN_MASTER_HALF_YEAR WHERE REPORTING_HEAD = :h", ("h", Head));
        }

        [Fact]
        public void SignInListsTheSubsidiariesOfTheHeadOfficeAndOfAUsersEntity()
        {
            // For the head office the procedure returns the whole tree: HO first, then A, its
            // child A1, and B.
            DataTable all = new ClsSqlQuerys().GetTable("SP_SELECT_SUBSIDARY_MASTER", HO);
            Assert.Equal(new[] { HO, A, A1, B }, all.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["ENTITY_CODE"])));
            DataRow a1 = all.Rows.Cast<DataRow>().Single(r => Convert.ToString(r["ENTITY_CODE"]) == A1);
            Assert.Equal("Step-down A1", Convert.ToString(a1["NAME_OF_THE_ENTITY"]));
            Assert.Equal(A, Convert.ToString(a1["PARENT_RELATION"]));
            // Row 0 is HO, seeded with access "Yes", and row 3 is B, seeded with "No".
            Assert.True(Convert.ToBoolean(all.Rows[0]["SUB_LOGIN_ACCESS"]));
            Assert.False(Convert.ToBoolean(all.Rows[3]["SUB_LOGIN_ACCESS"]));

            // For A only A and its child A1 come back.
            DataTable ofA = new ClsSqlQuerys().GetTable("SP_SELECT_SUBSIDARY_MASTER", A);
            Assert.Equal(new[] { A, A1 }, ofA.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["ENTITY_CODE"])));

            // LoginController: the user's SubsidiaryID with '|' turned into ','.
            var (listOrNot, hasEntity, isHeadOffice) = ClsCommonMethods.FetchSubsidaryCount(HO, A + "," + A1);
            // Of the two codes only A is listed, so the first table holds A alone. The second
            // table holds both codes.
            Assert.Equal(A, Convert.ToString(listOrNot.Rows.Cast<DataRow>().Single()["ENTITY_CODE"]));
            Assert.Equal("yes", listOrNot.Rows[0]["LISTED_ENTITY"]?.ToString()?.Trim().ToLower());
            Assert.Equal(2, hasEntity.Rows.Count);
            Assert.False(isHeadOffice);

            // Passing the head office's own code as the user's entities sets the third element to
            // true.
            Assert.True(ClsCommonMethods.FetchSubsidaryCount(HO, HO).booleanVariable);
        }

        [Fact]
        public void SignInFindsNoSubsidiariesForAnEntityWithoutChildren()
        {
            // B is unlisted and has no children, so no listed rows come back and the second table
            // holds only B.
            var (listOrNot, hasEntity, isHeadOffice) = ClsCommonMethods.FetchSubsidaryCount(HO, B);
            Assert.Empty(listOrNot.Rows);
            Assert.Equal(B, Convert.ToString(hasEntity.Rows.Cast<DataRow>().Single()["ENTITY_CODE"]));
            Assert.False(isHeadOffice);
        }

        [Fact]
        public void AddedMasterRowIsReadBackBySrNo()
        {
            // Slot 0 is "0" and slot 1 the reporting head. Type 3, used here and in
            // FetchEditMasterData, writes to TBL_DROPDOWN_MASTER_HALF_YEAR, where the next line
            // finds the row.
            Assert.True(ClsCommonMethods.AddMasterData(new[] { "0", Head }, 3));
            // MAX picks the newest row should the head appear more than once.
            int srNo = Convert.ToInt32(Scalar("SELECT MAX(SR_NO) FROM TBL_DROPDOWN_MASTER_HALF_YEAR WHERE REPORTING_HEAD = :h", ("h", Head)));

            DataTable dt = ClsCommonMethods.FetchEditMasterData(srNo.ToString(), 3, DateTime.Today);

            DataRow row = Assert.Single(dt.Rows.Cast<DataRow>());
            Assert.Equal(srNo, Convert.ToInt32(row["SR_NO"]));
            Assert.Equal(Head, row["REPORTING_HEAD"]);
            // A newly added row comes back active and stamped with today's date.
            Assert.Equal(1, Convert.ToInt32(row["ISACTIVE"]));
            Assert.Equal(DateTime.Today, Convert.ToDateTime(row["UPDATED_DATE"]).Date);
        }

        private void Insert(string code, string name, string parent, string listed) =>
            Execute("INSERT INTO TBL_SUBSIDARY_MASTER (ENTITY_CODE, NAME_OF_THE_ENTITY, PARENT_RELATION, SUB_LOGIN_ACCESS, LISTED_ENTITY) " +
                    "VALUES (:code, :name, :parent, :access, :listed)",
                ("code", code), ("name", name), ("parent", parent), ("access", listed), ("listed", listed));

        internal static void Execute(string sql, params (string Name, object Value)[] parameters) => Run(sql, false, parameters);

        internal static object Scalar(string sql, params (string Name, object Value)[] parameters) => Run(sql, true, parameters);

        /// <summary>
        /// Opens and disposes one connection per call from the DBConnection setting, binding each
        /// pair to its :name placeholder. It returns the first column of the first row, or the
        /// count of affected rows.
        /// </summary>
        private static object Run(string sql, bool scalar, (string Name, object Value)[] parameters)
        {
            using var connection = new OracleConnection(Config.Get("DBConnection"));
            connection.Open();
            using var command = new OracleCommand(sql, connection);
            foreach (var (name, value) in parameters) command.Parameters.Add(name, value);
            return scalar ? command.ExecuteScalar() : command.ExecuteNonQuery();
        }
    }
}
