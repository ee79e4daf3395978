/*
 * Exercises the shift page 班次维护 against the PptShift table. After Start, the tests expect that
 * table to hold 早班, 中班 and 夜班 in ObjID order. Each test types into the bound boxes, selects grid
 * rows, clicks the page's buttons and answers the confirm dialogs with Yes or No through Dialogs.
 * It then checks the table with Query, or checks the grid, the boxes or the log.
 * SelectRowIndexControl is the box in which the page keeps a row index between actions.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zenrolor.Action.Default.SynchroData;
using Zenrolor.Controls.Base;
using Zenrolor.Example;
using static Zenrolor.Tests.TestHost;

namespace Zenrolor.Tests
{
    public class ShiftPageTests
    {
        static void Click(Form form, string name) { Find<Button>(form, name).PerformClick(); }

        static TextBox Box(Form form, string name) { return Find<TextBox>(form, name); }

        static DataGridView Grid(Form form) { return Find<DataGridView>(form, "dgvShift"); }

        /// <summary>
        /// Indices of the selected rows sorted ascending, since SelectedRows need not come in row
        /// order.
        /// </summary>
        static int[] Selected(Form form)
        {
            return Grid(form).SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).ToArray();
        }

        /// <summary>
        /// Clears the selection first so that exactly one row ends up selected.
        /// </summary>
        static void SelectOnly(Form form, int row)
        {
            Grid(form).ClearSelection();
            Grid(form).Rows[row].Selected = true;
        }

        static string[] Shifts()
        {
            return Query("SELECT ShiftName FROM PptShift ORDER BY ObjID").Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
        }

        [Fact]
        public void PageStartCreatesAMissingTableWithItsFields()
        {
            Start();
            // With the table gone, showing the page is expected to create it with ObjID, ShiftName
            // and UseFlag in that order and to show an empty grid.
            Execute("DROP TABLE PptShift");
            using (MainForm form = Show("班次维护"))
            {
                Assert.Equal(new[] { "ObjID", "ShiftName", "UseFlag" },
                    Query("SELECT * FROM PptShift").Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(0, Grid(form).Rows.Count);
            }
        }

        [Fact]
        public void QueryFiltersByTheBoxesThatHoldAValue()
        {
            Start();
            using (MainForm form = Show("班次维护"))
            {
                Assert.Equal(3, Grid(form).Rows.Count);
                // A box holding text narrows the query to that value; an emptied box adds no
                // condition, so all three rows come back.
                Box(form, "txtShiftName").Text = "中班";
                Click(form, "btnSelect");
                Assert.Equal("中班", Grid(form).Rows.Cast<DataGridViewRow>().Single().Cells["ShiftName"].Value);
                Box(form, "txtShiftName").Text = "";
                Click(form, "btnSelect");
                Assert.Equal(3, Grid(form).Rows.Count);
            }
        }

        [Fact]
        public void InsertAddsTheTypedRowAfterYes()
        {
            Start();
            using (MainForm form = Show("班次维护"))
            {
                Box(form, "txtShiftName").Text = "四班";
                Box(form, "txtUseFlag").Text = "0";
                // After Yes, UseFlag is expected stored as the text '0' and the grid to show only
                // the new row.
                Dialogs(() => Click(form, "btnInsert"), Yes);
                Assert.Equal("0", Query("SELECT UseFlag FROM PptShift WHERE ShiftName='四班'").Rows[0][0]);
                Assert.Equal("四班", Grid(form).Rows.Cast<DataGridViewRow>().Single().Cells["ShiftName"].Value);
            }
        }

        [Fact]
        public void InsertAddsNothingForAnEmptyRequiredBoxOrAfterNo()
        {
            Start();
            using (MainForm form = Show("班次维护"))
            {
                // A box holding only a blank counts as empty, so the insert is expected to log
                // Text(31) and never Text(0), though a Yes would be given.
                Box(form, "txtShiftName").Text = " ";
                string log = Log(() => Dialogs(() => Click(form, "btnInsert"), Yes));
                Assert.Contains(Text(31), log);
                Assert.DoesNotContain(Text(0), log);

                Box(form, "txtShiftName").Text = "四班";
                // With a name given, exactly one dialog is expected, captioned Text(1) with the
                // text Text(3); answering No logs no Text(0) and leaves the three rows unchanged.
                var dialogs = Dialogs(() => log = Log(() => Click(form, "btnInsert")), No);
                Assert.Equal(new[] { Text(1) + "|" + Text(3) }, dialogs);
                Assert.DoesNotContain(Text(0), log);
                Assert.Equal(new[] { "早班", "中班", "夜班" }, Shifts());
            }
        }

        [Fact]
        public void UpdateChangesTheSelectedRowAndStoresItsIndex()
        {
            Start();
            using (MainForm form = Show("班次维护"))
            {
                // Updating row 1 is expected to store '1' in SelectRowIndexControl, while the grid
                // afterwards selects its first row.
                SelectOnly(form, 1);
                Box(form, "txtShiftName").Text = "中班二";
                Dialogs(() => Click(form, "btnUpdate"), Yes);
                Assert.Equal(new[] { "早班", "中班二", "夜班" }, Shifts());
                Assert.Equal("1", Box(form, "SelectRowIndexControl").Text);
                Assert.Equal(new[] { 0 }, Selected(form));

                Box(form, "txtShiftName").Text = "不改";
                Dialogs(() => Click(form, "btnUpdate"), No);
                Assert.Equal(new[] { "早班", "中班二", "夜班" }, Shifts());
            }
        }

        [Fact]
        public void UpdateWritesNoQueryOnlyField()
        {
            Start();
            using (MainForm form = Show("班次维护"))
            {
                SelectOnly(form, 1);
                ((IBaseControl)Box(form, "txtUseFlag")).DbOptionType = DbOptionTypes.Query;
                Box(form, "txtUseFlag").Text = "0";
                Dialogs(() => Click(form, "btnUpdate"), Yes);
                Assert.Equal("1", Query("SELECT UseFlag FROM PptShift WHERE ObjID=2").Rows[0][0]);
            }
        }

        [Fact]
        public void UpdateCompletesWhenNoRowIsSelected()
        {
            Start();
            using (MainForm form = Show("班次维护"))
            {
                // Selecting row 2 loads 夜班's values into the boxes; with the selection then
                // cleared, the update is still expected to change that row and to store 0 as the
                // index.
                SelectOnly(form, 2);
                Grid(form).ClearSelection();
                Box(form, "txtShiftName").Text = "晚班";
                Dialogs(() => Click(form, "btnUpdate"), Yes);
                Assert.Equal(new[] { "早班", "中班", "晚班" }, Shifts());
                Assert.Equal("0", Box(form, "SelectRowIndexControl").Text);
                Assert.Equal(new[] { 0 }, Selected(form));
            }
        }

        [Fact]
        public void DeleteRemovesTheSelectedRowAfterYesOnly()
        {
            Start();
            using (MainForm form = Show("班次维护"))
            {
                // No must keep all three rows; Yes removes the selected last row, 夜班.
                SelectOnly(form, 2);
                Dialogs(() => Click(form, "btnDelete"), No);
                Assert.Equal(3, Shifts().Length);
                Dialogs(() => Click(form, "btnDelete"), Yes);
                Assert.Equal(new[] { "早班", "中班" }, Shifts());
            }
        }

        [Fact]
        public void ClearBlanksOnlyTheHideBoxes()
        {
            Start();
            using (MainForm form = Show("班次维护"))
            {
                // txtUseFlag is expected blanked while txtShiftName keeps 早班, the value the page
                // put there on opening.
                Click(form, "btnClear");
                Assert.Equal("", Box(form, "txtUseFlag").Text);
                Assert.Equal("早班", Box(form, "txtShiftName").Text);
            }
        }

        [Fact]
        public void RowButtonsMoveTheSelectionAndFillTheBoxes()
        {
            Start();
            using (MainForm form = Show("班次维护"))
            {
                // Next moves from the first row and loads its values, such as ObjID 2 for 中班; two
                // more clicks stop at the last row, index 2, with no wrap.
                Click(form, "btnNextRow");
                Assert.Equal(new[] { 1 }, Selected(form));
                Assert.Equal("中班", Box(form, "txtShiftName").Text);
                Assert.Equal("2", Box(form, "txtObjID").Text);
                Click(form, "btnNextRow");
                Click(form, "btnNextRow");
                Assert.Equal(new[] { 2 }, Selected(form));
                Click(form, "btnPreRow");
                Assert.Equal(new[] { 1 }, Selected(form));
                // The last and first rows are selected beside the rows already selected.
                Click(form, "btnLastRow");
                Assert.Equal(new[] { 1, 2 }, Selected(form));
                Click(form, "btnFirstRow");
                Assert.Equal(new[] { 0, 1, 2 }, Selected(form));
            }
        }

        [Fact]
        public void LastTimeRowSelectsTheStoredRowOrTheFirstPastTheEnd()
        {
            Start();
            using (MainForm form = Show("班次维护"))
            {
                // Index 2 is in range and selects row 2; index 9 is past the three rows, so
                // LastTimeRow selects row 0.
                Box(form, "SelectRowIndexControl").Text = "2";
                Grid(form).ClearSelection();
                ActionChain.Run(Find<Button>(form, "btnUpdate"), null, new LastTimeRow());
                Assert.Equal(new[] { 2 }, Selected(form));
                Box(form, "SelectRowIndexControl").Text = "9";
                Grid(form).ClearSelection();
                ActionChain.Run(Find<Button>(form, "btnUpdate"), null, new LastTimeRow());
                Assert.Equal(new[] { 0 }, Selected(form));
            }
        }
    }
}
