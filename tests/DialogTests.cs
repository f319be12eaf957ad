/*
 * Tests the Utils dialogs, forms and a PDF text-extraction strategy, mostly by driving real
 * WinForms controls. Each modal dialog is answered by a Ui.Answer callback queued before the call
 * that shows it; the callback sets controls, presses buttons, and the test then asserts on what
 * the dialog kept. ProgressForm and SignPad are shown modelessly and prodded directly, and mouse
 * events are raised on controls through Ui.Raise. The extraction test builds text runs by hand
 * with known coordinates, so the expected spacing can be worked out from the numbers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using iTextSharp.text.pdf.parser;
using Utils;
using Utils.Dialog;
using Utils.Service;
using Utils.UI;
using Xunit;

public class AskDialogTests
{
    /// <summary>
    /// Keys and texts differ, so each assert can tell which pair came back.
    /// </summary>
    static readonly List<KeyValuePair<object, string>> Pairs = new List<KeyValuePair<object, string>>
    {
        new KeyValuePair<object, string>("a", "Apple"),
        new KeyValuePair<object, string>("b", "Banana"),
        new KeyValuePair<object, string>("c", "Cherry"),
    };

    [Fact]
    public void AskTextGivesTheTypedText()
    {
        var ask = new AskText();
        // The mask places the digits 123456789 as 123-45-6789, and Value includes the literal
        // dashes.
        ask.Mask = "000-00-0000";
        Ui.Answer<AskText>(f => { Ui.Find<MaskedTextBox>(f).Text = "123456789"; Ui.Click(f, "Ok"); });
        Assert.Equal(DialogResult.OK, ask.ShowDialog());
        Assert.Equal("123-45-6789", ask.Value);
        // Setting the mask after the value must leave a fitting value unchanged.
        var kept = new AskText { Value = "XY-0001" };
        kept.Mask = ">LL-0000";
        Assert.Equal("XY-0001", kept.Value);
    }

    [Fact]
    public void AskDateGivesThePickedDateOrNoneWhenAllowed()
    {
        var ask = new AskDate();
        // The picker is set to 15:00, but Date is expected back at midnight, so the time part is
        // dropped.
        ask.Date = null;
        Ui.Answer<AskDate>(f => { Ui.Find<DateTimePicker>(f).Value = new DateTime(2024, 3, 7, 15, 0, 0); Ui.Click(f, "Ok"); });
        Assert.Equal(DialogResult.OK, ask.ShowDialog());
        Assert.Equal(new DateTime(2024, 3, 7), ask.Date.Value);

        var empty = new AskDate();
        // UseEmpty adds a check box; ticking it returns a null Date although one was preset.
        empty.UseEmpty = true;
        empty.Date = new DTime(new DateTime(2024, 3, 7));
        Ui.Answer<AskDate>(f => { Ui.Find<CheckBox>(f).Checked = true; Ui.Click(f, "Ok"); });
        Assert.Equal(DialogResult.OK, empty.ShowDialog());
        Assert.Null(empty.Date);
    }

    [Fact]
    public void AskItemGivesTheChosenPair()
    {
        var ask = new AskItem(Pairs);
        Ui.Answer<AskItem>(f => { Ui.Find<ListBox>(f).SelectedIndex = 1; Ui.Click(f, "Ok"); });
        Assert.Equal(DialogResult.OK, ask.ShowDialog());
        Assert.Equal(Pairs[1], ask.PairValue);
    }

    [Fact]
    public void AskItemListGivesTheCheckedPairsInListOrder()
    {
        var ask = new AskItemList(Pairs);
        var extra = new KeyValuePair<object, string>("z", "z");
        // Pairs[2] is already in the list and gets checked; extra is not, and is added at the end
        // checked, so checking index 0 yields a, c, z.
        ask.AddValues(new object[] { Pairs[2], extra });
        Ui.Answer<AskItemList>(f => { Ui.Find<CheckedListBox>(f).SetItemChecked(0, true); Ui.Click(f, "Ok"); });
        Assert.Equal(DialogResult.OK, ask.ShowDialog());
        Assert.Equal(new object[] { Pairs[0], Pairs[2], extra }, ask.Values);
    }

    [Fact]
    public void AskCheckListGivesCheckedItemsAndEditsTheirTexts()
    {
        // Items 1 and 3 start checked; texts are preset for 1 and 2.
        var ask = new AskCheckList(KeyItem.FromArray(1, "One", 2, "Two", 3, "Three"), new[] { 1, 3 },
            new Dictionary<int, string> { { 1, "first" }, { 2, "second" } });
        Ui.Answer<AskCheckList>(f =>
        {
            var grid = Ui.Find<DataGridView>(f);
            // An unchecked row's text is not edited: no AskText opens for it.
            Ui.Raise(grid, "OnCellDoubleClick", new DataGridViewCellEventArgs(2, 1));
            Ui.Answer<AskText>(t => { t.Value = "edited"; Ui.Click(t, "Ok"); });
            // Column 2 of row 0 is item 1's text cell.
            Ui.Raise(grid, "OnCellDoubleClick", new DataGridViewCellEventArgs(2, 0));
            Ui.Click(f, "Ok");
        });
        Assert.Equal(DialogResult.OK, ask.ShowDialog());
        Assert.Equal(new[] { 1, 3 }, ask.CheckedValues);
        // Only checked items keep texts: item 1 has its edited one, item 3 has empty text, and
        // item 2's preset is dropped.
        Assert.Equal(new Dictionary<int, string> { { 1, "edited" }, { 3, "" } }, ask.Texts);
    }
}

public class ProgressFormTests
{
    [Fact]
    public void ShowsProgressAndStopsOnRequest()
    {
        using (var form = new ProgressForm())
        {
            form.Show();
            form.Start();
            form.SetTitle("Job {0}", 1);
            form.SetText("Step {0}", 2);
            form.SetRange(0, 10);
            form.SetProgress(5);
            var close = Ui.Find<Button>(form, b => b.Text == "Close");
            Assert.Equal("Job 1", form.Text);
            Assert.Equal("Step 2", Ui.Find<Label>(form).Text);
            // The predicate picks the visible progress bar among the form's bars.
            Assert.Equal(5, Ui.Find<ProgressBar>(form, p => p.Visible).Value);
            // Close stays disabled until progress reaches the end of the range, 10 here.
            Assert.False(close.Enabled);
            Assert.InRange(close.Bottom, 0, form.ClientSize.Height);

            Assert.False(form.NeedToStop);
            Ui.Click(form, "Stop");
            Assert.True(form.NeedToStop);
            // NeedToStop reports true once after Stop and then resets to false.
            Assert.False(form.NeedToStop);

            form.SetProgress(10);
            Assert.True(close.Enabled);
            form.SetRange(100, 200);
            form.SetSubRange(1000, 2000);
            // With a range of 100 to 200 and a sub-range set, the visible bar sits at 100, the
            // start.
            Assert.Equal(100, Ui.Find<ProgressBar>(form, p => p.Visible).Value);
        }
    }

    [Fact]
    public void DrivenAsDBMapperProgress()
    {
        var form = new ProgressForm { RefreshStep = 10 };
        DBMapper.IProgress progress = form;
        form.Show();
        // The text box used as a log only takes lines once UseLog is on.
        form.UseLog = true;
        // Texts passed through IProgress are shown literally, so braces are not read as format
        // placeholders.
        progress.Title("Import {2024-Q1}");
        progress.Range(0, 100);
        progress.Progress(3);
        // "hidden" is replaced by the later message before the asserts read the label.
        progress.Message("hidden");
        progress.Progress(20);
        progress.Message("Customer {A7}");
        progress.Log("line");
        progress.SubProgress = true;
        Assert.Equal("Import {2024-Q1}", form.Text);
        Assert.Equal("Customer {A7}", Ui.Find<Label>(form).Text);
        Assert.Contains("line", Ui.Find<TextBox>(form).Text);
        // Abort returns true and hides the form.
        Assert.True(progress.Abort());
        Assert.False(form.Visible);
    }
}

public class SignPadTests
{
    [Fact]
    public void StrokesAreSavedAsJpegTextAndCleared()
    {
        using (var form = new Form())
        {
            var box = new PictureBox { Width = 400, Height = 150 };
            form.Controls.Add(box);
            form.Show();
            var pad = new SignPad(box);
            // One stroke runs from (20,20) to (300,20) on the 400x150 box, and the move with no
            // button afterwards must not draw.
            Ui.Raise(box, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 20, 20, 0));
            Ui.Raise(box, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 300, 20, 0));
            Ui.Raise(box, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 300, 20, 0));
            Ui.Raise(box, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 300, 120, 0));

            // The saved image is half size, 200x75, so the stroke sits at y=10 from x=10 to 150;
            // (75,10) lies on it, while (150,60) maps to the button-less move at (300,120) and
            // stays white.
            var signed = new Bitmap(SignPad.Load(pad.Save()));
            Assert.Equal(new Size(200, 75), signed.Size);
            Assert.True(signed.GetPixel(75, 10).GetBrightness() < 0.3);
            Assert.True(signed.GetPixel(150, 60).GetBrightness() > 0.9);

            // After Clear the stroke area saves white.
            pad.Clear();
            var blank = new Bitmap(SignPad.Load(pad.Save()));
            Assert.True(blank.GetPixel(75, 10).GetBrightness() > 0.9);
        }
    }
}

public class LoginTests
{
    class User
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    [Fact]
    public void OnlyTheRightPasswordClosesTheForm()
    {
        var tries = new List<string>();
        var icon = SystemIcons.Shield;
        // The icon is static app state, so finally resets it for other tests.
        KDC.App.Icon = icon;
        try
        {
            bool stayed = false;
            bool hasIcon = false;
            Ui.Answer<LoginForm>(f =>
            {
                hasIcon = f.Icon == icon;
                // Index 1 is Bob, so the checker sees id 2.
                Ui.Find<ComboBox>(f).SelectedIndex = 1;
                var password = Ui.Find<TextBox>(f);
                password.Text = "guess";
                Ui.Click(f, "Ok");
                // A wrong password must keep the form open with a message in its label.
                stayed = f.Visible && Ui.Find<Label>(f).Text.Length > 0;
                password.Text = "secret";
                Ui.Click(f, "Ok");
            });
            Login.Authentificate(
                () => new List<object> { new User { Id = 1, Name = "Ann" }, new User { Id = 2, Name = "Bob" } },
                (id, password) => { tries.Add(id + ":" + password); return password == "secret"; });
            Assert.True(stayed);
            Assert.True(hasIcon);
            Assert.Equal(new[] { "2:guess", "2:secret" }, tries);
        }
        finally { KDC.App.Icon = null; }
    }
}

public class TextExtractionTests
{
    static TextRenderInfo Word(string text, float x0, float x1, float y)
    {
        // A horizontal baseline from x0 to x1 at height y, which is all the strategy reads from a
        // run.
        return new TextRenderInfo(text, new LineSegment(new Vector(x0, y, 1), new Vector(x1, y, 1)));
    }

    [Fact]
    public void KeepsLinesAndGapsBetweenWords()
    {
        // The expected text implies 5 is the width of one space: the 10-unit gap from 25 to 35
        // becomes two spaces, as does Far's start at x=10.
        var strategy = new MySimpleTextExtractionStrategy(lines => 5f);
        strategy.BeginTextBlock();
        strategy.RenderText(Word("Hello", 0, 25, 700));
        // At 700.5, World is still on Hello's line, so a half-unit drift does not start a new
        // line.
        strategy.RenderText(Word("World", 35, 60, 700.5f));
        strategy.RenderText(Word("Next", 0, 20, 688));
        // From 688 down to 664 is twice the 12-unit spacing of the first lines, and yields one
        // empty line.
        strategy.RenderText(Word("Far", 10, 25, 664));
        strategy.EndTextBlock();
        Assert.Equal("Hello  World\nNext\n\n  Far", strategy.GetResultantText());

        var single = new MySimpleTextExtractionStrategy(lines => 5f);
        single.RenderText(Word("Alone", 10, 35, 700));
        Assert.Equal("  Alone", single.GetResultantText());
        // A strategy that was given no runs returns an empty string.
        Assert.Equal("", new MySimpleTextExtractionStrategy(lines => 5f).GetResultantText());
    }
}
