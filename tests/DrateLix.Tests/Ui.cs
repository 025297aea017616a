/*
 * Test harness that starts the program once with a settings file in a new temporary folder, then
 * runs each test body on its own STA thread, one at a time under a lock, with XtraMessageBox calls
 * answered automatically and recorded. Test code pumps messages with Until and reaches modal
 * dialogs through WithDialog, which waits for the dialog's own loop before acting on it. Menu,
 * MenuTexts, StatusTexts and Find walk the control tree to read and operate windows, and
 * DeviceProcess launches a separate device program on a free local port for tests that need a
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Dratara.Infrastructure.Device;
using Dratara.Vdm.Presentation.Core;

namespace DrateLix.Tests
{
    /// <summary>Runs the program's windows on a UI thread of their own and answers its dialogs.</summary>
    public static class Ui
    {
        /// <summary>
        /// Held for the whole of Run so no two test bodies share the static Boxes, Answer and open
        /// forms at once.
        /// </summary>
        private static readonly object Lock = new object();

        static Ui()
        {
            // A GUID-named folder keeps settings written by tests apart from the user's own
            // configuration and from other runs; it is set before Program.Initialize runs.
            ConfigurationWrapper.SettingsFile = Path.Combine(Path.GetTempPath(), "dratelix-tests-" + Guid.NewGuid().ToString("N"), "user.config");
            Program.Initialize();
        }

        /// <summary>Message boxes shown so far, answered with Answer (OK by default).</summary>
        public static List<XtraMessageBoxEventArgs> Boxes { get; } = new List<XtraMessageBoxEventArgs>();

        /// <summary>
        /// Result given to every message box; Run resets it to OK so a test that changes it affects
        /// only itself.
        /// </summary>
        public static DialogResult Answer { get; set; } = DialogResult.OK;

        /// <summary>Runs body on an STA thread with a message loop; body's steps pump with Until.</summary>
        public static void Run(Action body)
        {
            lock (Lock)
            {
                Boxes.Clear();
                Answer = DialogResult.OK;
                Exception failure = null;
                // The handler may run on another thread than the test's, so the list is locked;
                // setting e.Result supplies the answer.
                EventHandler<XtraMessageBoxEventArgs> answer = (s, e) => { lock (Boxes) Boxes.Add(e); e.Result = Answer; };
                XtraMessageBox.Showing += answer;
                var thread = new Thread(() =>
                {
                    try { body(); }
                    catch (Exception exc) { failure = exc; }
                    finally
                    {
                        // Closes windows newest first so dialogs go before their owners, then
                        // drops any connection the body opened, so the next test starts with no
                        // forms and no device.
                        foreach (var form in Application.OpenForms.Cast<Form>().Reverse().ToList()) { form.Close(); form.Dispose(); }
                        CurrentConnection.Instance.CloseConnection();
                    }
                });
                // WinForms controls require a single-threaded apartment.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                // A dialog that never closes would block Join forever; after 90 seconds the test
                // fails with a timeout instead.
                var finished = thread.Join(TimeSpan.FromSeconds(90));
                XtraMessageBox.Showing -= answer;
                if (!finished) throw new TimeoutException("The UI test did not finish.");
                // The UI-thread exception becomes the inner exception, keeping its original stack
                // trace.
                if (failure != null) throw new Exception(failure.Message, failure);
            }
        }

        /// <summary>Pumps messages until the condition holds; false after the timeout.</summary>
        public static bool Until(Func<bool> condition, int seconds = 15)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            // The condition is checked before each pump, so one that already holds returns true at
            // once; with the default 15 seconds and a 20 ms sleep that is about 750 rounds at
            // most.
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Runs open() (which shows T with ShowDialog) and, once T's modal loop is running, act(T)
        /// on that loop. Under Mono the dialog is visible, and timers tick, before ShowDialog enters
        /// its loop; Application.Idle is raised only by a loop that waits for messages.
        /// </summary>
        public static void WithDialog<T>(Action open, Action<T> act) where T : Form
        {
            // A WinForms timer ticks on this thread's message loop, so act runs on the UI thread
            // inside ShowDialog's loop rather than after it returns.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            var done = false;
            var looping = false;
            // Idle fires from a loop waiting for messages while T is visible, meaning the modal
            // loop has started; the flag only ever turns on.
            EventHandler idle = (s, e) => looping |= Application.OpenForms.OfType<T>().Any(f => f.Visible);
            Application.Idle += idle;
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                // done stops a second tick from running act again before the timer has stopped.
                if (dialog == null || done || !looping) return;
                done = true;
                timer.Stop();
                Application.Idle -= idle;
                act(dialog);
            };
            timer.Start();
            open();
            // For a modal dialog open() returns only after act has closed it, so done is already
            // true; for a modeless Show, as in StartMainForm, this waits up to 5 seconds.
            Until(() => done, 5);
            Application.Idle -= idle;
            timer.Dispose();
            // Also reached when T was shown but its loop never raised Idle, so act never ran.
            if (!done) throw new InvalidOperationException(typeof(T).Name + " was not shown.");
        }

        public static MainForm StartMainForm(Action<SelectDevice> selector)
        {
            var main = new MainForm();
            // main.Show is the opener; the selector the main window shows while starting is handed
            // to the callback, which has to close it.
            WithDialog(main.Show, selector);
            // Waits until the main window itself is visible before returning it to the test.
            Until(() => main.Visible);
            return main;
        }

        public static ToolStripMenuItem Menu(Form form, params string[] path)
        {
            // Each path element picks the one item at that level whose text, with mnemonic
            // ampersands removed, equals it, e.g. ("Tools", "Hardware key") finds "&Tools" and
            // then its child; Single throws when none or several match.
            var items = Descendants(form).OfType<MenuStrip>().Single().Items;
            ToolStripMenuItem item = null;
            foreach (var text in path)
            {
                item = items.OfType<ToolStripMenuItem>().Single(i => i.Text.Replace("&", "") == text);
                items = item.DropDownItems;
            }
            return item;
        }

        public static string[] MenuTexts(Form form) =>
            Descendants(form).OfType<MenuStrip>().Single().Items.Cast<ToolStripItem>().Select(i => i.Text.Replace("&", "")).ToArray();

        /// <summary>
        /// Unlike menu texts, status texts are returned unchanged, ampersands included.
        /// </summary>
        public static string[] StatusTexts(Form form) =>
            Descendants(form).OfType<StatusStrip>().Single().Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();

        /// <summary>
        /// Depth-first, the control itself first and each parent before its children.
        /// </summary>
        public static IEnumerable<Control> Descendants(Control control) => new[] { control }.Concat(control.Controls.Cast<Control>().SelectMany(Descendants));

        /// <summary>
        /// The first match in that order wins; with no name it is the first control of type T, and
        /// First throws when nothing matches.
        /// </summary>
        public static T Find<T>(Control root, string name = null) where T : Control =>
            Descendants(root).OfType<T>().First(c => name == null || c.Name == name);

        /// <summary>A mouse click on a control that has no PerformClick.</summary>
        public static void Click(Control control) =>
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });

        public static int FreePort()
        {
            // Port 0 lets the operating system pick an unused port; stopping the listener releases
            // it for the caller to use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>The RVOS device stand-in, started as its own program on 127.0.0.1.</summary>
    public sealed class DeviceProcess : IDisposable
    {
        /// <summary>
        /// Hex key given to the device program on its command line.
        /// </summary>
        public const string Key = "000102030405060708090a0b0c0d0e0f";
        private readonly Process _process;

        public DeviceProcess()
        {
            Port = Ui.FreePort();
            // Climbs five folders from the test output directory to reach the built device
            // program, which must exist in its Debug output before tests run.
            var dll = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "RVOSDevice", "bin", "Debug", "net10.0", "RVOSDevice.dll");
            // A second free port is passed for notifications; standard input is redirected so the
            // child does not read the test's console.
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {Port} --user admin --password secret --key {Key} --notify-port {Ui.FreePort()}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true
            });
            // Blocks until the program's first line, which must announce it before any test
            // connects.
            var started = _process.StandardOutput.ReadLine();
            if (started == null || !started.StartsWith("RVOS device on")) throw new InvalidOperationException("The RVOS device did not start: " + started);
        }

        public int Port { get; }

        public Dratara.Infrastructure.Device.RVOS.RVOSDrataraDevice Open()
        {
            // Uses the same user name and password as the command line above, then connects and
            // authenticates before handing the device out.
            var device = new Dratara.Infrastructure.Device.RVOS.RVOSDrataraDevice("127.0.0.1", Port, "admin", "secret", Enumerable.Range(0, 16).Select(i => (byte)i).ToArray());
            device.Connect();
            device.Authenticate();
            return device;
        }

        public void Dispose()
        {
            // The program is killed only if still running, and the process handle is released
            // either way.
            if (!_process.HasExited) _process.Kill();
            _process.Dispose();
        }
    }
}
