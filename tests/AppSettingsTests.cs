/*
 * Checks AppSettings against its saved file: each test builds instances with no window, stores or
 * changes values, then reads them back through a second instance, so only what reached the file
 * counts. The base class deletes the settings file before every test, so each one starts from an
 * empty store.
 */
using System;
using System.Data;
using NUnit.Framework;

namespace Feed_Viewer.Tests
{
    [TestFixture]
    public class AppSettingsTests : FeedViewerTest
    {
        [Test]
        public void aStoredValueIsReadBackByANewInstance()
        {
            AppSettings my = new AppSettings(null);
            // A fresh store reports canWrite false. Storing the same key twice leaves one options
            // row holding the last value, and a key never stored reads as an empty string.
            Assert.IsFalse(my.canWrite());
            my.settingsStore("hideOnStart", "true");
            my.settingsStore("hideOnStart", "false");
            Assert.IsTrue(my.canWrite());

            AppSettings again = new AppSettings(null);
            Assert.AreEqual("false", again.settingsRead("hideOnStart"));
            Assert.AreEqual(1, again.settings.Tables["options"].Rows.Count);
            Assert.AreEqual("", again.settingsRead("showTrayIcon"));
        }

        [Test]
        public void oldAndUndatedVisitedRowsArePurgedAtStart()
        {
            AppSettings my = new AppSettings(null);
            // a day above 12 comes first: read in another format, it used to end the purge there
            my.settings.Tables["visited"].Rows.Add("old", "28-1-2020");
            my.settings.Tables["visited"].Rows.Add("undated", "");
            my.markAsVisited("recent");

            DataTable visited = new AppSettings(null).settings.Tables["visited"];
            Assert.AreEqual(1, visited.Rows.Count);
            Assert.AreEqual("recent", visited.Rows[0]["link"]);
        }

        [Test]
        public void aTextIdOutOfRangeGivesNA()
        {
            AppSettings my = new AppSettings(null);
            // GetText(24) is a valid id in the other tests; 25 and -1 lie outside the table and
            // give N/A.
            Assert.AreEqual("N/A", my.GetText(25));
            Assert.AreEqual("N/A", my.GetText(-1));
        }

        [Test]
        public void htmlBecomesPlainText()
        {
            AppSettings my = new AppSettings(null);
            // Expected: the CDATA wrapper and all tags drop out, the paragraph break and br each
            // become a newline, &#233; becomes é and &nbsp; a no-break space.
            Assert.AreEqual("Caf\u00e9\none\ntwo\u00a0x", my.htmlToText("<![CDATA[<p>Caf&#233;</p><p>one<br>two&nbsp;<b>x</b>]]>"));
        }

        [Test]
        public void aTamperedGuidIsRequestedAgain()
        {
            AppSettings my = new AppSettings(null);
            Assert.AreEqual("request", my.readGUID());
            my.storeGUID("1234");
            Assert.AreEqual("1234", new AppSettings(null).readGUID());

            string stored = my.settingsRead("guid");
            // Changing the first four characters of the stored value to 1235 makes readGUID answer
            // request again, as it does before any GUID is stored.
            my.settingsStore("guid", "1235" + stored.Substring(4));
            Assert.AreEqual("request", my.readGUID());
        }

        [Test]
        public void onlyDigitsAreNumeric()
        {
            AppSettings my = new AppSettings(null);
            // Only plain digits pass; a minus sign or a decimal point makes the value non-numeric.
            Assert.IsTrue(my.isNumeric("2026"));
            Assert.IsFalse(my.isNumeric("-1"));
            Assert.IsFalse(my.isNumeric("1.5"));
        }
    }
}
