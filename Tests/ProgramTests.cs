/*
 * Drives the Windows Forms screens as a user would. Each test writes any seed data into its fresh
 * folder through the MadClass.MadData classes and then opens either a MainForm on a tab chosen by
 * its caption or a DagForm. It finds controls by their designer names, sets values, presses
 * buttons, and afterwards reloads the data classes from the folder to check what was written.
 * Forms are shown before use and disposed by using blocks. Names like button4 or listView1 tie
 * these tests to the form layouts, so renaming a control breaks them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MadPlan.Properties;
using Xunit;
using static MadClass.MadData;
using Day = MadClass.MadData.Day;

namespace MadPlan.Tests
{
    /// <summary>What a user does, done through Program, MainForm and DagForm's controls.</summary>
    public class ProgramTests : DataTest
    {
        private static T Find<T>(Form form, string name) where T : Control
        {
            // The search includes nested containers, and Single throws unless exactly one control
            // has that name, so a missing or duplicated name fails the test at once.
            return (T)form.Controls.Find(name, true).Single();
        }

        private static void Click(Form form, string name)
        {
            // PerformClick raises Click only when the button can be selected, meaning visible and
            // enabled, so the form must already be shown.
            Find<Button>(form, name).PerformClick();
        }

        private static MainForm OpenMain(string tab)
        {
            var form = new MainForm();
            form.Show();
            var tabs = Find<TabControl>(form, "tabControl1");
            // The tab page is picked by its caption text, and Single throws if no page or more
            // than one page has that text.
            tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(p => p.Text == tab);
            return form;
        }

        private void SaveTags(params string[] navne)
        {
            var tags = new MadTag(Sti);
            foreach (var navn in navne)
                tags.MadTags.Add(new TagClass { Key = tags.GetMaxTag(), TagStr = navn });
            tags.Save();
        }

        private static ListViewItem FirstDay(ListView dage, DayOfWeek dag)
        {
            // Each row's Tag holds a DateTime. First returns the earliest row for that weekday and
            // throws if there is none.
            return dage.Items.Cast<ListViewItem>().First(i => ((DateTime)i.Tag).DayOfWeek == dag);
        }

        [Fact]
        public void NewVersion_is_false_without_a_newer_version_at_the_update_location()
        {
            // The version file holds the running program's own version, which is not newer, so the
            // result must be false. A folder that doesn't exist must also give false rather than
            // throw.
            File.WriteAllText(Sti + "MadPlan.version", Application.ProductVersion);
            Settings.Default["OpdateringsSti"] = Sti;
            Assert.False(Program.NewVersion());
            Settings.Default["OpdateringsSti"] = Sti + "findes-ikke";
            Assert.False(Program.NewVersion());
        }

        [Fact]
        public void A_dish_set_on_a_date_is_in_the_month_file()
        {
            var retter = new MadRetter(Sti);
            retter.Madretter.Add(new MadRet { Navn = "Frikadeller" });
            retter.Save();
            using (var form = OpenMain("Madplan"))
            {
                var retlb = Find<ListBox>(form, "listBox1");
                retlb.SelectedIndex = 0;
                Click(form, "button4");
                // GetMonth takes a zero-based index, hence Month - 1 for the current month. With
                // no day selected, pressing button4 must write no date to this month's file.
                Assert.Empty(new MadListe(Sti, GetMonth(DateTime.Now.Month - 1), DateTime.Now.Year).Datoer);

                var dage = Find<ListView>(form, "listView1");
                // Row 1 is expected to be day 2 of the current month, as the file check after the
                // using block shows. The dish appears in that row's third column.
                dage.Items[1].Selected = true;
                retlb.SelectedIndex = 0;
                Click(form, "button4");
                Assert.Equal("Frikadeller", dage.Items[1].SubItems[2].Text);
            }
            var dato = Assert.Single(new MadListe(Sti, GetMonth(DateTime.Now.Month - 1), DateTime.Now.Year).Datoer);
            Assert.Equal(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 2), dato.Dato);
            Assert.Equal("Frikadeller", dato.Ret);
        }

        [Fact]
        public void Stepping_twelve_months_turns_the_year()
        {
            using (var form = OpenMain("Madplan"))
            {
                var dansk = new CultureInfo("da-DK");
                for (var i = 0; i < 12; i++)
                    Click(form, "button2");
                Assert.Equal(DateTime.Now.AddYears(1).ToString("MMMM yyyy", dansk), Find<Label>(form, "label1").Text);
                for (var i = 0; i < 13; i++)
                    Click(form, "button1");
                Assert.Equal(DateTime.Now.AddMonths(-1).ToString("MMMM yyyy", dansk), Find<Label>(form, "label1").Text);
            }
        }

        [Fact]
        public void A_tag_moved_to_a_day_in_DagForm_is_in_that_days_file()
        {
            SaveTags("Fisk", "Kød");
            using (var form = new DagForm())
            {
                form.Show();
                // Pressing button11 before a day and a tag are chosen must not create a file for
                // Day.dNull.
                Click(form, "button11");
                Assert.False(File.Exists(Sti + "DagTagdNull.xml"));
                // Row 4 of listView1 is expected to be the day saved as Day.dFredag, and row 1 of
                // fralv is Kød, which SaveTags gave key 2.
                Find<ListView>(form, "listView1").Items[4].Selected = true;
                Find<ListView>(form, "fralv").Items[1].Selected = true;
                Click(form, "button9");
                Assert.Equal("Kød", Find<ListView>(form, "listView1").Items[4].SubItems[1].Text);
            }
            // The day's file stores tag keys, not names.
            Assert.Equal(new[] { 2 }, new DagTag(Sti, Day.dFredag).Tags);
            Assert.True(File.Exists(Sti + "DagTagdFredag.xml"));
        }

        [Fact]
        public void A_tag_added_is_in_MadTag_xml_with_the_next_key()
        {
            using (var form = OpenMain("Nøgler"))
            {
                var navn = Find<TextBox>(form, "textBox1");
                // The blank entry " " must be rejected, so Kød gets key 2 rather than 3.
                foreach (var tekst in new[] { "Fisk", " ", "Kød" })
                {
                    navn.Text = tekst;
                    Click(form, "button5");
                }
            }
            var tags = new MadTag(Sti).MadTags;
            Assert.Equal(new[] { 1, 2 }, tags.Select(t => t.Key));
            Assert.Equal(new[] { "Fisk", "Kød" }, tags.Select(t => t.TagStr));
        }

        [Fact]
        public void An_ingredient_added_is_in_Ingred_xml_with_the_next_key()
        {
            using (var form = OpenMain("Ingredienser"))
            {
                // An empty name must be ignored, leaving Mel at key 1 and Løg at key 2 with its
                // note from textBox3.
                foreach (var tekst in new[] { "Mel", "", "Løg" })
                {
                    Find<TextBox>(form, "textBox2").Text = tekst;
                    Find<TextBox>(form, "textBox3").Text = "note " + tekst;
                    Click(form, "button8");
                }
            }
            var ingreds = new Ingred(Sti).Ingreds;
            Assert.Equal(new[] { 1, 2 }, ingreds.Select(i => i.Key));
            Assert.Equal(new[] { "Løg", "note Løg" }, new[] { ingreds[1].Ingred, ingreds[1].Notat });
        }

        [Fact]
        public void A_dish_with_a_tag_and_an_ingredient_is_saved_and_loads_back()
        {
            SaveTags("Fisk", "Pasta");
            var ingred = new Ingred(Sti);
            // Key 4 is set by hand, so the saved dish must carry the ingredient's own key, not its
            // position in the list.
            ingred.Ingreds.Add(new IngredClass { Key = 4, Ingred = "Mel", Notat = "" });
            ingred.Save();
            using (var form = OpenMain("Retter"))
            {
                Find<TextBox>(form, "textBox4").Text = "Lasagne";
                Find<TextBox>(form, "textBox5").Text = "http://opskrift";
                Find<TextBox>(form, "textBox6").Text = "Bages";
                // Item 1 is Pasta, key 2 from SaveTags, and comboBox1 index 0 is the only
                // ingredient, Mel.
                Find<CheckedListBox>(form, "checkedListBox1").SetItemChecked(1, true);
                Find<ComboBox>(form, "comboBox1").SelectedIndex = 0;
                Find<TextBox>(form, "textBox7").Text = "500";
                Find<ComboBox>(form, "comboBox2").SelectedItem = "g";
                Click(form, "button11");
                Click(form, "button13");
                Assert.Equal("Pasta", Find<ListView>(form, "listView4").Items[0].SubItems[1].Text);
            }
            var ret = Assert.Single(new MadRetter(Sti).Madretter);
            Assert.Equal(new[] { "Lasagne", "http://opskrift", "Bages" }, new[] { ret.Navn, ret.Link, ret.Beskrivelse });
            Assert.Equal(new[] { 2 }, ret.Tags);
            var mi = Assert.Single(ret.Ingred);
            // The amount and unit are kept as the strings "500" and "g".
            Assert.Equal(new object[] { 4, "500", "g" }, new object[] { mi.Key, mi.Antal, mi.Type });
        }

        [Fact]
        public void A_day_with_tags_offers_only_dishes_with_one_of_them()
        {
            SaveTags("Fisk", "Kød");
            var retter = new MadRetter(Sti);
            retter.Madretter.Add(new MadRet { Navn = "Laks", Tags = { 1 } });
            retter.Madretter.Add(new MadRet { Navn = "Bøf", Tags = { 2 } });
            retter.Save();
            var fredag = new DagTag(Sti, Day.dFredag);
            // Only Friday gets tag 1, which is Fisk, and Monday has no day file at all.
            fredag.Tags.Add(1);
            fredag.Save();
            using (var form = OpenMain("Madplan"))
            {
                var dage = Find<ListView>(form, "listView1");
                var retlb = Find<ListBox>(form, "listBox1");
                FirstDay(dage, DayOfWeek.Friday).Selected = true;
                // On Friday only Laks, tagged Fisk, is offered. A day without tags offers every
                // dish in saved order.
                Assert.Equal(new[] { "Laks" }, retlb.Items.Cast<MadRet>().Select(r => r.Navn));
                FirstDay(dage, DayOfWeek.Monday).Selected = true;
                Assert.Equal(new[] { "Laks", "Bøf" }, retlb.Items.Cast<MadRet>().Select(r => r.Navn));
            }
        }
    }
}
