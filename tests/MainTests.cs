/*
 * Drives the main window against the local feed server. Each test stores feeds, starts Main, waits
 * for its download and checks the listed titles, the status text, item colours, the message boxes
 * the timer closed, and what reached the settings file or the browser log.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;

namespace Feed_Viewer.Tests
{
    [TestFixture]
    public class MainTests : FeedViewerTest
    {
        [Test]
        public void listsTheNewsOfActiveFeedsAndGoesOnPastBrokenOnes()
        {
            // Pairs of file and active flag. The three working feeds give their titles in feed
            // order: rss.xml, then atom.xml, then rdf.xml.
            storeFeeds("rss.xml", "true", "missing.xml", "true", "page.html", "true", "atom.xml", "true", "rdf.xml", "true", "gone.xml", "false");
            Main main = start();
            AppSettings my = field<AppSettings>(main, "my");

            Assert.AreEqual(new string[] { "Rain expected on Monday", "Local team wins the cup", "New library opens á la carte",
                "Bridge closed for repairs", "Concert in the park", "Christmas market opens" }, titles(main));
            Assert.AreEqual(my.GetText(1), field<Label>(main, "status").Text);
            // missing.xml can't be downloaded and page.html is no feed; gone.xml is disabled
            Assert.AreEqual(new string[] { my.GetText(5), my.GetText(24) }, boxes);

            // With download errors switched off, the reload clears the list, lists the same six
            // titles again and opens no new box.
            my.settingsStore("showDownloadError", "false");
            main.initializeFeeds();
            waitForNews(main);
            Assert.AreEqual(6, titles(main).Count);
            Assert.AreEqual(2, boxes.Count);
        }

        [Test]
        public void listsOnlyTheSavedCategoriesAndDrawsVisitedNewsGrey()
        {
            AppSettings my = storeFeeds("rss.xml", "true", "atom.xml", "true");
            // A category column named after a feed's address keeps only that feed's items with a
            // category in its rows. Rain expected on Monday drops out of rss.xml, while atom.xml
            // has no column and keeps both items.
            my.settings.Tables["category"].Columns.Add(url("rss.xml"));
            my.settings.Tables["category"].Rows.Add("Sport");
            my.settings.Tables["category"].Rows.Add("Town");
            // Stored before start, so the new window's settings already hold it; the assertion
            // expects it to be the link of Bridge closed for repairs, at index 2.
            my.markAsVisited("http://127.0.0.1:8000/atom/bridge.html");
            Main main = start();

            Assert.AreEqual(new string[] { "Local team wins the cup", "New library opens á la carte",
                "Bridge closed for repairs", "Concert in the park" }, titles(main));
            ListView list = field<ListView>(main, "newsList");
            Assert.AreEqual(Color.Gray, list.Items[2].ForeColor);
            Assert.AreNotEqual(Color.Gray, list.Items[3].ForeColor);
        }

        [Test]
        public void tellsWhenThereIsNoFeedOrNoNews()
        {
            Main main = start();
            AppSettings my = field<AppSettings>(main, "my");
            Assert.AreEqual(my.GetText(3), field<Label>(main, "status").Text);
            Assert.AreEqual(my.GetText(4), field<TextBox>(main, "newsText").Text);

            // The rows go into the window's own AppSettings, which initializeFeeds reads, so no
            // save is needed. The only category, Nothing, matches no item, which leads to the
            // no-news status.
            my.settings.Tables["feed"].Rows.Add(url("rss.xml"), "true");
            my.settings.Tables["category"].Columns.Add(url("rss.xml"));
            my.settings.Tables["category"].Rows.Add("Nothing");
            main.initializeFeeds();
            waitForNews(main);
            Assert.AreEqual(my.GetText(6), field<Label>(main, "status").Text);
        }

        [Test]
        public void erasesTheNewsOfDeletedFeeds()
        {
            storeFeeds("rss.xml", "true", "atom.xml", "true");
            Main main = start();
            // Items stay only when their feed address is in the array, so the full address from
            // url is needed; the items of rss.xml go.
            main.eraseDeletedFeedsItems(new string[] { url("atom.xml") });
            Assert.AreEqual(new string[] { "Bridge closed for repairs", "Concert in the park" }, titles(main));
        }

        [Test]
        public void openingANewsItemShowsItInTheBrowserAndRecordsItAsVisited()
        {
            storeFeeds("rss.xml", "true");
            Main main = start();
            ListView list = field<ListView>(main, "newsList");

            // Selecting raises SelectedIndexChanged, which shows the item's text. The double click
            // runs xdg-open from PATH; that program writes to the log in its own process, hence
            // the wait.
            list.Items[0].Selected = true;
            Assert.AreEqual("Clouds come from the west.\nTake an umbrella.", field<TextBox>(main, "newsText").Text);
            raise(list, "OnDoubleClick", EventArgs.Empty);
            waitFor(delegate { return File.ReadAllText(browserLog) != ""; });

            Assert.AreEqual("http://127.0.0.1:8000/rss/rain.html\n", File.ReadAllText(browserLog));
            Assert.AreEqual(Color.Gray, list.Items[0].ForeColor);
            // A new instance reads the file, so this shows that markAsVisited saved the link.
            Assert.AreEqual("http://127.0.0.1:8000/rss/rain.html", new AppSettings(null).settings.Tables["visited"].Rows[0]["link"]);
        }

        [Test]
        public void aBrowserThatCannotStartIsReported()
        {
            Main main = start();
            string path = Environment.GetEnvironmentVariable("PATH");
            // With no xdg-open to find, Process.Start throws and error shows a box titled with the
            // window's text; this path runs only off Win32NT. The finally block restores PATH for
            // later tests.
            Environment.SetEnvironmentVariable("PATH", "/nonexistent");
            try
            {
                main.openFeedWindow("http://feed.test/");
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
            Assert.AreEqual(new string[] { main.Text }, boxes);
        }

        [Test]
        public void startsHiddenWithoutTrayIconWhenSoStored()
        {
            // Without feeds no download runs and start returns at once; main_Shown then hides the
            // window.
            AppSettings my = storeFeeds();
            my.settingsStore("showTrayIcon", "false");
            my.settingsStore("hideOnStart", "true");
            Main main = start();

            Assert.IsFalse(main.Visible);
            Assert.IsFalse(field<NotifyIcon>(main, "trayIcon").Visible);
            field<ToolStripMenuItem>(main, "activateMenuItem").PerformClick();
            Assert.IsTrue(main.Visible);
        }
    }
}
