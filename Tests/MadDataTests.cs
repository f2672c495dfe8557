/*
 * Checks the MadClass.MadData classes against real files. Each test derives from DataTest, which
 * makes a fresh folder under the temp path, points Program.datapath at it, and deletes it
 * afterwards. Tests build MadListe, MadTag and Ingred objects on that folder, save data or write
 * XML by hand, and then construct new instances on the same folder to see what loads back.
 * Parallel test runs are turned off, so no two tests repoint the shared static Program.datapath at
 * once.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using MadPlan;
using Xunit;
using static MadClass.MadData;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MadPlan.Tests
{
    /// <summary>Each test gets an empty data folder, which Program.datapath points at.</summary>
    public abstract class DataTest : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each instance gets its own folder.
        /// The trailing separator lets tests build paths by plain concatenation, such as Sti +
        /// "MadListe2024mMarts.xml".
        /// </summary>
        protected readonly string Sti = Path.Combine(Path.GetTempPath(), "madplan-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        protected DataTest()
        {
            Directory.CreateDirectory(Sti);
            // xUnit constructs a new instance for each test, so this repoints the static path
            // before every test body.
            Program.datapath = Sti;
        }

        public void Dispose()
        {
            // The recursive delete removes every file the test wrote. It runs whether the test
            // passed or failed, because xUnit disposes the instance either way.
            Directory.Delete(Sti, true);
        }
    }

    public class MadDataTests : DataTest
    {
        [Fact]
        public void MadListe_saves_to_its_month_file_and_loads_back()
        {
            var liste = new MadListe(Sti, Month.mMarts, 2024);
            liste.Datoer.Add(new MadDato { Dato = new DateTime(2024, 3, 5), Ret = "Suppe <varm> & brød" });
            liste.Save();

            // The test expects the name to join "MadListe", the year and the Month member's name:
            // 2024 and Month.mMarts give MadListe2024mMarts.xml.
            Assert.True(File.Exists(Sti + "MadListe2024mMarts.xml"));
            var igen = new MadListe(Sti, Month.mMarts, 2024);
            Assert.Equal(Month.mMarts, igen.Maaned);
            var dato = Assert.Single(igen.Datoer);
            Assert.Equal(new DateTime(2024, 3, 5), dato.Dato);
            // The dish text holds <, > and &, so this checks that such characters survive a save
            // and load unchanged.
            Assert.Equal("Suppe <varm> & brød", dato.Ret);
            // A month with no file loads as an empty list, not an error.
            Assert.Empty(new MadListe(Sti, Month.mApril, 2024).Datoer);

            var kultur = Thread.CurrentThread.CurrentCulture;
            try
            {
                // The date is saved under da-DK and read under en-US. Day 25 can't be read as a
                // month, so a culture-dependent date format would fail here instead of passing by
                // luck.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("da-DK");
                igen.Datoer[0].Dato = new DateTime(2024, 3, 25);
                igen.Save();
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                Assert.Equal(new DateTime(2024, 3, 25), new MadListe(Sti, Month.mMarts, 2024).Datoer[0].Dato);
            }
            finally
            {
                // Restores the thread's culture so later tests on the same thread aren't affected.
                Thread.CurrentThread.CurrentCulture = kultur;
            }
        }

        [Fact]
        public void GetMaxTag_is_one_above_the_highest_key_and_one_when_empty()
        {
            var tags = new MadTag(Sti);
            var ingred = new Ingred(Sti);
            // With no entries both return 1, the first key.
            Assert.Equal(1, tags.GetMaxTag());
            Assert.Equal(1, ingred.GetMaxTag());
            foreach (var key in new[] { 3, 7, 5 })
            {
                tags.MadTags.Add(new TagClass { Key = key, TagStr = "t" + key });
                ingred.Ingreds.Add(new IngredClass { Key = key, Ingred = "i" + key });
            }
            // Keys 3, 7 and 5 added out of order give 8, so the result is the highest key plus
            // one, not the count plus one, which would be 4.
            Assert.Equal(8, tags.GetMaxTag());
            Assert.Equal(8, ingred.GetMaxTag());
        }

        [Fact]
        public void KeytoStr_of_an_unknown_key_is_empty_and_KeytoIngred_null()
        {
            var tags = new MadTag(Sti);
            tags.MadTags.Add(new TagClass { Key = 2, TagStr = "Fisk" });
            var ingred = new Ingred(Sti);
            ingred.Ingreds.Add(new IngredClass { Key = 2, Ingred = "Laks" });

            Assert.Equal("Fisk", tags.KeytoStr(2));
            // An unknown key gives an empty string from KeytoStr, while KeytoIngred returns null.
            Assert.Equal("", tags.KeytoStr(9));
            Assert.Equal("Laks", ingred.KeytoStr(2));
            Assert.Equal("", ingred.KeytoStr(9));
            Assert.Equal("Laks", ingred.KeytoIngred(2).Ingred);
            Assert.Null(ingred.KeytoIngred(9));
        }

        [Fact]
        public void GetMonth_takes_a_zero_based_index()
        {
            Assert.Equal(Month.mJan, GetMonth(0));
            Assert.Equal(Month.mDecember, GetMonth(11));
            // Index 12 is past the last month and gives mNull.
            Assert.Equal(Month.mNull, GetMonth(12));
        }

        [Fact]
        public void Load_skips_a_bad_entry_of_Ingred_and_MadTag()
        {
            // The TAG with Key "x" isn't a number and the next one has no Key at all. Both must be
            // skipped while Fisk and Kød, on either side of them, still load in order.
            File.WriteAllText(Sti + MadTagFilNavn,
                "<TAGS><TAG Key=\"1\">Fisk</TAG><TAG Key=\"x\">Slet</TAG><TAG>Ingen</TAG><TAG Key=\"4\">Kød</TAG></TAGS>");
            // The second INGRED has no NOTAT element, and the test expects that whole entry
            // dropped, leaving only key 2.
            File.WriteAllText(Sti + IngredFilNavn,
                "<INGREDS><INGRED Key=\"2\"><ING>Mel</ING><NOTAT>hvede</NOTAT></INGRED><INGRED Key=\"3\"><ING>Salt</ING></INGRED></INGREDS>");

            Assert.Equal(new[] { "Fisk", "Kød" }, new MadTag(Sti).MadTags.Select(t => t.TagStr));
            var ingred = Assert.Single(new Ingred(Sti).Ingreds);
            Assert.Equal(2, ingred.Key);
            Assert.Equal("hvede", ingred.Notat);
        }
    }
}
