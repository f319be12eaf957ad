/*
 * Tests TableLayoutEditor and TableLayoutTemplate by building a form from an XML table template
 * bound to a saved Person, then driving its controls as a user would. The constructor saves the
 * person, loads the template, lays it out in a docked panel, shows the form, sets Current and
 * calls Fill, and every test starts from that state. The tests check which field type each cell
 * becomes, how values are shown, where edits and button clicks go (the stored row or the
 * SaveField, ButtonClick and SaveValue hooks), and the order in which Fill resolves a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DBMapper.Service;
using UI;
using Utils.Dialog;
using Xunit;

public class TableLayoutTests : IDisposable
{
    /// <summary>
    /// The cell types decide the field kinds. A typeless cell with text becomes a label, and the
    /// nested table cell yields its own field before those of its inner cells, which gives thirteen
    /// fields in all.
    /// </summary>
    const string Xml = @"<form><table>
  <tr><td>Name</td><td type='text' member='Name' name='name'></td></tr>
  <tr><td type='mask' member='Phone' mask='000-0000'></td><td type='checkbox' member='Active'>Active</td></tr>
  <tr><td type='radio'>Pick</td><td type='combo' member='Level' items='Levels'></td></tr>
  <tr><td type='list' key='Key' mask='Value'></td><td type='date' member='Born' name='born'></td></tr>
  <tr><td type='button' member='Tags' name='tags' tooltip='Edit tags'></td><td type='charbutton' autosize='shrink'></td></tr>
  <tr><td type='table' colspan='2' mask='More'><table>
    <tr><td type='text' member='Note' name='note'></td><td type='label' member='Created' style='hidden'></td></tr>
  </table></td></tr>
</table></form>";

    class PersonEditor : TableLayoutEditor<Person>
    {
        /// <summary>
        /// The combo's items attribute names this property. Its keys are 1 and 5, so Level 5
        /// selects index 1, and choosing index 0 stores 1.
        /// </summary>
        public List<KeyValuePair<object, string>> Levels
        {
            get { return new List<KeyValuePair<object, string>> { new KeyValuePair<object, string>(1, "Low"), new KeyValuePair<object, string>(5, "High") }; }
        }
    }

    readonly Db db = new Db();
    readonly Form form = new Form();
    readonly PersonEditor editor = new PersonEditor();
    readonly Person person = new Person { Name = "Ann", Active = true, Phone = "555-1234", Level = 5, Born = new DateTime(2000, 1, 2), Tags = "x", Note = "hi" };

    public TableLayoutTests()
    {
        // The person is stored before the editor binds to it, so edits have a row for the SELECT
        // assertions to read.
        Saver.Save(person);
        var layout = new TableLayoutPanel { Dock = DockStyle.Fill };
        form.Controls.Add(layout);
        Assert.True(editor.LoadTemplate(Xml));
        Assert.True(editor.CreateLayout(layout));
        // A control on a form that isn't shown always reports Visible as false, so the form must
        // be shown for the hidden-style label check to prove anything.
        form.Show();
        editor.Current = person;
        editor.Fill();
    }

    public void Dispose()
    {
        form.Dispose();
        db.Dispose();
    }

    /// <summary>
    /// Setting Text alone doesn't save anything in these tests. The Return key-up that follows is
    /// what commits the edit.
    /// </summary>
    static void Enter(Control box, string text)
    {
        box.Text = text;
        Ui.Raise(box, "OnKeyUp", new KeyEventArgs(Keys.Return));
    }

    [Fact]
    public void FormShowsAndSavesTheCurrentItem()
    {
        var fields = editor.Template.AllFields;
        Assert.Equal(new[] { "Label", "TextBox", "Mask", "Checkbox", "Radio", "ComboBox", "ListBox", "Date", "Button", "CharButton", "Table", "TextBox", "Label" },
            fields.Select(f => f.GetType().Name.Replace("FieldManager", "")));
        // The upper-case lookup still finds the field named 'name', so name lookup ignores case.
        Assert.Equal("Ann", editor.Template.GetControl("NAME").Text);
        Assert.Equal("555-1234", fields[2].Control.Text);
        Assert.True(((CheckBox)fields[3].Control).Checked);
        Assert.Equal(1, ((ComboBox)fields[5].Control).SelectedIndex);
        Assert.Equal("01/02/2000", editor.Template.GetButton("born").Text);
        Assert.Equal("hi", editor.Template.GetControl("note").Text);
        Assert.False(fields[12].Control.Visible);

        Enter(editor.Template.GetControl("name"), "Anna");
        ((CheckBox)fields[3].Control).Checked = false;
        ((ComboBox)fields[5].Control).SelectedIndex = 0;
        // The answer is queued before the click because PerformClick blocks in the modal AskDate
        // dialog. The timer then sets the picker and presses Ok from inside that loop.
        Ui.Answer<AskDate>(f => { Ui.Find<DateTimePicker>(f).Value = new DateTime(1999, 12, 31); Ui.Click(f, "Ok"); });
        editor.Template.GetButton("born").PerformClick();
        // The row holds 0 for the unchecked box and 1 as the Levels key at index 0, read back as
        // long integers.
        Assert.Equal(new object[] { "Anna", 0L, 1L, new DateTime(1999, 12, 31) }, db.Row("SELECT Name, Active, Level, Born FROM people"));
        Assert.Equal("12/31/1999", editor.Template.GetButton("born").Text);
    }

    [Fact]
    public void UnmappedEditsGoToSaveFieldAndButtonsToButtonClick()
    {
        var saved = new List<string>();
        // With the hooks set, the note edit is reported as "Note=new note" and the tags button
        // reports its member and the current person. The stored Tags value stays "x".
        editor.SaveField = (item, value, field) => saved.Add(field.Cell.Member + "=" + value);
        editor.ButtonClick = (item, name, field) => saved.Add("click " + name + " " + item.Name);
        Enter(editor.Template.GetControl("note"), "new note");
        editor.Template.GetButton("tags").PerformClick();
        bool clicked = false;
        // A handler added through Click runs alongside ButtonClick, since the second press is
        // still logged.
        editor.Template.Click("tags", (s, e) => clicked = true);
        editor.Template.GetButton("tags").PerformClick();
        Assert.Equal(new[] { "Note=new note", "click Tags Ann", "click Tags Ann" }, saved);
        Assert.True(clicked);
        Assert.Null(editor.Template.GetField("nothing"));
        Assert.Equal("x", db.Scalar("SELECT Tags FROM people"));
    }

    [Fact]
    public void FillTakesGetValueThenGetFieldThenTheProperty()
    {
        var name = editor.Template.GetField("name");
        var note = editor.Template.GetField("note");
        // The editor-wide GetField hook supplies "[Name]" for the name field, but the note field's
        // own GetValue takes precedence and gives "own".
        editor.GetField = (item, member, field) => member == "Born" ? item.Born : (object)("[" + member + "]");
        note.GetValue = (item, field) => "own";
        editor.Fill();
        Assert.Equal("[Name]", name.Control.Text);
        Assert.Equal("own", note.Control.Text);
    }

    [Fact]
    public void FieldSaveValueReplacesTheEditorsSave()
    {
        var name = editor.Template.GetField("name");
        object got = null;
        // A field-level SaveValue receives the entered text in place of the editor's save, so the
        // stored name stays "Ann".
        name.SaveValue = (value, field) => got = value;
        Enter(name.Control, "Other");
        Assert.Equal("Other", got);
        Assert.Equal("Ann", db.Scalar("SELECT Name FROM people"));
    }

    [Fact]
    public void ReadOnlyTablesReportNoEdits()
    {
        var template = new TableLayoutTemplate { ReadOnly = true };
        // The empty cell still counts as a cell, giving rows of two and one. A root other than
        // table makes Load return false.
        Assert.True(template.Load("<table><tr><td type='text' member='Name'/><td type='checkbox' member='Active'></td></tr><tr><td/></tr></table>"));
        Assert.True(template.Make(new TableLayoutPanel(), editor));
        Assert.True(((TextBox)template.Fields[0].Control).ReadOnly);
        Assert.False(template.Fields[1].Control.Enabled);
        Assert.Equal(new[] { 2, 1 }, template.Rows.Select(r => r.Cells.Count));
        Assert.False(new TableLayoutTemplate().Load("<div/>"));
    }
}
