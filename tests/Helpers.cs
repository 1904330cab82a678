/*
 * Gives every test fixture a common base. SetUp starts the local feed server once per run, deletes
 * the settings file, sends the browser log to a new temporary file and starts a timer that closes
 * message boxes; TearDown disposes the timer and every open form. The helpers drive the windows
 * without a user: start shows Main and waits for its background download, waitFor pumps the
 * message loop until a condition holds, and field and raise reach private fields and protected OnX
 * methods by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace Feed_Viewer.Tests
{
    /// <summary>
    /// What the tests share: the sample feeds of stubs/feeds served on 127.0.0.1, a new
    /// settings.xml for each test, the web browser's stand-in on PATH, and a timer that closes
    /// each message box and keeps its title, so that no modal dialog stays open.
    /// </summary>
    public abstract class FeedViewerTest
    {
        /// <summary>
        /// Two folders above the test binary; it holds the feeds folder and the programs put at the
        /// front of PATH.
        /// </summary>
        protected static readonly string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../stubs"));
        static string prefix;
        /// <summary>
        /// Counts the requests the server has answered; tests compare it before and after an action
        /// to show that nothing was downloaded.
        /// </summary>
        protected static int requests;
        protected List<string> boxes;
        protected string browserLog;
        System.Windows.Forms.Timer boxCloser;

        [SetUp]
        public void startTest()
        {
            if (prefix == null)
                prefix = serve(Path.Combine(stubs, "feeds"));
            // A fresh AppSettings gives the path in its private settingsFile field. File.Delete
            // does nothing when the file is absent.
            File.Delete((string)field(new AppSettings(null), "settingsFile"));

            browserLog = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("XDG_OPEN_LOG", browserLog);
            // Prepended only once, with the Unix ':' separator, so PATH doesn't grow with each
            // test and the xdg-open found first is the one in stubs.
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(stubs))
                Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));

            boxes = new List<string>();
            boxCloser = new System.Windows.Forms.Timer();
            boxCloser.Interval = 50;
            // A Windows Forms timer ticks on the UI thread whenever messages are pumped, also
            // inside MessageBox.Show's own modal loop, so a box opened by a click is closed before
            // the click returns.
            boxCloser.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        boxes.Add(form.Text);
                        form.Close();
                        // Close can change OpenForms, so the enumeration stops here; a second box
                        // waits for the next tick, 50 ms later.
                        return;
                    }
                }
            };
            boxCloser.Start();
        }

        [TearDown]
        public void endTest()
        {
            boxCloser.Dispose();
            // Disposing a form takes it out of OpenForms, so the forms are copied before any is
            // disposed.
            List<Form> forms = new List<Form>();
            foreach (Form form in Application.OpenForms)
                forms.Add(form);
            foreach (Form form in forms)
                form.Dispose();
        }

        protected static string url(string file)
        {
            return prefix + file;
        }

        /// <summary>Stores the feeds, each "true" or "false" after its file, as Options does.</summary>
        protected static AppSettings storeFeeds(params string[] feeds)
        {
            AppSettings my = new AppSettings(null);
            for (int i = 0; i < feeds.Length; i += 2)
                my.settings.Tables["feed"].Rows.Add(url(feeds[i]), feeds[i + 1]);
            my.settingsSave();
            return my;
        }

        /// <summary>Starts the main window as the program does and waits until its news are loaded.</summary>
        protected Main start()
        {
            Main main = new Main();
            main.Show();
            waitForNews(main);
            return main;
        }

        protected static void waitForNews(Main main)
        {
            waitFor(delegate { return !field<System.ComponentModel.BackgroundWorker>(main, "feedLoader").IsBusy; });
            // Handles messages still queued when the worker stops being busy, so the list is
            // filled before the caller reads it.
            Application.DoEvents();
        }

        protected static void waitFor(Func<bool> done)
        {
            // After 20 seconds the assertion fails with timed out; DoEvents lets worker
            // completions and the box timer run between checks.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done())
            {
                Assert.Less(DateTime.Now, end, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        protected static List<string> titles(Main main)
        {
            List<string> titles = new List<string>();
            foreach (ListViewItem item in field<ListView>(main, "newsList").Items)
                titles.Add(item.Text);
            return titles;
        }

        protected static object field(object o, string name)
        {
            // Finds only fields declared on the object's own type; an unknown name gives null and
            // then a NullReferenceException.
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        protected static T field<T>(object o, string name)
        {
            return (T)field(o, name);
        }

        /// <summary>Raises a control's event as a user's action does, through its protected OnX method.</summary>
        protected static void raise(Control control, string method, EventArgs e)
        {
            // The method is looked up by the exact type of e: OnKeyPress needs a
            // KeyPressEventArgs, and OnClick plain EventArgs.
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        static string serve(string folder)
        {
            // HTTP/1.0, each connection closed after its answer, as python's http.server serves
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port, which LocalEndpoint then gives for the
            // returned prefix.
            listener.Start();
            Thread server = new Thread(delegate()
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        StreamReader request = new StreamReader(stream);
                        // A request line such as GET /rss.xml HTTP/1.1 gives its second word,
                        // without the leading slash, as a file name under the folder; the header
                        // lines up to the blank one are skipped.
                        string file = Path.Combine(folder, request.ReadLine().Split(' ')[1].TrimStart('/'));
                        while (request.ReadLine() != "") { }
                        Interlocked.Increment(ref requests);

                        // A file that isn't there is answered 404 with an empty body, which makes
                        // the program's GetResponse throw a WebException.
                        byte[] data = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
                        byte[] head = Encoding.ASCII.GetBytes((File.Exists(file) ? "HTTP/1.0 200 OK" : "HTTP/1.0 404 Not Found") + "\r\nContent-Length: " + data.Length + "\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(data, 0, data.Length);
                    }
                }
            });
            // A background thread doesn't keep the test process alive after the last test.
            server.IsBackground = true;
            server.Start();
            return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
        }
    }
}
