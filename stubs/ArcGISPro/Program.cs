// Example host that plays ArcGIS Pro for the add-in: a UI thread with a Windows Forms message loop, fed one command a line from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ArcGIS.Desktop.Framework.Threading.Tasks;

namespace ArcGISPro
{
    /// <summary>
    /// Starts the UI thread and the add-in, then feeds it the commands read from standard input.
    /// </summary>
    public static class Program
    {
        private static readonly object PrintLock = new object();
        private static readonly List<(Task Task, int Modals)> Running = new List<(Task Task, int Modals)>();
        private static SynchronizationContext _ui;
        private static Host _host;
        private static DialogWatcher _dialogs;

        /// <summary>Prints the forms opened or closed since the last look; call on the UI thread.</summary>
        public static void CheckDialogs() => _dialogs?.Check();

        /// <summary>Prints the open dialog and the texts of its controls; call on the UI thread.</summary>
        public static void PrintOpenDialog()
        {
            var form = DialogWatcher.Current;
            if (form != null)
            {
                Print($"dialog open: \"{form.Text}\"");
                _dialogs.PrintControls(form);
            }
        }

        /// <summary>Writes one line of output, from any thread.</summary>
        public static void Print(string line)
        {
            lock (PrintLock)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }

        [STAThread]
        public static int Main()
        {
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (sender, e) => Print("unhandled exception on the UI thread: " + Describe(e.Exception));
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Print("unhandled exception: " + e.ExceptionObject);
            _ui = new WindowsFormsSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(_ui);

            _host = new Host(Print);
            _dialogs = new DialogWatcher(Print);
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) => _dialogs.Check();
            timer.Start();
            _ui.Post(_ =>
            {
                try
                {
                    _host.Start();
                }
                catch (Exception e)
                {
                    Print("the add-in did not start: " + Describe(e));
                }

                new Thread(ReadCommands) { IsBackground = true, Name = "stdin" }.Start();
            }, null);

            Application.Run();
            timer.Dispose();
            Print("ArcGIS Pro closed");
            return 0;
        }

        /// <summary>The exception's type and message, with those of its inner exceptions.</summary>
        public static string Describe(Exception e)
        {
            string text = e.GetType().Name + ": " + e.Message;
            return e.InnerException == null ? text : text + " <- " + Describe(e.InnerException);
        }

        private static void ReadCommands()
        {
            Settle();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                Print("> " + line);
                Start(line);
                Settle();
            }

            Print("end of input");
            _ui.Post(_ => DialogWatcher.CloseAll(), null);
            Settle();
            _ui.Post(_ => Application.ExitThread(), null);
        }

        /// <summary>Starts the command on the UI thread; its task is tracked until it completes.</summary>
        private static void Start(string line)
        {
            var source = new TaskCompletionSource<bool>();
            int modals = 0;
            _ui.Send(_ => modals = _dialogs.Check(), null);
            lock (Running)
            {
                Running.Add((source.Task, modals));
            }

            _ui.Post(async _ =>
            {
                try
                {
                    var command = _host.RunAsync(line);
                    _dialogs.Check();
                    await command;
                }
                catch (Exception e)
                {
                    Print("error: " + Describe(e));
                }

                source.SetResult(true);
            }, null);
        }

        /// <summary>
        /// Waits until every command has finished and the add-in's queued work and the page's
        /// callbacks have gone quiet, or until a modal dialog waits for an answer: then only the
        /// commands given while it is open have to finish, those under it wait for it.
        /// </summary>
        private static void Settle()
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            int quietRounds = 0;
            while (DateTime.UtcNow < deadline)
            {
                Thread.Sleep(20);
                int modals = 0;
                _ui.Send(_ => modals = _dialogs.Check(), null);
                bool commandsDone;
                lock (Running)
                {
                    Running.RemoveAll(r => r.Task.IsCompleted);
                    commandsDone = Running.All(r => r.Modals < modals);
                }

                if (modals > 0 && commandsDone)
                {
                    return;
                }

                long activity = QueuedTask.Started + _host.PageCallbacks;
                if (!commandsDone || QueuedTask.Pending > 0)
                {
                    quietRounds = 0;
                    continue;
                }

                // A round trip through the UI queue runs what was posted before it; quiet twice in
                // a row also covers a continuation posted just after its work item finished.
                _ui.Send(_ => modals = _dialogs.Check(), null);
                bool quiet = QueuedTask.Pending == 0 && activity == QueuedTask.Started + _host.PageCallbacks && modals == 0;
                quietRounds = quiet ? quietRounds + 1 : 0;
                if (quietRounds == 2)
                {
                    return;
                }
            }

            Print("(still busy after 60 s)");
        }
    }

    /// <summary>
    /// Notices forms as they open and close, prints their title and the texts of their controls,
    /// and answers for them as a user would.
    /// </summary>
    internal sealed class DialogWatcher
    {
        private readonly Action<string> _print;
        private readonly Dictionary<Form, string> _shown = new Dictionary<Form, string>();

        public DialogWatcher(Action<string> print)
        {
            _print = print;
        }

        /// <summary>The topmost visible form, or null.</summary>
        public static Form Current => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);

        /// <summary>Closes every open form, as a user leaving would.</summary>
        public static void CloseAll()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).Reverse().ToList())
            {
                form.Close();
            }
        }

        /// <summary>Prints forms opened or closed since the last check; returns how many modal ones are open.</summary>
        public int Check()
        {
            var visible = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
            foreach (var form in visible.Where(f => !_shown.ContainsKey(f)))
            {
                _shown[form] = form.Text;
                _print($"dialog shown: \"{form.Text}\"{(form.Modal ? " (modal)" : string.Empty)}");
                PrintControls(form);
            }

            foreach (var form in _shown.Keys.Where(f => !visible.Contains(f)).ToList())
            {
                _print($"dialog closed: \"{_shown[form]}\" ({form.DialogResult})");
                _shown.Remove(form);
            }

            return visible.Count(f => f.Modal);
        }

        /// <summary>Prints the texts of the form's controls as they are now.</summary>
        public void PrintControls(Form form)
        {
            foreach (var control in AllControls(form).Where(c => c.Visible && !string.IsNullOrWhiteSpace(c.Text)))
            {
                string text = control.Text.Replace("\r", string.Empty).Replace("\n", " | ");
                _print($"  {control.GetType().Name} {control.Name}: {(text.Length > 160 ? text.Substring(0, 160) + "..." : text)}");
            }
        }

        /// <summary>The controls of the form, depth first, in their order.</summary>
        public static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (var child in AllControls(control))
                {
                    yield return child;
                }
            }
        }
    }
}
