/*
 * Drives the Options window against the local feed server while the main window stays open. Each
 * test opens Options without a modal loop and clicks through PerformClick or raised OnX methods.
 * It then checks the lists, the boxes the timer closed, the main window's reloaded news and what a
 * fresh AppSettings reads from the file. The categories helper waits for the window's
 * feedDownloader worker before it reads the category list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;

namespace Feed_Viewer.Tests
{
    [TestFixture]
    public class OptionsTests : FeedViewerTest
    {
        // As the main window's dot opens it, but shown without a modal loop so the test goes on.
        static Options open(Main main)
        {
            Options options = new Options(main, field<AppSettings>(main, "my"));
            options.Show();
            return options;
        }

        static void click(Options options, string button)
        {
            field<Button>(options, button).PerformClick();
        }

        static void select(Options options, int feed)
        {
            CheckedListBox list = field<CheckedListBox>(options, "listfeeds");
            list.SelectedIndex = feed;
            // The selection is set first, so the raised Click sees the chosen feed, as after a
            // user's click.
            raise(list, "OnClick", EventArgs.Empty);
        }

        static List<string> categories(Options options, bool isChecked)
        {
            // The category list is read only after feedDownloader stops and the messages still
            // queued are handled.
            waitFor(delegate { return !field<BackgroundWorker>(options, "feedDownloader").IsBusy; });
            Application.DoEvents();
            CheckedListBox box = field<CheckedListBox>(options, "categoryiesBox");
            List<string> items = new List<string>();
            // Returns the checked or the unchecked entries, in list order.
            for (int i = 0; i < box.Items.Count; i++)
                if (box.GetItemChecked(i) == isChecked)
                    items.Add(box.Items[i].ToString());
            return items;
        }

        [Test]
        public void addsAnAddressOnlyWhenItIsAFeedNotListedYet()
        {
            Main main = start();
            AppSettings my = field<AppSettings>(main, "my");
            Options options = open(main);
            TextBox texturl = field<TextBox>(options, "texturl");
            CheckedListBox list = field<CheckedListBox>(options, "listfeeds");

            // page.html downloads but holds no feed, so the check ends with the box of text 16 and
            // adds nothing.
            texturl.Text = url("page.html");
            click(options, "addButton");
            // typing during the check leaves Add off: a second check can't start while one runs
            texturl.Text = url("page.htm");
            click(options, "addButton");
            waitFor(delegate { return boxes.Count == 1; });
            Assert.AreEqual(my.GetText(16), boxes[0]);
            Assert.AreEqual(0, list.Items.Count);

            texturl.Text = url("atom.xml");
            click(options, "addButton");
            // A feed that passes the check is added checked; the wait covers its download.
            waitFor(delegate { return list.Items.Count == 1; });
            texturl.Text = url("rdf.xml");
            click(options, "addButton");
            waitFor(delegate { return list.Items.Count == 2; });
            Assert.IsTrue(list.GetItemChecked(1));

            // An address already in the list is refused with text 18 inside the click itself: the
            // request count stays the same, so nothing was downloaded.
            int asked = requests;
            texturl.Text = url("atom.xml");
            click(options, "addButton");
            Assert.AreEqual(my.GetText(18), boxes[1]);
            Assert.AreEqual(asked, requests);
            Assert.AreEqual(2, list.Items.Count);

            // OK saves the feeds and reloads the main window, which lists the two items of
            // atom.xml, then the one of rdf.xml.
            click(options, "okButton");
            waitForNews(main);
            Assert.AreEqual(new string[] { "Bridge closed for repairs", "Concert in the park", "Christmas market opens" }, titles(main));
            Assert.AreEqual("true", new AppSettings(null).settings.Tables["feed"].Rows[1]["actived"]);
        }

        [Test]
        public void enterAddsTheAddressUncheckedWithoutDownloadingIt()
        {
            Options options = open(start());
            TextBox texturl = field<TextBox>(options, "texturl");
            CheckedListBox list = field<CheckedListBox>(options, "listfeeds");
            int asked = requests;

            texturl.Text = url("rss.xml");
            // Enter adds the typed address at once, unchecked, without any request to the server.
            raise(texturl, "OnKeyPress", new KeyPressEventArgs('\r'));
            Assert.AreEqual(url("rss.xml"), list.Items[0]);
            Assert.IsFalse(list.GetItemChecked(0));
            Assert.AreEqual(asked, requests);
        }

        [Test]
        public void aDeletedOrDisabledFeedLosesItsNewsOnOk()
        {
            storeFeeds("rss.xml", "true", "atom.xml", "true", "rdf.xml", "true");
            Main main = start();
            Options options = open(main);

            // Deleting rss.xml moves atom.xml to index 0, which is then unchecked. After OK only
            // rdf.xml's item is listed, and the file keeps atom.xml as inactive with rdf.xml
            // second.
            select(options, 0);
            click(options, "deleteButton");
            click(options, "categoryiesButton"); // no feed is selected any more
            field<CheckedListBox>(options, "listfeeds").SetItemChecked(0, false);
            click(options, "okButton");
            waitForNews(main);

            Assert.AreEqual(new string[] { "Christmas market opens" }, titles(main));
            DataTable feed = new AppSettings(null).settings.Tables["feed"];
            Assert.AreEqual(2, feed.Rows.Count);
            Assert.AreEqual("false", feed.Rows[0]["actived"]);
            Assert.AreEqual(url("rdf.xml"), feed.Rows[1]["url"]);
        }

        [Test]
        public void theCheckedCategoriesOfAFeedAreSavedAndFilterItsNews()
        {
            storeFeeds("rss.xml", "true", "rdf.xml", "true");
            Main main = start();
            Options options = open(main);
            // With no saved categories, all four categories of rss.xml are listed checked, and the
            // label shows the feed's own title.
            select(options, 0);
            click(options, "categoryiesButton");
            Assert.AreEqual(new string[] { "Weather", "Sport", "Culture", "Town" }, categories(options, true));
            Assert.AreEqual("Sample RSS news", field<Label>(options, "feedCateryiesName").Text);

            // Unchecking Weather and pressing OK saves the three checked names in a column named
            // after the feed's address, and Rain expected on Monday leaves the list.
            field<CheckedListBox>(options, "categoryiesBox").SetItemChecked(0, false);
            click(options, "okButton");
            waitForNews(main);
            Assert.AreEqual(new string[] { "Local team wins the cup", "New library opens á la carte", "Christmas market opens" }, titles(main));
            DataTable saved = new AppSettings(null).settings.Tables["category"];
            Assert.AreEqual(new object[] { "Sport", "Culture", "Town" }, new object[] { saved.Rows[0][url("rss.xml")], saved.Rows[1][url("rss.xml")], saved.Rows[2][url("rss.xml")] });

            // saved ones come first; leaving the tab saves the selection
            options = open(main);
            select(options, 0);
            click(options, "categoryiesButton");
            Assert.AreEqual(new string[] { "Sport", "Culture", "Town" }, categories(options, true));
            Assert.AreEqual(new string[] { "Weather" }, categories(options, false));
            // Index 3 is Weather, listed last as unsaved. With all four checked, leaving the tab
            // is expected to remove the feed's column, and a feed with no column keeps all its
            // items.
            field<CheckedListBox>(options, "categoryiesBox").SetItemChecked(3, true);
            TabControl tabs = field<TabControl>(options, "tabs");
            tabs.SelectedIndex = 0;
            raise(tabs, "OnClick", EventArgs.Empty);
            Assert.IsFalse(new AppSettings(null).settings.Tables["category"].Columns.Contains(url("rss.xml")));

            // For rdf.xml no entry is left unchecked, and the notice shows text 21.
            select(options, 1);
            click(options, "categoryiesButton");
            Assert.AreEqual(0, categories(options, false).Count);
            Assert.AreEqual(field<AppSettings>(main, "my").GetText(21), field<Label>(options, "noCategoryNotice").Text);
        }

        [Test]
        public void generalOptionsAreStoredAndReadBack()
        {
            Main main = start();
            NotifyIcon tray = field<NotifyIcon>(main, "trayIcon");
            Assert.IsTrue(tray.Visible);
            Options options = open(main);
            // OK hides the tray icon at once, before any file is read.
            field<CheckBox>(options, "checkTrayIcon").Checked = false;
            field<CheckBox>(options, "checkHideOnStart").Checked = true;
            field<CheckBox>(options, "checkDownloadError").Checked = true;
            click(options, "okButton");
            Assert.IsFalse(tray.Visible);

            AppSettings stored = new AppSettings(null);
            // A checked download-error box is saved as showDownloadError false; showNewsNotify,
            // never set by the test, is saved as false too.
            Assert.AreEqual("false", stored.settingsRead("showTrayIcon"));
            Assert.AreEqual("false", stored.settingsRead("showNewsNotify"));
            Assert.AreEqual("true", stored.settingsRead("hideOnStart"));
            Assert.AreEqual("false", stored.settingsRead("showDownloadError"));

            options = open(main);
            // A new Options reads the same four values back into its boxes.
            Assert.IsFalse(field<CheckBox>(options, "checkTrayIcon").Checked);
            Assert.IsFalse(field<CheckBox>(options, "checkNewsNotify").Checked);
            Assert.IsTrue(field<CheckBox>(options, "checkHideOnStart").Checked);
            Assert.IsTrue(field<CheckBox>(options, "checkDownloadError").Checked);
        }

        [Test]
        public void aboutShowsTheVersionAndOpensTheHomePage()
        {
            Options options = open(start());
            // The label shows the assembly version that AssemblyVersion sets.
            Assert.AreEqual("1.0.0.0", field<Label>(options, "verRegistred").Text);

            LinkLabel link = field<LinkLabel>(options, "linkLabel1");
            // The click runs xdg-open from PATH, and the log then holds the home page address.
            raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
            waitFor(delegate { return File.ReadAllText(browserLog) != ""; });
            Assert.AreEqual("http://feedviewer.example/\n", File.ReadAllText(browserLog));
        }

        [Test]
        public void cancelClosesWithoutSavingAndExitQuits()
        {
            Main main = start();
            Options options = open(main);
            TextBox texturl = field<TextBox>(options, "texturl");
            texturl.Text = url("rss.xml");
            raise(texturl, "OnKeyPress", new KeyPressEventArgs('\r'));
            // Cancel disposes the window. canWrite stays false, as on a fresh store, so the feed
            // added with Enter was never saved.
            click(options, "cancelButton");
            Assert.IsTrue(options.IsDisposed);
            Assert.IsFalse(new AppSettings(null).canWrite());

            // Exit's Application.Exit disposes the main window too; options_Click isn't involved
            // here, so its Environment.Exit never runs.
            click(open(main), "exitButon");
            Assert.IsTrue(main.IsDisposed);
        }
    }
}
