/*
 * Hosts one Form1 for the whole run on its own STA thread with a message loop, and gives tests
 * reflection access to the form's private fields and handlers. Every control access goes through
 * Form.Invoke, so it runs on that UI thread. The constructor blocks until the form's Shown event,
 * so no test sees a half-built form. Replies from the serial device arrive asynchronously, so the
 * helpers poll with WaitUntil instead of asserting at once. Dispose closes the form and checks
 * that both the UI thread and the form's static UpdateThread end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace UpdateApp.Tests
{
    /// <summary>
    /// One Form1 for the whole run, on its own STA thread with a message loop: the form keeps a
    /// static timer, a static ComunicationClass and a worker thread that starts once per process.
    /// The device stand-in (stubs/device.sh) answers on /dev/ttyUSB9.
    /// </summary>
    public class FormFixture : IDisposable
    {
        /// <summary>
        /// The device answers on this port; Connect waits for it to show up in the form's list.
        /// </summary>
        public const string Port = "/dev/ttyUSB9";
        public const string DeviceImage = "/tmp/device-image.bin";
        /// <summary>
        /// Static is included because Dispose reads the static UpdateThread field.
        /// </summary>
        private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        public Form1 Form;
        private readonly Thread UiThread;

        public FormFixture()
        {
            var Shown = new ManualResetEvent(false);
            UiThread = new Thread(() =>
            {
                // The form is created on the UI thread itself, so Invoke from test threads lands
                // there.
                Form = new Form1();
                Form.Shown += (s, e) => Shown.Set();
                Application.Run(Form);
            });
            // The apartment state must be set before Start, and Windows Forms needs STA.
            UiThread.SetApartmentState(ApartmentState.STA);
            UiThread.Start();
            Assert.True(Shown.WaitOne(30000), "the form did not open");
        }

        /// <summary>
        /// A wrong name makes GetField return null and GetValue throw; a wrong T makes the cast
        /// throw.
        /// </summary>
        public T Get<T>(string Name) => (T)typeof(Form1).GetField(Name, All).GetValue(Form);
        public T Ui<T>(Func<T> Function) => (T)Form.Invoke(Function);
        public void Ui(Action Action) => Form.Invoke(Action);
        /// <summary>
        /// Runs the method on the UI thread and returns its result, which is null for a void
        /// method.
        /// </summary>
        public object Call(string Name, params object[] Args) => Ui(() => typeof(Form1).GetMethod(Name, All).Invoke(Form, Args));
        /// <summary>
        /// Event handlers get a null sender and EventArgs.Empty.
        /// </summary>
        public void Click(string Handler) => Call(Handler, null, EventArgs.Empty);
        public void SetText(string Control, string Text) => Ui(() => Get<TextBox>(Control).Text = Text);
        public string Log => Ui(() => Get<TextBox>("TxBxLog").Text);
        public void ClearLog() => Click("ButtonClear_Click");
        public SerialPort SerialPort => Form.CurrentSerialPort;
        public string[] Ports => Ui(() => Get<ListBox>("ListComPort").Items.Cast<string>().ToArray());

        public void Feed(params byte[] Bytes)
        {
            // The bytes are queued on the UI thread, then AnalyzeData gets the count just queued.
            Ui(() => Array.ForEach(Bytes, Form.UartData.Enqueue));
            Call("AnalyzeData", Bytes.Length);
        }

        /// <summary>
        /// Polls every 20 ms until the condition holds or time runs out. It then tests once more,
        /// so a success at the very end still passes.
        /// </summary>
        public static void WaitUntil(Func<bool> Condition, int Milliseconds, Func<string> Why)
        {
            var Clock = Stopwatch.StartNew();
            while (!Condition() && Clock.ElapsedMilliseconds < Milliseconds)
            {
                Thread.Sleep(20);
            }
            Assert.True(Condition(), Why());
        }

        public void WaitFor(string Text, int Milliseconds = 5000)
        {
            // On failure, the message carries the whole log for diagnosis.
            WaitUntil(() => Log.Contains(Text), Milliseconds, () => "the log lacks \"" + Text + "\":\n" + Log);
        }

        public void Connect()
        {
            // Does nothing when the port is already open, so every test can call it first.
            if (!SerialPort.IsOpen)
            {
                WaitUntil(() => Ports.Contains(Port), 3000, () => Port + " is not listed");
                Ui(() => Get<ListBox>("ListComPort").SelectedItem = Port);
                Click("button2_Click");
                WaitFor("Connection with " + Port + " was established");
            }
        }

        public void Disconnect()
        {
            if (SerialPort.IsOpen)
            {
                Click("button2_Click");
            }
        }

        public static void Shell(string Command)
        {
            var Root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binary's directory until a directory holding stubs/device.sh
            // is found, and uses that as the working directory.
            while (!File.Exists(Path.Combine(Root, "stubs", "device.sh")))
            {
                Root = Path.GetDirectoryName(Root.TrimEnd('/'));
            }
            var Run = Process.Start(new ProcessStartInfo("bash", "-c \"" + Command + "\"") { WorkingDirectory = Root, UseShellExecute = false });
            Run.WaitForExit();
            // Any non-zero exit status of the bash command fails the test.
            Assert.Equal(0, Run.ExitCode);
        }

        public void Dispose()
        {
            Ui(() => Form.Close());
            Assert.True(UiThread.Join(10000), "closing the form did not end its message loop");
            var Worker = (Thread)typeof(Form1).GetField("UpdateThread", All).GetValue(null);
            // Join throws on a thread that never started, so an Unstarted worker is accepted as
            // ended.
            Assert.True(Worker.ThreadState == System.Threading.ThreadState.Unstarted || Worker.Join(10000), "the worker thread was not ended");
        }
    }

    /// <summary>
    /// Ties the name "Form" to FormFixture, so xUnit builds one fixture for every class in the
    /// collection and disposes it after them all.
    /// </summary>
    [CollectionDefinition("Form")]
    public class FormCollection : ICollectionFixture<FormFixture>
    {
    }
}
