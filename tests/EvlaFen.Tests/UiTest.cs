using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace EvlaFen.Tests
{
  /// <summary>
  /// Drives the program's forms as a user would, on the test's thread: menu items and buttons are
  /// clicked, and the dialogs and message boxes they open are answered by a timer that records
  /// their texts.
  /// </summary>
  static class UiTest
  {
    public static T Field<T>(object owner, string name)
    {
      return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    /// <summary>
    /// Runs the action; every form it opens is recorded (type and the texts of its controls) and
    /// closed with the answer given, or with a plain close.
    /// </summary>
    public static List<string> Answering(Action action, Func<Form, bool> answer = null)
    {
      var seen = new List<string>();
      var known = new HashSet<Form>(Application.OpenForms.Cast<Form>());
      var timer = new Timer { Interval = 100 };
      timer.Tick += (s, e) =>
      {
        foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !known.Contains(f)).ToList())
        {
          known.Add(form);
          seen.Add(form.GetType().Name + ": " + string.Join(" | ", AllTexts(form)));
          if (answer == null || !answer(form))
            form.Close();
        }
      };
      timer.Start();
      try
      {
        action();
        Application.DoEvents();
      }
      finally
      {
        timer.Stop();
        timer.Dispose();
      }
      return seen;
    }

    public static IEnumerable<string> AllTexts(Control control)
    {
      // A message box draws its message rather than holding it in a control.
      FieldInfo message = control.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
      if (message != null)
        yield return (string)message.GetValue(control);
      foreach (Control child in control.Controls)
      {
        if (!string.IsNullOrEmpty(child.Text))
          yield return child.Text;
        foreach (string text in AllTexts(child))
          yield return text;
      }
    }

    public static void Click(object owner, string menuItemOrButton)
    {
      object item = owner.GetType().GetField(menuItemOrButton, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
      if (item is ToolStripItem)
      {
        ((ToolStripItem)item).PerformClick();
        return;
      }
      // A button clicks only on a form that is shown.
      Form form = ((Button)item).FindForm();
      if (!form.Visible)
        form.Show();
      ((Button)item).PerformClick();
    }
  }
}
