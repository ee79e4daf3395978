/*
 * Tests the main form's sync buttons and the equipment actions. Execute and Query take an
 * MCDbType, so a test can change the LocalServer database and then compare the local one. Rows
 * makes that comparison easy by joining each row's columns with commas, such as 5,丙班,0. Passing
 * netType Stand_Alone to Start is expected to make every sync log Text(32) and change nothing.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zenrolor.Action.Default.SynchroData;
using Zenrolor.Equip.Display;
using Zenrolor.Equips;
using Zenrolor.Example;
using static Zenrolor.Basic.DataSourceFactory;
using static Zenrolor.Tests.TestHost;

namespace Zenrolor.Tests
{
    public class SyncTests
    {
        static string[] Rows(string sql, MCDbType type = MCDbType.LocalDb)
        {
            return Query(sql, type).Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray)).ToArray();
        }

        /// <summary>
        /// Replaces the server's classes and shifts and adds a recipe weight of material M001 for
        /// recipe equipment code '01'. It also adds a local material L001, which a material sync
        /// must drop.
        /// </summary>
        static void ChangeTheServersRows()
        {
            Execute("DELETE FROM PptClass; INSERT INTO PptClass VALUES (5, '丙班', '0'), (7, '丁班', '1');"
                + "DELETE FROM PptShift; INSERT INTO PptShift VALUES (4, '白班', '1');"
                + "INSERT INTO PmtRecipeWeight (RecipeEquipCode, MaterialCode, MaterialName) VALUES ('01', 'M001', '天然橡胶');", MCDbType.LocalServer);
            Execute("INSERT INTO BasMaterial (MaterialCode) VALUES ('L001')");
        }

        [Fact]
        public void ClassAndShiftSyncCopyTheServersRows()
        {
            Start();
            ChangeTheServersRows();
            using (MainForm form = Show())
            {
                Find<Button>(form, "btnClassSync").PerformClick();
                Find<Button>(form, "btnShiftSync").PerformClick();
            }
            // Both local tables are expected to equal the server's rows exactly, with the earlier
            // local rows gone.
            Assert.Equal(new[] { "5,丙班,0", "7,丁班,1" }, Rows("SELECT * FROM PptClass ORDER BY ObjID"));
            Assert.Equal(new[] { "4,白班,1" }, Rows("SELECT * FROM PptShift ORDER BY ObjID"));
        }

        [Fact]
        public void ClassAndShiftSyncKeepTheLocalRowsWhenAServerRowFailsOrCannotBeRead()
        {
            Start();
            // The unique name indexes and extra rows are meant to make copying the server rows
            // fail. DbHelper then leaves its batch transaction uncommitted and rethrows, so both
            // clicks throw and the local rows stay as before.
            Execute("CREATE UNIQUE INDEX ClassNames ON PptClass (ClassName); INSERT INTO PptClass VALUES (3, '丙班', '1');"
                + "CREATE UNIQUE INDEX ShiftNames ON PptShift (ShiftName); INSERT INTO PptShift VALUES (4, '白班', '1');");
            Execute("INSERT INTO PptClass VALUES (3, '甲班', '0'); INSERT INTO PptShift VALUES (4, '早班', '0');", MCDbType.LocalServer);
            string[] before = Rows("SELECT * FROM PptClass UNION ALL SELECT * FROM PptShift");
            string log;
            using (MainForm form = Show())
            {
                Assert.ThrowsAny<Exception>(() => Find<Button>(form, "btnClassSync").PerformClick());
                Assert.ThrowsAny<Exception>(() => Find<Button>(form, "btnShiftSync").PerformClick());
                Assert.Equal(before, Rows("SELECT * FROM PptClass UNION ALL SELECT * FROM PptShift"));

                // After the server tables are rebuilt with only an ObjID column, each sync is
                // expected to log Text(33) and leave the local rows untouched.
                Execute("DROP TABLE PptClass; CREATE TABLE PptClass (ObjID INTEGER PRIMARY KEY);"
                    + "DROP TABLE PptShift; CREATE TABLE PptShift (ObjID INTEGER PRIMARY KEY);", MCDbType.LocalServer);
                log = Log(() =>
                {
                    Find<Button>(form, "btnClassSync").PerformClick();
                    Find<Button>(form, "btnShiftSync").PerformClick();
                });
            }
            Assert.Equal(2, log.Split('\n').Count(line => line.EndsWith("[INFO] " + Text(33))));
            Assert.Equal(before, Rows("SELECT * FROM PptClass UNION ALL SELECT * FROM PptShift"));
        }

        [Fact]
        public void MaterialSyncTakesTheServersMaterialsOfThisEquipmentsRecipesOnce()
        {
            Start();
            ChangeTheServersRows();
            using (MainForm form = Show())
            {
                Find<Button>(form, "btnMaterialSync").PerformClick();
            }
            // L001 is gone and each server material appears once.
            Assert.Equal(new[] { "M001,天然橡胶", "M002,炭黑" }, Rows("SELECT MaterialCode, MaterialName FROM BasMaterial ORDER BY MaterialCode"));
        }

        [Fact]
        public void StandAloneSyncShowsText32AndChangesNothing()
        {
            Start(netType: "Stand_Alone");
            ChangeTheServersRows();
            // BasMaterial gets two constant columns so that its rows fit the three-column UNION
            // ALL.
            string[] before = Rows("SELECT * FROM PptClass UNION ALL SELECT * FROM PptShift UNION ALL SELECT MaterialCode, 0, 0 FROM BasMaterial");
            string log;
            using (MainForm form = Show())
            {
                log = Log(() =>
                {
                    Find<Button>(form, "btnClassSync").PerformClick();
                    Find<Button>(form, "btnShiftSync").PerformClick();
                    Find<Button>(form, "btnMaterialSync").PerformClick();
                });
            }
            Assert.Equal(3, log.Split('\n').Count(line => line.EndsWith("[INFO] " + Text(32))));
            Assert.Equal(before, Rows("SELECT * FROM PptClass UNION ALL SELECT * FROM PptShift UNION ALL SELECT MaterialCode, 0, 0 FROM BasMaterial"));
        }

        [Fact]
        public void EquipAutoSaveDataStoresTheReadingsOfOneSecondOnce()
        {
            Start();
            // Running the action twice must leave one PptVariable row per variable, numbered by
            // Seq.
            ActionChain.Run(null, null, new EquipAutoSaveData());
            ActionChain.Run(null, null, new EquipAutoSaveData());
            string[] seqs = Rows("SELECT VariableName, Seq FROM PptVariable ORDER BY VariableName");
            Assert.Equal(new[] { "Pressure,2", "Temperature,1" }, seqs);

            // Waits for the first half of a second so that the twenty reads below fall within one
            // second; they must store a single PptRunningData row, its values set between colons.
            while (DateTime.Now.Millisecond > 500) { Thread.Sleep(10); }
            for (int i = 0; i < 20; i++) { Factory.Instance.AllEquips["Mixer"].Read(); }
            Assert.Equal(new[] { ":105.5:0.62:" }, Rows("SELECT Data FROM PptRunningData"));
        }

        [Fact]
        public void ReplayButtonSendsTheRangeAndSpeedToTheDisplay()
        {
            Start();
            DisplayEquip display = (DisplayEquip)Factory.Instance.AllEquips["Display"];
            using (MainForm form = Show("数据回放"))
            {
                Find<DateTimePicker>(form, "StartDate").Value = new DateTime(2020, 1, 2, 23, 0, 0);
                Find<DateTimePicker>(form, "StartTime").Value = new DateTime(2021, 5, 5, 8, 30, 0);
                Find<DateTimePicker>(form, "EndDate").Value = new DateTime(2020, 1, 3);
                Find<DateTimePicker>(form, "EndTime").Value = new DateTime(2021, 5, 5, 9, 45, 10);
                // EquipReadDataSpeed on its own only takes the speed 快 and writes nothing to the
                // display.
                ActionChain.Run(Find<Button>(form, "btnReplay"), "快", new EquipReadDataSpeed());
                Assert.Null(display.Replay);

                Find<Button>(form, "btnReplay").PerformClick();
            }
            // Each end of the range joins the day from its date picker with the clock time from
            // its time picker, dropping each picker's other part, and the speed 快 arrives as 2.0.
            Assert.Equal(new object[] { new DateTime(2020, 1, 2, 8, 30, 0), new DateTime(2020, 1, 3, 9, 45, 10), 2.0 }, display.Replay);
        }
    }
}
