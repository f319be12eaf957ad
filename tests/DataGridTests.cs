/*
 * Drives DataGrid<Person> and DataGridDialog against the people table that Db seeds with Ann, Bob
 * and Cid, so rows 0 to 2 hold ids 1 to 3 in that order. Some tests open the dialog and act inside
 * Ui.Answer callbacks, which run while the modal form is up. Others wire a grid onto a bare
 * DataGridView through Bound and then call the grid's methods directly. xUnit builds a new class
 * instance for each test, so each test gets a fresh database, and Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DBMapper;
using Mono.Data.Sqlite;
using Utils;
using Utils.Dialog;
using Xunit;

public class DataGridTests : IDisposable
{
    /// <summary>
    /// Column indices for both view cells and EditCell, in the order of Person's properties from Id
    /// to Rank.
    /// </summary>
    const int Id = 0, Name = 1, Active = 2, Born = 3, Tags = 4, Level = 5, Phone = 6, Rank = 7;

    /// <summary>
    /// Building Db installs its connection as SQLCommandFactory.Current, so every grid in these
    /// tests reads and writes this table unless it is given GetConnection.
    /// </summary>
    readonly Db db = new Db("Ann", "Bob", "Cid");
    /// <summary>
    /// With AllowUserToAddRows off, the view has no placeholder row, so Column lists only bound
    /// items.
    /// </summary>
    readonly DataGridView view = new DataGridView { AllowUserToAddRows = false };

    public void Dispose() { db.Dispose(); }

    static List<string> Column(DataGridView grid, int column)
    {
        // Yields null for any cell whose value is not a string.
        return grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value as string).ToList();
    }

    static DataGridViewCellMouseEventArgs DoubleClick(int column, int row)
    {
        // A left click with a click count of 2, ready to pass to OnCellMouseDoubleClick through
        // Ui.Raise.
        return new DataGridViewCellMouseEventArgs(column, row, 1, 1, new MouseEventArgs(MouseButtons.Left, 2, 1, 1, 0));
    }

    // A grid bound over its own DataGridView, as DataGridDialog.Init joins them.
    DataGrid<Person> Bound(TextSearchFilterPanel<Person> filter = null)
    {
        var data = new DataGrid<Person>("People") { FilterPanel = filter };
        // The item index lets GetIndex in OnCellBound find the view row for an item.
        data.ItemIndex = new DataGridViewItemIndex(view);
        // Each grid column becomes one view column named after its Person property; the handler
        // must be attached before Init raises it.
        data.OnInit += columns => { foreach (var c in columns) view.Columns.Add(c.Property.Property.Name, c.Caption); };
        // Cells receive the display text, not the raw value, which is why the asserts compare
        // strings such as "0".
        data.OnCellBound += (item, column, value, text) => view[column, data.GetIndex(item)].Value = text;
        // Init creates the columns and Bind then fills rows into them, so the order matters.
        data.Init();
        data.Bind();
        return data;
    }

    [Fact]
    public void DialogListsFiltersAndAddsRows()
    {
        // Only Id, Name and Active are shown, yet Id=0, Name=1 and Active=2 still line up; the
        // title is left null, and the assert below expects it to become "people", the table name
        // on Person.
        var data = new DataGrid<Person>(null, x => x.Id, x => x.Name, x => x.Active) { FilterPanel = new TextSearchFilterPanel<Person>() };
        List<string> listed = null, filtered = null, pending = null, saved = null;
        Ui.Answer<DataGridDialog>(d =>
        {
            var grid = Ui.Find<DataGridView>(d);
            listed = Column(grid, Name);
            // Of Ann, Bob and Cid, only Bob contains "o", so Find leaves a single row.
            Ui.Find<TextBox>(d).Text = "o";
            Ui.Click(d, "Find");
            filtered = Column(grid, Name);

            var tools = Ui.Find<ToolStrip>(d).Items.Cast<ToolStripItem>().ToDictionary(i => i.Text);
            // Add new asks for a name through AskText; " Dot " is given, and the query at the end
            // expects it saved trimmed.
            tools["Add new"].PerformClick();
            Ui.Answer<AskText>(t => { t.Value = " Dot "; Ui.Click(t, "Ok"); });
            Ui.Raise(grid, "OnCellMouseDoubleClick", DoubleClick(Name, 0));
            // Row 1 is Bob after the new row took index 0; double clicking his Active cell flips
            // it, and Save writes it as 1.
            Ui.Raise(grid, "OnCellMouseDoubleClick", DoubleClick(Active, 1));
            // The unsaved row shows "*" as its Id, ahead of Bob's "2".
            pending = Column(grid, Id);
            tools["Save"].PerformClick();
            // After Save the new row carries id 4, the next one after Ann, Bob and Cid.
            saved = Column(grid, Id);
            d.Close();
        });
        // The dialog was shut with Close rather than by choosing a row, and Open is expected to
        // give null.
        Assert.Null(DataGridDialog.Open(data));
        Assert.Equal("people", data.Title);
        Assert.Equal(new[] { "Ann", "Bob", "Cid" }, listed);
        Assert.Equal(new[] { "Bob" }, filtered);
        Assert.Equal(new[] { "*", "2" }, pending);
        Assert.Equal(new[] { "4", "2" }, saved);
        Assert.Equal("Dot", db.Scalar("SELECT Name FROM people WHERE Id = 4"));
        Assert.Equal(1L, db.Scalar("SELECT Active FROM people WHERE Id = 2"));
    }

    [Fact]
    public void SingleModeReturnsTheDoubleClickedRow()
    {
        // In single-select mode, double clicking row 1 ends the dialog and returns Bob.
        Ui.Answer<DataGridDialog>(d => Ui.Raise(Ui.Find<DataGridView>(d), "OnCellMouseDoubleClick", DoubleClick(Name, 1)));
        var chosen = DataGridDialog.SelectSingle(new DataGrid<Person>(), false, 400, 300);
        Assert.Equal("Bob", chosen.Name);
        // Choosing a row must not insert a copy, so Bob is still counted once.
        Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM people WHERE Name = 'Bob'"));
    }

    // Keeps the rows whose phone holds the search text without its dashes and brackets.
    class PhoneFilter : TextSearchFilterPanel<Person>
    {
        /// <summary>
        /// A null phone is treated as empty text.
        /// </summary>
        public override bool IsValid(Person item) { return (item.Phone ?? "").Contains(phoneClearSearch); }
    }

    [Fact]
    public void FilterPanelRunsInMemoryOrAsTheQuery()
    {
        // Bob keeps a null phone, so PhoneFilter never keeps him.
        db.Scalar("UPDATE people SET Phone = '5551234' WHERE Name = 'Ann'");
        db.Scalar("UPDATE people SET Phone = '7770000' WHERE Name = 'Cid'");
        var phone = new PhoneFilter();
        // Create builds the panel's controls; the search box taken from them is read again on each
        // Bind.
        var search = Ui.Find<TextBox>(phone.Create());
        // "(555)" is cleaned to "555", which only Ann's 5551234 contains.
        search.Text = "(555)";
        var byPhone = Bound(phone);
        Assert.Equal(new[] { "Ann" }, Column(view, Name));
        // "777-" is cleaned to "777"; rebinding applies the new text and leaves only Cid.
        search.Text = "777-";
        byPhone.Bind();
        Assert.Equal(new[] { "Cid" }, Column(view, Name));

        var filter = new TextSearchFilterPanel<Person>();
        filter.Create();
        // A Validate predicate filters rows in memory, here dropping Bob.
        filter.Validate = p => p.Name != "Bob";
        Bound(filter);
        Assert.Equal(new[] { "Ann", "Cid" }, Column(view, Name));

        filter.ApplyOnDB = true;
        // With ApplyOnDB set, the LIKE clause picks the rows; Cid also passes the Validate set
        // above.
        filter.CreateQuery = () => new SQLQuery<Person>("Name LIKE 'C%'");
        var data = Bound(filter);
        Assert.Equal(new[] { "Cid" }, Column(view, Name));

        // Rows come through GetConnection when it is set.
        var other = new SqliteConnection("Data Source=:memory:");
        // The second database holds only Cora, so seeing her proves the rows came through
        // GetConnection.
        other.Open();
        using (var command = other.CreateCommand())
        {
            command.CommandText = "CREATE TABLE people (Id INTEGER PRIMARY KEY, Name TEXT, Active INTEGER, Born DATETIME, Tags TEXT, Level INTEGER, Phone TEXT, Rank INTEGER, Created TEXT);"
                + "INSERT INTO people (Name) VALUES ('Cora')";
            command.ExecuteNonQuery();
        }
        data.GetConnection = () => other;
        data.Bind();
        Assert.Equal(new[] { "Cora" }, Column(view, Name));
    }

    [Fact]
    public void NewRowIsSavedOnlyWhenValidAndBlocksDelete()
    {
        var data = Bound();
        // The new row starts blank, so its Name is null.
        data.CreateNewItem();
        Assert.True(data.IsNewItemMode);
        string error = null;
        // Delete is refused while a new item is pending, and the error mentions it.
        Assert.False(data.Delete(data.GetItem(1), ref error));
        Assert.Contains("new item", error);
        // Name is NOT NULL in the table, so saving the blank row fails and the grid stays in
        // new-item mode.
        Assert.False(data.SaveNewItem(ref error));
        Assert.Contains("NOT NULL", error, StringComparison.OrdinalIgnoreCase);
        Assert.True(data.IsNewItemMode);

        // Cancelling drops the unsaved row and restores the three original rows.
        data.CancelNewItem();
        Assert.False(data.IsNewItemMode);
        Assert.Equal(new[] { "Ann", "Bob", "Cid" }, Column(view, Name));

        // Deleting row 0 removes Ann from both the view and the table.
        Assert.True(data.Delete(data.GetItem(0), ref error));
        Assert.Equal(new[] { "Bob", "Cid" }, Column(view, Name));
        Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM people WHERE Name = 'Ann'"));
    }

    [Fact]
    public void EditCellSavesOneColumnByItsEditor()
    {
        var data = Bound();
        // Row 1 is Bob, id 2.
        var bob = (Person)data.GetItem(1);
        // Level offers titled values through a combobox dialog; picking index 1, "High", stores 5.
        data.Get(x => x.Level).ValuesWithTitle = new[] { new KeyValuePair<object, string>(1, "Low"), new KeyValuePair<object, string>(5, "High") };
        data.Get(x => x.Level).ValuesEditorType = DataGridValuesEditorType.ComboboxDialog;
        // With bob.Tags "y;q", checking "x" should give "x;y;q": list entries come first in list
        // order, and "q", which is not in the list, is kept after them.
        data.Get(x => x.Tags).LoadValuesWithTitle = () => new[] { new KeyValuePair<object, string>("x", "Ex"), new KeyValuePair<object, string>("y", "Why") };
        data.Get(x => x.Tags).ValuesEditorType = DataGridValuesEditorType.MultiSelect;
        bob.Tags = "y;q";

        // No answer is queued for Id or Active, so neither is expected to open a dialog; Active
        // ends as 1.
        data.EditCell(bob, Id);
        data.EditCell(bob, Active);
        Ui.Answer<AskItem>(f => { Ui.Find<ListBox>(f).SelectedIndex = 1; Ui.Click(f, "Ok"); });
        data.EditCell(bob, Level);
        Ui.Answer<AskItemList>(f => { Ui.Find<CheckedListBox>(f).SetItemChecked(0, true); Ui.Click(f, "Ok"); });
        data.EditCell(bob, Tags);
        Ui.Answer<AskDate>(f => { Ui.Find<DateTimePicker>(f).Value = new DateTime(2001, 2, 3); Ui.Click(f, "Ok"); });
        data.EditCell(bob, Born);
        // "Rob " is stored trimmed, and the Name cell in row 1 shows the new text.
        Ui.Answer<AskText>(f => { Ui.Find<MaskedTextBox>(f).Text = "Rob "; Ui.Click(f, "Ok"); });
        data.EditCell(bob, Name);
        bob.Phone = "XY-0001";
        // The mask is set after the value, and pressing Ok untouched must keep "XY-0001".
        data.Get(x => x.Phone).Mask = ">LL-0000";
        Ui.Answer<AskText>(f => Ui.Click(f, "Ok"));
        data.EditCell(bob, Phone);
        Ui.Answer<AskText>(f => { Ui.Find<MaskedTextBox>(f).Text = "12"; Ui.Click(f, "Ok"); });
        // Rank is an int? column, and the typed "12" is stored as 12.
        data.EditCell(bob, Rank);

        // SQLite hands back INTEGER columns as Int64, hence 1L, 5L and 12L.
        Assert.Equal(new object[] { "Rob", 1L, 5L, "x;y;q", new DateTime(2001, 2, 3), "XY-0001", 12L }, db.Row("SELECT Name, Active, Level, Tags, Born, Phone, Rank FROM people WHERE Id = 2"));
        Assert.Equal("Rob", view[Name, 1].Value);
    }

    [Fact]
    public void FailedUpdatePutsTheOldValueBack()
    {
        var data = Bound();
        var ann = (Person)data.GetItem(0);
        // 500 breaks the table's CHECK (Level < 100), so the update fails, and DismissMessage
        // closes the error box that follows.
        Ui.Answer<AskText>(f => { Ui.Find<MaskedTextBox>(f).Text = "500"; Ui.Click(f, "Ok"); });
        Ui.DismissMessage();
        data.EditCell(ann, Level);
        // The item, the view cell and the stored row all still hold 0.
        Assert.Equal(0, ann.Level);
        Assert.Equal("0", view[Level, 0].Value);
        Assert.Equal(0L, db.Scalar("SELECT Level FROM people WHERE Id = 1"));
    }
}
