using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// Plays the user for the window tests: answers a modal form once it shows, finds controls as the
/// user sees them, and raises a control's own mouse events.
/// </summary>
static class Ui
{
    /// <summary>Runs answer on the first visible TForm that shows while the caller's dialog runs.</summary>
    public static void Answer<TForm>(Action<TForm> answer, Func<TForm, bool> which = null) where TForm : Form
    {
        var timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            var form = Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Visible && (which == null || which(f)));
            if (form == null) return;
            timer.Stop();
            timer.Dispose();
            try { answer(form); }
            catch (Exception ex)
            {
                // A throw inside the modal loop would hang it; the test then fails on the result.
                Console.Error.WriteLine(ex);
                form.Close();
            }
        };
        timer.Start();
    }

    /// <summary>Closes the next message box, as its OK button would.</summary>
    public static void DismissMessage()
    {
        Answer<Form>(f => f.Close(), f => f.GetType().Name.Contains("MessageBox"));
    }

    public static T Find<T>(Control parent, Func<T, bool> match = null) where T : Control
    {
        foreach (Control c in parent.Controls)
        {
            var found = c as T;
            if (found != null && (match == null || match(found))) return found;
            found = Find(c, match);
            if (found != null) return found;
        }
        return null;
    }

    public static void Click(Control parent, string text)
    {
        Find<Button>(parent, b => b.Text == text).PerformClick();
    }

    /// <summary>Raises a control's protected On... event method, as the user's mouse would.</summary>
    public static void Raise(Control control, string method, EventArgs args)
    {
        control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null)
            .Invoke(control, new object[] { args });
    }
}
