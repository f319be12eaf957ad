/*
 * Opens or creates example.db, seeds it with three people the first time, and shows the first
 * person in a form built from the Template markup. SQLCommandFactory.Current is set before any
 * save or query, because the Select below reads it. The editor then takes its steps in order:
 * template, layout into the panel, current person, Fill, and the click binding for the button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Windows.Forms;
using DBMapper;
using DBMapper.Service;
using Mono.Data.Sqlite;
using UI;
using Utils;

[Table("people")]
public class Person
{
    [Key]
    public int Id { get; set; }
    public string Name { get; set; }
    public bool Active { get; set; }
    public DateTime? Born { get; set; }
    public int Level { get; set; }
}

// The combo's items come from the editor property that the template names.
class PersonEditor : TableLayoutEditor<Person>
{
    /// <summary>
    /// Keys are the Level values 1 and 2 that the seed rows use, boxed as object. The strings are
    /// their titles.
    /// </summary>
    public List<KeyValuePair<object, string>> Levels { get; } = new List<KeyValuePair<object, string>>
    {
        new KeyValuePair<object, string>(1, "Junior"), new KeyValuePair<object, string>(2, "Senior"),
    };
}

static class Program
{
    /// <summary>
    /// The button cell's name 'people' is the name that the Template.Click call in Main binds to.
    /// </summary>
    const string Template = @"<table>
  <tr><td>Name</td><td type='text' member='Name'></td></tr>
  <tr><td>Born</td><td type='date' member='Born'></td></tr>
  <tr><td>Level</td><td type='combo' member='Level' items='Levels'></td></tr>
  <tr><td type='checkbox' member='Active'>Active</td><td type='button' name='people' mask='All people...'></td></tr>
</table>";

    /// <summary>
    /// Windows Forms needs the UI thread in a single-threaded apartment.
    /// </summary>
    [STAThread]
    static void Main()
    {
        // The file is checked before Open, because opening a SQLite file that is missing creates
        // it. Only a fresh file gets the table and the seed rows.
        bool isNew = !File.Exists("example.db");
        var connection = new SqliteConnection("Data Source=example.db");
        connection.Open();
        // The lambda returns the same already-open connection every time. It stays open until
        // Application.Run returns.
        SQLCommandFactory.Current = new SQLCommandFactory(() => connection);
        if (isNew)
        {
            using (var create = connection.CreateCommand())
            {
                create.CommandText = "CREATE TABLE people (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT NOT NULL, Active INTEGER NOT NULL DEFAULT 0, Born DATETIME, Level INTEGER NOT NULL DEFAULT 1)";
                create.ExecuteNonQuery();
            }
            Saver.Save(new Person { Name = "Ann Lee", Active = true, Born = new DateTime(1990, 4, 1), Level = 2 });
            Saver.Save(new Person { Name = "Bob Stone", Level = 1 });
            Saver.Save(new Person { Name = "Cid Moss", Active = true, Level = 1 });
        }

        var editor = new PersonEditor();
        var layout = new TableLayoutPanel { Dock = DockStyle.Fill };
        editor.LoadTemplate(Template);
        editor.CreateLayout(layout);
        // [0] takes the first row the SELECT returns. An empty people table gives an empty list,
        // and indexing it throws ArgumentOutOfRangeException.
        editor.Current = Loader.LoadList<Person>(SQLCommandFactory.Current.Select(new SQLQuery<Person>()).CreateCommand(null, null))[0];
        editor.Fill();
        editor.Template.Click("people", (s, e) => DataGridDialog.Open(new DataGrid<Person>("People") { FilterPanel = new TextSearchFilterPanel<Person>() }, width: 600));

        var form = new Form { Text = "Person", Width = 400, Height = 220 };
        form.Controls.Add(layout);
        // Run blocks until the form closes, so the connection is closed only after the window is
        // gone.
        Application.Run(form);
        connection.Close();
    }
}
