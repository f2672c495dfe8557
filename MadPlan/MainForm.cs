/*
 * A Windows Forms window that edits a meal plan plus its tags, ingredients and dishes, each on its
 * own tab. The constructor loads four stores from Program.datapath (tags, ingredients, dishes and
 * the current month's plan) and then draws every tab. Each edit handler follows the same order:
 * change the store's in-memory list, call Save, then call the matching Show method to rebuild the
 * views. The Show methods call one another (ShowTags → ShowRetter → ShowTilbudt, and ShowIngreds →
 * ShowRetIngreds), so one call refreshes everything that depends on the changed data. _retingred
 * is a working copy of the ingredient lines of the dish being edited, and only GemRet writes it
 * back to a dish.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static MadClass.MadData;
using Day = MadClass.MadData.Day;
using System.Windows.Forms;
using System.Drawing;


namespace MadPlan
{
    public class MainForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private TabPage tabPage4;
        private Panel panel1;
        private Button button1;
        private Label label1;
        private Button button2;
        private Button button3;
        private ListView listView1;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private GroupBox groupBox1;
        private ListBox listBox1;
        private Button button4;
        private ListView listView2;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader5;
        private Panel panel2;
        private TextBox textBox1;
        private Button button5;
        private Button button6;
        private Button button7;
        private ListView listView3;
        private ColumnHeader columnHeader6;
        private ColumnHeader columnHeader7;
        private ColumnHeader columnHeader8;
        private Panel panel3;
        private TextBox textBox2;
        private TextBox textBox3;
        private Button button8;
        private Button button9;
        private Button button10;
        private ListView listView4;
        private ColumnHeader columnHeader9;
        private ColumnHeader columnHeader10;
        private Panel panel4;
        private Label label2;
        private TextBox textBox4;
        private Label label3;
        private TextBox textBox5;
        private Label label4;
        private TextBox textBox6;
        private Label label5;
        private CheckedListBox checkedListBox1;
        private Label label6;
        private ListView listView5;
        private ColumnHeader columnHeader11;
        private ColumnHeader columnHeader12;
        private ColumnHeader columnHeader13;
        private ComboBox comboBox1;
        private TextBox textBox7;
        private ComboBox comboBox2;
        private Button button11;
        private Button button12;
        private Button button13;
        private Button button14;
        private Button button15;

        /// <summary>
        /// Culture used to render the month caption, short dates and weekday names in Danish.
        /// </summary>
        private static readonly CultureInfo _dansk = new CultureInfo("da-DK");
        /// <summary>
        /// Indexed by (int)DayOfWeek, which counts Sunday as 0, so the order must start with Sunday
        /// for ShowTilbudt to pick the right day.
        /// </summary>
        private static readonly Day[] _dage = { Day.dSondag, Day.dMandag, Day.dTirsdag, Day.dOnsdag, Day.dTorsdag, Day.dFredag, Day.dLordag };
        /// <summary>
        /// The plan for the month being shown; SkiftMaaned replaces it whenever the month changes.
        /// </summary>
        private MadListe _liste;
        /// <summary>
        /// The year is kept here because ShowMonth needs it to build dates and SkiftMaaned changes
        /// it when it wraps past January or December.
        /// </summary>
        private int _aar;
        private MadTag _madtag;
        private Ingred _ingred;
        private MadRetter _retter;
        /// <summary>
        /// Scratch list edited by the + and − buttons; a dish's own Ingred list changes only when
        /// GemRet copies this list into it.
        /// </summary>
        private List<MadIngredClass> _retingred = new List<MadIngredClass>();

        public MainForm()
        {
            InitializeComponent();
            _madtag = new MadTag(Program.datapath);
            _ingred = new Ingred(Program.datapath);
            _retter = new MadRetter(Program.datapath);
            _aar = DateTime.Now.Year;
            // The code passes a zero-based month index to GetMonth (March gives 2) and later reads
            // (int)Maaned as a one-based month.
            _liste = new MadListe(Program.datapath, GetMonth(DateTime.Now.Month - 1), DateTime.Now.Year);
            comboBox2.Items.AddRange(IngredAntalType.ToArray());
            // Setting index 0 requires IngredAntalType to have at least one entry, otherwise this
            // line throws.
            comboBox2.SelectedIndex = 0;
            // ShowTags also rebuilds the dishes tab and the offered-dishes list, so these three
            // calls refresh every view.
            ShowMonth();
            ShowTags();
            ShowIngreds();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the four tabs. Both the "Vælg ret" button and a double-click on the dish list are
        /// wired to button4_Click.
        /// </summary>
        private void InitializeComponent()
        {
            tabControl1 = new TabControl();
            tabPage1 = new TabPage();
            tabPage2 = new TabPage();
            tabPage3 = new TabPage();
            tabPage4 = new TabPage();
            panel1 = new Panel();
            button1 = new Button();
            label1 = new Label();
            button2 = new Button();
            button3 = new Button();
            listView1 = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            columnHeader3 = new ColumnHeader();
            groupBox1 = new GroupBox();
            listBox1 = new ListBox();
            button4 = new Button();
            listView2 = new ListView();
            columnHeader4 = new ColumnHeader();
            columnHeader5 = new ColumnHeader();
            panel2 = new Panel();
            textBox1 = new TextBox();
            button5 = new Button();
            button6 = new Button();
            button7 = new Button();
            listView3 = new ListView();
            columnHeader6 = new ColumnHeader();
            columnHeader7 = new ColumnHeader();
            columnHeader8 = new ColumnHeader();
            panel3 = new Panel();
            textBox2 = new TextBox();
            textBox3 = new TextBox();
            button8 = new Button();
            button9 = new Button();
            button10 = new Button();
            listView4 = new ListView();
            columnHeader9 = new ColumnHeader();
            columnHeader10 = new ColumnHeader();
            panel4 = new Panel();
            label2 = new Label();
            textBox4 = new TextBox();
            label3 = new Label();
            textBox5 = new TextBox();
            label4 = new Label();
            textBox6 = new TextBox();
            label5 = new Label();
            checkedListBox1 = new CheckedListBox();
            label6 = new Label();
            listView5 = new ListView();
            columnHeader11 = new ColumnHeader();
            columnHeader12 = new ColumnHeader();
            columnHeader13 = new ColumnHeader();
            comboBox1 = new ComboBox();
            textBox7 = new TextBox();
            comboBox2 = new ComboBox();
            button11 = new Button();
            button12 = new Button();
            button13 = new Button();
            button14 = new Button();
            button15 = new Button();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            tabPage2.SuspendLayout();
            tabPage3.SuspendLayout();
            tabPage4.SuspendLayout();
            panel1.SuspendLayout();
            groupBox1.SuspendLayout();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            panel4.SuspendLayout();
            SuspendLayout();
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage2);
            tabControl1.Controls.Add(tabPage3);
            tabControl1.Controls.Add(tabPage4);
            tabControl1.Dock = DockStyle.Fill;
            tabControl1.Name = "tabControl1";
            tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(listView1);
            tabPage1.Controls.Add(groupBox1);
            tabPage1.Controls.Add(panel1);
            tabPage1.Name = "tabPage1";
            tabPage1.Text = "Madplan";
            // 
            // panel1
            // 
            panel1.Controls.Add(button1);
            panel1.Controls.Add(label1);
            panel1.Controls.Add(button2);
            panel1.Controls.Add(button3);
            panel1.Dock = DockStyle.Top;
            panel1.Name = "panel1";
            panel1.Size = new Size(632, 31);
            // 
            // button1
            // 
            button1.Location = new Point(3, 4);
            button1.Name = "button1";
            button1.Size = new Size(29, 23);
            button1.Text = "<";
            button1.Click += button1_Click;
            // 
            // label1
            // 
            label1.Location = new Point(35, 4);
            label1.Name = "label1";
            label1.Size = new Size(130, 23);
            label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // button2
            // 
            button2.Location = new Point(168, 4);
            button2.Name = "button2";
            button2.Size = new Size(29, 23);
            button2.Text = ">";
            button2.Click += button2_Click;
            // 
            // button3
            // 
            button3.Location = new Point(220, 4);
            button3.Name = "button3";
            button3.Size = new Size(75, 23);
            button3.Text = "Dage...";
            button3.Click += button3_Click;
            // 
            // listView1
            // 
            listView1.Columns.AddRange(new[] { columnHeader1, columnHeader2, columnHeader3 });
            listView1.Dock = DockStyle.Fill;
            listView1.FullRowSelect = true;
            listView1.HideSelection = false;
            listView1.MultiSelect = false;
            listView1.Name = "listView1";
            listView1.View = View.Details;
            listView1.SelectedIndexChanged += listView1_SelectedIndexChanged;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Dato";
            columnHeader1.Width = 90;
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "Dag";
            columnHeader2.Width = 80;
            // 
            // columnHeader3
            // 
            columnHeader3.Text = "Ret";
            columnHeader3.Width = 220;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(listBox1);
            groupBox1.Controls.Add(button4);
            groupBox1.Dock = DockStyle.Right;
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(200, 380);
            groupBox1.Text = "Retter";
            // 
            // listBox1
            // 
            listBox1.DisplayMember = "Navn";
            listBox1.Dock = DockStyle.Fill;
            listBox1.Name = "listBox1";
            listBox1.DoubleClick += button4_Click;
            // 
            // button4
            // 
            button4.Dock = DockStyle.Bottom;
            button4.Name = "button4";
            button4.Text = "Vælg ret";
            button4.Click += button4_Click;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(listView2);
            tabPage2.Controls.Add(panel2);
            tabPage2.Name = "tabPage2";
            tabPage2.Text = "Nøgler";
            // 
            // listView2
            // 
            listView2.Columns.AddRange(new[] { columnHeader4, columnHeader5 });
            listView2.Dock = DockStyle.Fill;
            listView2.FullRowSelect = true;
            listView2.HideSelection = false;
            listView2.MultiSelect = false;
            listView2.Name = "listView2";
            listView2.View = View.Details;
            listView2.SelectedIndexChanged += listView2_SelectedIndexChanged;
            // 
            // columnHeader4
            // 
            columnHeader4.Text = "ID";
            columnHeader4.Width = 30;
            // 
            // columnHeader5
            // 
            columnHeader5.Text = "Nøgle";
            columnHeader5.Width = 250;
            // 
            // panel2
            // 
            panel2.Controls.Add(textBox1);
            panel2.Controls.Add(button5);
            panel2.Controls.Add(button6);
            panel2.Controls.Add(button7);
            panel2.Dock = DockStyle.Bottom;
            panel2.Name = "panel2";
            panel2.Size = new Size(632, 31);
            // 
            // textBox1
            // 
            textBox1.Location = new Point(3, 5);
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(250, 20);
            // 
            // button5
            // 
            button5.Location = new Point(260, 4);
            button5.Name = "button5";
            button5.Text = "Tilføj";
            button5.Click += button5_Click;
            // 
            // button6
            // 
            button6.Location = new Point(340, 4);
            button6.Name = "button6";
            button6.Text = "Ret";
            button6.Click += button6_Click;
            // 
            // button7
            // 
            button7.Location = new Point(420, 4);
            button7.Name = "button7";
            button7.Text = "Slet";
            button7.Click += button7_Click;
            // 
            // tabPage3
            // 
            tabPage3.Controls.Add(listView3);
            tabPage3.Controls.Add(panel3);
            tabPage3.Name = "tabPage3";
            tabPage3.Text = "Ingredienser";
            // 
            // listView3
            // 
            listView3.Columns.AddRange(new[] { columnHeader6, columnHeader7, columnHeader8 });
            listView3.Dock = DockStyle.Fill;
            listView3.FullRowSelect = true;
            listView3.HideSelection = false;
            listView3.MultiSelect = false;
            listView3.Name = "listView3";
            listView3.View = View.Details;
            listView3.SelectedIndexChanged += listView3_SelectedIndexChanged;
            // 
            // columnHeader6
            // 
            columnHeader6.Text = "ID";
            columnHeader6.Width = 30;
            // 
            // columnHeader7
            // 
            columnHeader7.Text = "Ingrediens";
            columnHeader7.Width = 200;
            // 
            // columnHeader8
            // 
            columnHeader8.Text = "Notat";
            columnHeader8.Width = 300;
            // 
            // panel3
            // 
            panel3.Controls.Add(textBox2);
            panel3.Controls.Add(textBox3);
            panel3.Controls.Add(button8);
            panel3.Controls.Add(button9);
            panel3.Controls.Add(button10);
            panel3.Dock = DockStyle.Bottom;
            panel3.Name = "panel3";
            panel3.Size = new Size(632, 31);
            // 
            // textBox2
            // 
            textBox2.Location = new Point(3, 5);
            textBox2.Name = "textBox2";
            textBox2.Size = new Size(150, 20);
            // 
            // textBox3
            // 
            textBox3.Location = new Point(159, 5);
            textBox3.Name = "textBox3";
            textBox3.Size = new Size(200, 20);
            // 
            // button8
            // 
            button8.Location = new Point(365, 4);
            button8.Name = "button8";
            button8.Text = "Tilføj";
            button8.Click += button8_Click;
            // 
            // button9
            // 
            button9.Location = new Point(445, 4);
            button9.Name = "button9";
            button9.Text = "Ret";
            button9.Click += button9_Click;
            // 
            // button10
            // 
            button10.Location = new Point(525, 4);
            button10.Name = "button10";
            button10.Text = "Slet";
            button10.Click += button10_Click;
            // 
            // tabPage4
            // 
            tabPage4.Controls.Add(listView4);
            tabPage4.Controls.Add(panel4);
            tabPage4.Name = "tabPage4";
            tabPage4.Text = "Retter";
            // 
            // listView4
            // 
            listView4.Columns.AddRange(new[] { columnHeader9, columnHeader10 });
            listView4.Dock = DockStyle.Fill;
            listView4.FullRowSelect = true;
            listView4.HideSelection = false;
            listView4.MultiSelect = false;
            listView4.Name = "listView4";
            listView4.View = View.Details;
            listView4.SelectedIndexChanged += listView4_SelectedIndexChanged;
            // 
            // columnHeader9
            // 
            columnHeader9.Text = "Navn";
            columnHeader9.Width = 150;
            // 
            // columnHeader10
            // 
            columnHeader10.Text = "Nøgler";
            columnHeader10.Width = 120;
            // 
            // panel4
            // 
            panel4.Controls.Add(label2);
            panel4.Controls.Add(textBox4);
            panel4.Controls.Add(label3);
            panel4.Controls.Add(textBox5);
            panel4.Controls.Add(label4);
            panel4.Controls.Add(textBox6);
            panel4.Controls.Add(label5);
            panel4.Controls.Add(checkedListBox1);
            panel4.Controls.Add(label6);
            panel4.Controls.Add(listView5);
            panel4.Controls.Add(comboBox1);
            panel4.Controls.Add(textBox7);
            panel4.Controls.Add(comboBox2);
            panel4.Controls.Add(button11);
            panel4.Controls.Add(button12);
            panel4.Controls.Add(button13);
            panel4.Controls.Add(button14);
            panel4.Controls.Add(button15);
            panel4.Dock = DockStyle.Right;
            panel4.Name = "panel4";
            panel4.Size = new Size(340, 400);
            // 
            // label2
            // 
            label2.Location = new Point(3, 6);
            label2.Name = "label2";
            label2.Size = new Size(70, 20);
            label2.Text = "Navn";
            // 
            // textBox4
            // 
            textBox4.Location = new Point(75, 3);
            textBox4.Name = "textBox4";
            textBox4.Size = new Size(260, 20);
            // 
            // label3
            // 
            label3.Location = new Point(3, 30);
            label3.Name = "label3";
            label3.Size = new Size(70, 20);
            label3.Text = "Link";
            // 
            // textBox5
            // 
            textBox5.Location = new Point(75, 27);
            textBox5.Name = "textBox5";
            textBox5.Size = new Size(260, 20);
            // 
            // label4
            // 
            label4.Location = new Point(3, 54);
            label4.Name = "label4";
            label4.Size = new Size(70, 20);
            label4.Text = "Beskrivelse";
            // 
            // textBox6
            // 
            textBox6.Location = new Point(75, 51);
            textBox6.Multiline = true;
            textBox6.Name = "textBox6";
            textBox6.Size = new Size(260, 50);
            // 
            // label5
            // 
            label5.Location = new Point(3, 108);
            label5.Name = "label5";
            label5.Size = new Size(70, 20);
            label5.Text = "Nøgler";
            // 
            // checkedListBox1
            // 
            checkedListBox1.CheckOnClick = true;
            checkedListBox1.DisplayMember = "TagStr";
            checkedListBox1.Location = new Point(75, 105);
            checkedListBox1.Name = "checkedListBox1";
            checkedListBox1.Size = new Size(260, 64);
            // 
            // label6
            // 
            label6.Location = new Point(3, 176);
            label6.Name = "label6";
            label6.Size = new Size(70, 20);
            label6.Text = "Ingredienser";
            // 
            // listView5
            // 
            listView5.Columns.AddRange(new[] { columnHeader11, columnHeader12, columnHeader13 });
            listView5.FullRowSelect = true;
            listView5.HideSelection = false;
            listView5.Location = new Point(75, 173);
            listView5.MultiSelect = false;
            listView5.Name = "listView5";
            listView5.Size = new Size(260, 110);
            listView5.View = View.Details;
            // 
            // columnHeader11
            // 
            columnHeader11.Text = "Ingrediens";
            columnHeader11.Width = 130;
            // 
            // columnHeader12
            // 
            columnHeader12.Text = "Antal";
            columnHeader12.Width = 50;
            // 
            // columnHeader13
            // 
            columnHeader13.Text = "Enhed";
            columnHeader13.Width = 60;
            // 
            // comboBox1
            // 
            comboBox1.DisplayMember = "Ingred";
            comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox1.Location = new Point(75, 289);
            comboBox1.Name = "comboBox1";
            comboBox1.Size = new Size(110, 21);
            // 
            // textBox7
            // 
            textBox7.Location = new Point(188, 289);
            textBox7.Name = "textBox7";
            textBox7.Size = new Size(40, 20);
            // 
            // comboBox2
            // 
            comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox2.Location = new Point(231, 289);
            comboBox2.Name = "comboBox2";
            comboBox2.Size = new Size(70, 21);
            // 
            // button11
            // 
            button11.Location = new Point(304, 288);
            button11.Name = "button11";
            button11.Size = new Size(15, 23);
            button11.Text = "+";
            button11.Click += button11_Click;
            // 
            // button12
            // 
            button12.Location = new Point(320, 288);
            button12.Name = "button12";
            button12.Size = new Size(15, 23);
            button12.Text = "-";
            button12.Click += button12_Click;
            // 
            // button13
            // 
            button13.Location = new Point(75, 320);
            button13.Name = "button13";
            button13.Text = "Tilføj";
            button13.Click += button13_Click;
            // 
            // button14
            // 
            button14.Location = new Point(155, 320);
            button14.Name = "button14";
            button14.Text = "Ret";
            button14.Click += button14_Click;
            // 
            // button15
            // 
            button15.Location = new Point(235, 320);
            button15.Name = "button15";
            button15.Text = "Slet";
            button15.Click += button15_Click;
            // 
            // MainForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(640, 450);
            Controls.Add(tabControl1);
            Name = "MainForm";
            Text = "MadPlan";
            tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage2.ResumeLayout(false);
            tabPage3.ResumeLayout(false);
            tabPage4.ResumeLayout(false);
            panel1.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            panel4.ResumeLayout(false);
            panel4.PerformLayout();
            ResumeLayout(false);
        }

        private void ShowMonth()
        {
            // For example, a plan for February 2024 starts at 1 February, and the loop below stops
            // when AddDays reaches 1 March, giving 29 rows.
            var forste = new DateTime(_aar, (int)_liste.Maaned, 1);
            label1.Text = forste.ToString("MMMM yyyy", _dansk);
            listView1.Items.Clear();
            for (var dato = forste; dato.Month == forste.Month; dato = dato.AddDays(1))
            {
                // The stored date is compared by its Date part, so a stored time of day does not
                // prevent a match with the midnight loop value.
                var maddato = _liste.Datoer.FirstOrDefault(d => d.Dato.Date == dato);
                var item = listView1.Items.Add(dato.ToString("d", _dansk));
                // The row's Tag keeps the DateTime so that ShowTilbudt and button4_Click can
                // recover the date without parsing text.
                item.Tag = dato;
                item.SubItems.Add(dato.ToString("dddd", _dansk));
                item.SubItems.Add(maddato == null ? "" : maddato.Ret);
            }
            // Clearing the rows also clears the selection, so right after a month change the dish
            // list offers every dish.
            ShowTilbudt();
        }

        /// <summary>
        /// The dishes offered for the picked date: those with at least one of the tags its weekday
        /// has in DagForm; a weekday with no tags, or no date picked, offers every dish.
        /// </summary>
        private void ShowTilbudt()
        {
            listBox1.Items.Clear();
            // The weekday's tags are read from disk through a new DagTag each time, so changes
            // saved in DagForm take effect without restarting.
            var dagtag = listView1.SelectedItems.Count == 1
                ? new DagTag(Program.datapath, _dage[(int)((DateTime)listView1.SelectedItems[0].Tag).DayOfWeek])
                : null;
            foreach (var ret in _retter.Madretter)
            {
                // Tag keys are compared, so a dish matches when any one of its keys is among the
                // weekday's keys.
                if (dagtag == null || dagtag.Tags.Count == 0 || ret.Tags.Intersect(dagtag.Tags).Any())
                    listBox1.Items.Add(ret);
            }
        }

        private void ShowTags()
        {
            listView2.Items.Clear();
            // Rebuilding the checked list clears every check mark; they come back only when a dish
            // is selected again in listView4.
            checkedListBox1.Items.Clear();
            foreach (var tag in _madtag.MadTags)
            {
                var item = listView2.Items.Add(tag.Key.ToString());
                item.SubItems.Add(tag.TagStr);
                item.Tag = tag;
                checkedListBox1.Items.Add(tag);
            }
            ShowRetter();
        }

        private void ShowIngreds()
        {
            listView3.Items.Clear();
            comboBox1.Items.Clear();
            foreach (var ingred in _ingred.Ingreds)
            {
                var item = listView3.Items.Add(ingred.Key.ToString());
                item.SubItems.Add(ingred.Ingred);
                item.SubItems.Add(ingred.Notat);
                item.Tag = ingred;
                comboBox1.Items.Add(ingred);
            }
            ShowRetIngreds();
        }

        private void ShowRetter()
        {
            listView4.Items.Clear();
            foreach (var ret in _retter.Madretter)
            {
                var item = listView4.Items.Add(ret.Navn);
                // Tag keys are turned into their text and joined, e.g. keys 1 and 3 display as
                // "Fisk,Hverdag" if those are their names.
                item.SubItems.Add(string.Join(",", ret.Tags.Select(_madtag.KeytoStr)));
                item.Tag = ret;
            }
            ShowTilbudt();
        }

        private void ShowRetIngreds()
        {
            listView5.Items.Clear();
            foreach (var mi in _retingred)
            {
                // The name is looked up from the key each time, so renaming an ingredient shows up
                // here on the next refresh.
                var item = listView5.Items.Add(_ingred.KeytoStr(mi.Key));
                item.SubItems.Add(mi.Antal);
                item.SubItems.Add(mi.Type);
            }
        }

        private void SkiftMaaned(int skridt)
        {
            // Converts to a zero-based month and steps it. From January (1) with a step of −1: 0 −
            // 1 = −1, which wraps to 11 (December) and moves _aar to the year before.
            var maaned = (int)_liste.Maaned - 1 + skridt;
            if (maaned < 0)
            {
                maaned = 11;
                _aar--;
            }
            if (maaned > 11)
            {
                maaned = 0;
                _aar++;
            }
            _liste = new MadListe(Program.datapath, GetMonth(maaned), _aar);
            ShowMonth();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            SkiftMaaned(-1);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            SkiftMaaned(1);
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // The day-tag dialog is modal; once it closes, the offered dishes are recomputed
            // because the weekday tags may have changed.
            using (var dagform = new DagForm())
                dagform.ShowDialog(this);
            ShowTilbudt();
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowTilbudt();
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // Both a date row and a dish must be selected; otherwise nothing is saved.
            if (listView1.SelectedItems.Count != 1 || listBox1.SelectedItem == null)
                return;
            var dato = (DateTime)listView1.SelectedItems[0].Tag;
            var maddato = _liste.Datoer.FirstOrDefault(d => d.Dato.Date == dato);
            if (maddato == null)
            {
                // Days with no dish yet have no entry, so the first assignment creates and adds
                // one.
                maddato = new MadDato { Dato = dato };
                _liste.Datoer.Add(maddato);
            }
            // The plan stores the dish's name rather than a key, so a dish renamed or deleted
            // later does not update days that are already planned.
            maddato.Ret = ((MadRet)listBox1.SelectedItem).Navn;
            _liste.Save();
            // Only the one cell is updated instead of calling ShowMonth, which keeps the date row
            // selected.
            listView1.SelectedItems[0].SubItems[2].Text = maddato.Ret;
        }

        private void listView2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView2.SelectedItems.Count == 1)
                textBox1.Text = ((TagClass)listView2.SelectedItems[0].Tag).TagStr;
        }

        private void button5_Click(object sender, EventArgs e)
        {
            if (textBox1.Text.Trim().Length == 0)
                return;
            _madtag.MadTags.Add(new TagClass { Key = _madtag.GetMaxTag(), TagStr = textBox1.Text });
            _madtag.Save();
            ShowTags();
        }

        private void button6_Click(object sender, EventArgs e)
        {
            if (listView2.SelectedItems.Count != 1)
                return;
            ((TagClass)listView2.SelectedItems[0].Tag).TagStr = textBox1.Text;
            _madtag.Save();
            ShowTags();
        }

        private void button7_Click(object sender, EventArgs e)
        {
            if (listView2.SelectedItems.Count != 1)
                return;
            _madtag.MadTags.Remove((TagClass)listView2.SelectedItems[0].Tag);
            _madtag.Save();
            ShowTags();
        }

        private void listView3_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView3.SelectedItems.Count != 1)
                return;
            var ingred = (IngredClass)listView3.SelectedItems[0].Tag;
            textBox2.Text = ingred.Ingred;
            textBox3.Text = ingred.Notat;
        }

        private void button8_Click(object sender, EventArgs e)
        {
            if (textBox2.Text.Trim().Length == 0)
                return;
            // Ingredients without a name are rejected; the note may be empty.
            _ingred.Ingreds.Add(new IngredClass { Key = _ingred.GetMaxTag(), Ingred = textBox2.Text, Notat = textBox3.Text });
            _ingred.Save();
            ShowIngreds();
        }

        private void button9_Click(object sender, EventArgs e)
        {
            if (listView3.SelectedItems.Count != 1)
                return;
            var ingred = (IngredClass)listView3.SelectedItems[0].Tag;
            ingred.Ingred = textBox2.Text;
            ingred.Notat = textBox3.Text;
            _ingred.Save();
            ShowIngreds();
        }

        private void button10_Click(object sender, EventArgs e)
        {
            if (listView3.SelectedItems.Count != 1)
                return;
            _ingred.Ingreds.Remove((IngredClass)listView3.SelectedItems[0].Tag);
            _ingred.Save();
            ShowIngreds();
        }

        private void listView4_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView4.SelectedItems.Count != 1)
                return;
            var ret = (MadRet)listView4.SelectedItems[0].Tag;
            textBox4.Text = ret.Navn;
            textBox5.Text = ret.Link;
            textBox6.Text = ret.Beskrivelse;
            // Ticks exactly the tags whose keys the dish holds, clearing all the others.
            for (var i = 0; i < checkedListBox1.Items.Count; i++)
                checkedListBox1.SetItemChecked(i, ret.Tags.Contains(((TagClass)checkedListBox1.Items[i]).Key));
            // Each line is copied into a new object so that + and − edit only the scratch list
            // until the dish is saved.
            _retingred = ret.Ingred.Select(mi => new MadIngredClass { Key = mi.Key, Antal = mi.Antal, Type = mi.Type }).ToList();
            ShowRetIngreds();
        }

        private void button11_Click(object sender, EventArgs e)
        {
            if (comboBox1.SelectedItem == null)
                return;
            // Antal is kept as raw text without any check, and the unit is the chosen entry of
            // comboBox2.
            _retingred.Add(new MadIngredClass { Key = ((IngredClass)comboBox1.SelectedItem).Key, Antal = textBox7.Text, Type = (string)comboBox2.SelectedItem });
            ShowRetIngreds();
        }

        private void button12_Click(object sender, EventArgs e)
        {
            if (listView5.SelectedItems.Count != 1)
                return;
            // Row indexes match list indexes because ShowRetIngreds adds rows in list order.
            _retingred.RemoveAt(listView5.SelectedItems[0].Index);
            ShowRetIngreds();
        }

        /// <summary>
        /// Copies every editor field into ret, replaces its tags with the ticked ones, and gives it
        /// a new list built from _retingred. The copy keeps later edits to the scratch list from
        /// reaching the saved dish. Save then writes all dishes, and ShowRetter redraws both dish
        /// lists.
        /// </summary>
        private void GemRet(MadRet ret)
        {
            ret.Navn = textBox4.Text;
            ret.Link = textBox5.Text;
            ret.Beskrivelse = textBox6.Text;
            ret.Tags.Clear();
            foreach (TagClass tag in checkedListBox1.CheckedItems)
                ret.Tags.Add(tag.Key);
            ret.Ingred = new List<MadIngredClass>(_retingred);
            _retter.Save();
            ShowRetter();
        }

        private void button13_Click(object sender, EventArgs e)
        {
            if (textBox4.Text.Trim().Length == 0)
                return;
            var ret = new MadRet();
            // The new dish is added to the list before GemRet runs, so the Save inside GemRet
            // already includes it.
            _retter.Madretter.Add(ret);
            GemRet(ret);
        }

        private void button14_Click(object sender, EventArgs e)
        {
            if (listView4.SelectedItems.Count != 1)
                return;
            GemRet((MadRet)listView4.SelectedItems[0].Tag);
        }

        private void button15_Click(object sender, EventArgs e)
        {
            if (listView4.SelectedItems.Count != 1)
                return;
            // Days in the plan that name this dish keep showing that name, because plans store
            // names, not references.
            _retter.Madretter.Remove((MadRet)listView4.SelectedItems[0].Tag);
            _retter.Save();
            ShowRetter();
        }
    }
}
