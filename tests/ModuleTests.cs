using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using FENMERO.BusinessFacade;
using FENMERO.DataAccess;
using FENMERO.Info;
using SqlServerStandIn;
using Xunit;
using RuleModule = FENMERO.BusinessRule.Fenmero_Module;

namespace FENMERO.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in on the port of the settings' connection string, with the
    /// project's own schema script.
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        readonly StandInServer server;

        public StandInFixture()
        {
            string connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["FENMERO"].ConnectionString;
            // The Data Source must read host,port: host,14330 splits into two parts and gives port
            // 14330, while one without a comma throws IndexOutOfRangeException and the fixture
            // fails before any test runs.
            int port = int.Parse(new SqlConnectionStringBuilder(connectionString).DataSource.Split(',')[1]);
            // The script is read from the test output folder, so the build must copy it there.
            server = new StandInServer(port, new[] { Path.Combine(AppContext.BaseDirectory, "Fenmero_Module.sql") });
        }

        public void Dispose() => server.Dispose();
    }

    /// <summary>
    /// Start-up and the module calls, from the facade or the rule class as a front end makes them.
    /// Each test uses ModuleIDs of its own, since all share one database.
    /// </summary>
    public class ModuleTests : IClassFixture<StandInFixture>
    {
        readonly Fenmero_Module facade = new Fenmero_Module();
        readonly RuleModule rule = new RuleModule();
        /// <summary>
        /// xUnit builds a new ModuleTests for each test, so each test gets its own DBAccess, while
        /// the database behind all of them is the fixture's one.
        /// </summary>
        readonly DBAccess db = DataAccessFactory.CreateDB();

        /// <summary>
        /// Keeps the rows of the first result table whose ModuleID starts with the prefix, sorted
        /// by ModuleID, so list-1 comes before list-2 whatever rows other tests added.
        /// </summary>
        static DataRow[] Rows(DataSet result, string prefix) =>
            result.Tables[0].Rows.Cast<DataRow>().Where(r => ((string)r["ModuleID"]).StartsWith(prefix)).OrderBy(r => r["ModuleID"]).ToArray();

        [Fact]
        public void StartUpBuildsTheDBAccessThatTheSettingsName()
        {
            new Fenmero_Init().Do();
            // IsType checks the exact type, so the settings' DBType must name SqlServer itself,
            // not a subclass.
            Assert.IsType<SqlServer>(DataAccessFactory.CreateDB());
        }

        [Fact]
        public void SelectAllListsEveryModule()
        {
            facade.Insert(new Fenmero_ModuleInfo("A", true, "list-1", "One"));
            facade.Insert(new Fenmero_ModuleInfo("A", true, "list-2", "Two"));

            DataRow[] rows = Rows(facade.SelectAll(), "list-");

            Assert.Equal(new[] { "list-1", "list-2" }, rows.Select(r => r["ModuleID"]));
        }

        [Fact]
        public void InsertStoresEveryField()
        {
            facade.Insert(new Fenmero_ModuleInfo("F", false, "add-1", "Orders"));

            DataRow row = Assert.Single(Rows(facade.SelectAll(), "add-"));
            // The cast to bool holds only when IsShowInMenu comes back as a bit column; a string
            // value would throw InvalidCastException.
            Assert.Equal(("Orders", "F", false), ((string)row["ModuleName"], (string)row["Flag"], (bool)row["IsShowInMenu"]));
        }

        [Fact]
        public void UpdateChangesOnlyTheRowOfItsModuleID()
        {
            facade.Insert(new Fenmero_ModuleInfo("A", false, "change-1", "Old"));
            facade.Insert(new Fenmero_ModuleInfo("A", false, "change-2", "Other"));

            facade.Update(new Fenmero_ModuleInfo("B", true, "change-1", "New"));

            DataRow[] rows = Rows(facade.SelectAll(), "change-");
            // Sorting by ModuleID makes rows[0] change-1 and rows[1] change-2.
            Assert.Equal(("New", "B", true), ((string)rows[0]["ModuleName"], (string)rows[0]["Flag"], (bool)rows[0]["IsShowInMenu"]));
            Assert.Equal(("Other", "A", false), ((string)rows[1]["ModuleName"], (string)rows[1]["Flag"], (bool)rows[1]["IsShowInMenu"]));
        }

        [Fact]
        public void DeleteRemovesTheRowOfItsModuleID()
        {
            rule.Insert(db, new Fenmero_ModuleInfo("A", true, "remove-1", "Gone"));

            Assert.Equal(1, rule.Delete(db, new Fenmero_ModuleInfo { ModuleID = "remove-1" }));
            Assert.Empty(Rows(rule.SelectAll(db), "remove-"));
        }

        [Fact]
        public void SelectByIDGivesThatModule()
        {
            rule.Insert(db, new Fenmero_ModuleInfo("A", true, "one-1", "First"));
            rule.Insert(db, new Fenmero_ModuleInfo("A", true, "one-2", "Second"));

            DataRow row = Assert.Single(rule.SelectByID(db, "one-2").Tables[0].Rows.Cast<DataRow>());
            Assert.Equal("Second", row["ModuleName"]);
        }

        [Fact]
        public void SelectGivesTheRowsThatEqualEveryGivenParameter()
        {
            rule.Insert(db, new Fenmero_ModuleInfo("S", true, "search-1", "Sales"));
            rule.Insert(db, new Fenmero_ModuleInfo("S", true, "search-2", "Stock"));

            DataRow row = Assert.Single(rule.Select(db, new Hashtable { { "Flag", "S" }, { "ModuleName", "Stock" } }).Tables[0].Rows.Cast<DataRow>());
            Assert.Equal("search-2", row["ModuleID"]);
        }

        [Fact]
        public void InsertOfAModuleIDThatExistsFailsAndKeepsTheFirstRow()
        {
            facade.Insert(new Fenmero_ModuleInfo("A", true, "twice-1", "First"));

            Assert.Throws<SqlException>(() => facade.Insert(new Fenmero_ModuleInfo("B", false, "twice-1", "Second")));
            DataRow row = Assert.Single(Rows(facade.SelectAll(), "twice-"));
            Assert.Equal("First", row["ModuleName"]);
        }

        [Fact]
        public void UnknownModuleIDAffectsAndFindsNothing()
        {
            Fenmero_ModuleInfo unknown = new Fenmero_ModuleInfo("A", true, "unknown-1", "None");

            Assert.Equal(0, rule.Update(db, unknown));
            Assert.Equal(0, rule.Delete(db, unknown));
            Assert.Equal(0, rule.SelectByID(db, "unknown-1").Tables[0].Rows.Count);
        }

        [Fact]
        public void SelectWithNoParameterListsAllAndWithIsShowInMenuOnlyThoseShown()
        {
            rule.Insert(db, new Fenmero_ModuleInfo("A", true, "menu-1", "Shown"));
            rule.Insert(db, new Fenmero_ModuleInfo("A", false, "menu-2", "Hidden"));

            // The two counts can be compared because xUnit runs the tests of one class one after
            // another, so no other insert falls between these two calls.
            Assert.Equal(rule.SelectAll(db).Tables[0].Rows.Count, rule.Select(db, new Hashtable()).Tables[0].Rows.Count);
            DataSet shown = rule.Select(db, new Hashtable { { "IsShowInMenu", true } });
            Assert.All(shown.Tables[0].Rows.Cast<DataRow>(), r => Assert.True((bool)r["IsShowInMenu"]));
            // The result also holds the shown rows of other tests, so only the menu- rows are
            // checked by ID.
            Assert.Equal(new[] { "menu-1" }, Rows(shown, "menu-").Select(r => r["ModuleID"]));
        }
    }
}
