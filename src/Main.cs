using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using System.Xml;

namespace Feed_Viewer
{
    /// <summary>
    /// The main window: the news of the active feeds, the selected item's text, a status line
    /// and the dot that opens the options; a tray icon reaches it while it is hidden.
    /// </summary>
    public partial class Main : Form
    {
        AppSettings my;
        // set when initializeFeeds is called while a download runs; the list is then loaded again
        bool reloadFeeds = false;

        // One item of the list, kept in the Tag of its ListViewItem.
        class News
        {
            public string feed, title = "", link = "", text = "";
        }

        public Main()
        {
            InitializeComponent();
            my = new AppSettings(this);

            activateMenuItem.Text = my.GetText(10);
            optionsMenuItem.Text = my.GetText(11);
            exitMenuItem.Text = my.GetText(12);
            trayIcon.Visible = my.settingsRead("showTrayIcon") != "false";
        }

        // AppSettings calls this before my is set, so it must not use my.
        public void error(string text)
        {
            error(Text, text);
        }

        public void error(string title, string text)
        {
            MessageBox.Show(text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void warning(string title, string text)
        {
            // Download errors come from BackgroundWorker threads; the box is shown on the UI
            // thread and the worker waits until it is closed.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate { warning(title, text); }));
                return;
            }
            if (my.settingsRead("showDownloadError") != "false")
                MessageBox.Show(text, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void trayShow()
        {
            trayIcon.Visible = true;
        }

        public void trayHide()
        {
            trayIcon.Visible = false;
        }

        public static void FlushMemory()
        {
            // Options has closed: give back the memory of its controls and downloads at once.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public void openFeedWindow(string url)
        {
            try
            {
                // Off Windows, Mono's shell execute can't open an address, so xdg-open is run.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    Process.Start(url);
                else
                    Process.Start(new ProcessStartInfo("xdg-open", "\"" + url + "\"") { UseShellExecute = false });
            }
            catch (Exception e)
            {
                error(url + "\n" + e.Message);
            }
        }

        public void initializeFeeds()
        {
            if (feedLoader.IsBusy)
            {
                reloadFeeds = true;
                return;
            }
            newsList.Items.Clear();
            newsText.Text = "";

            // The worker gets each active feed with its saved categories (null: all items), so it
            // never reads the settings while Options may change them.
            ArrayList feeds = new ArrayList();
            DataTable category = my.settings.Tables["category"];
            foreach (DataRow row in my.settings.Tables["feed"].Rows)
            {
                if (row["actived"].ToString() != "true")
                    continue;
                string url = row["url"].ToString();
                List<string> selected = null;
                if (category.Columns.Contains(url))
                {
                    selected = new List<string>();
                    // shorter columns are padded with DBNull, which reads as ""
                    foreach (DataRow c in category.Rows)
                        if (c[url].ToString() != "")
                            selected.Add(c[url].ToString());
                }
                feeds.Add(new object[] { url, selected });
            }

            if (feeds.Count == 0)
            {
                status.Text = my.GetText(3);
                newsText.Text = my.GetText(4);
                return;
            }
            status.Text = my.GetText(2);
            feedLoader.RunWorkerAsync(feeds);
        }

        public void eraseDeletedFeedsItems(string[] feeds)
        {
            for (int i = newsList.Items.Count - 1; i >= 0; i--)
            {
                if (Array.IndexOf(feeds, ((News)newsList.Items[i].Tag).feed) < 0)
                    newsList.Items.RemoveAt(i);
            }
        }

        void feedLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            List<News> items = new List<News>();

            foreach (object[] feed in (ArrayList)e.Argument)
            {
                string url = (string)feed[0];
                List<string> selected = (List<string>)feed[1];
                WebResponse response;
                try
                {
                    response = ((HttpWebRequest)WebRequest.Create(url)).GetResponse();
                }
                catch
                {
                    warning(my.GetText(5), "URL: " + url);
                    continue;
                }

                try
                {
                    XmlDocument xml = new XmlDocument();
                    xml.XmlResolver = null;
                    using (response)
                        xml.Load(response.GetResponseStream());

                    // RSS 2.0 keeps its items in channel, RSS 1.0 and Atom under the root.
                    string root = xml.DocumentElement.Name;
                    if (root != "rss" && root != "rdf:RDF" && root != "feed")
                        throw new XmlException(root);
                    XmlNode channel = root == "rss" ? xml.DocumentElement["channel"] : xml.DocumentElement;

                    foreach (XmlNode node in channel.ChildNodes)
                    {
                        if (node.Name != (root == "feed" ? "entry" : "item"))
                            continue;

                        News news = new News();
                        news.feed = url;
                        List<string> categories = new List<string>();
                        foreach (XmlNode field in node.ChildNodes)
                        {
                            switch (field.Name)
                            {
                                case "title": news.title = my.htmlToText(field.InnerText); break;
                                // Atom keeps the address in href; the first link is the item's.
                                case "link":
                                    if (news.link == "")
                                        news.link = field.Attributes["href"] != null ? field.Attributes["href"].Value : field.InnerText.Trim();
                                    break;
                                case "description":
                                case "summary": news.text = my.htmlToText(field.InnerText); break;
                                case "content": if (news.text == "") news.text = my.htmlToText(field.InnerText); break;
                                case "category":
                                case "dc:subject": categories.Add(field.InnerText); break;
                            }
                        }

                        if (selected == null || categories.Exists(selected.Contains))
                            items.Add(news);
                    }
                }
                catch
                {
                    warning(my.GetText(24), "URL: " + url);
                }
            }
            e.Result = items;
        }

        void feedLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The feeds changed during the download, so this result is already old.
            if (reloadFeeds)
            {
                reloadFeeds = false;
                initializeFeeds();
                return;
            }

            News unvisited = null;
            foreach (News news in (List<News>)e.Result)
            {
                ListViewItem item = newsList.Items.Add(news.title);
                item.Tag = news;
                if (visited(news.link))
                    item.ForeColor = Color.Gray;
                else if (unvisited == null)
                    unvisited = news;
            }

            status.Text = newsList.Items.Count > 0 ? my.GetText(1) : my.GetText(6);
            if (unvisited != null && my.settingsRead("showNewsNotify") == "true" && trayIcon.Visible)
                trayIcon.ShowBalloonTip(5000, Text, unvisited.title, ToolTipIcon.Info);
        }

        bool visited(string link)
        {
            foreach (DataRow row in my.settings.Tables["visited"].Rows)
            {
                if (row["link"].ToString() == link)
                    return true;
            }
            return false;
        }

        void newsList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (newsList.SelectedItems.Count > 0)
                newsText.Text = ((News)newsList.SelectedItems[0].Tag).text;
        }

        void newsList_DoubleClick(object sender, EventArgs e)
        {
            if (newsList.SelectedItems.Count > 0)
            {
                ListViewItem item = newsList.SelectedItems[0];
                string link = ((News)item.Tag).link;

                openFeedWindow(link);
                my.markAsVisited(link);
                item.ForeColor = Color.Gray;
            }
        }

        void options_Click(object sender, EventArgs e)
        {
            using (Options options = new Options(this, my))
                options.ShowDialog();
            // Options' Exit button calls Application.Exit inside the dialog's loop; Mono ends that
            // loop alone and the program would go on without a window.
            if (IsDisposed)
                Environment.Exit(0);
        }

        void activate_Click(object sender, EventArgs e)
        {
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
        }

        void exit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        void main_Load(object sender, EventArgs e)
        {
            initializeFeeds();
        }

        void main_Shown(object sender, EventArgs e)
        {
            // The window is hidden once shown; the tray menu brings it back.
            if (my.settingsRead("hideOnStart") == "true")
                Hide();
        }
    }
}
