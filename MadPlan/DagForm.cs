/*
 * Lets the user assign tag keys to each weekday and saves them at once. The top list shows each
 * day with its comma-joined tag texts, built from a DagTag per day and the shared MadTag list,
 * both read from Program.datapath. Picking a day sets _curday and fills the two lower lists: keys
 * not assigned to the day on the left, assigned keys on the right. Each arrow button moves rows
 * between those lists, then Save rewrites the day's keys from the right-hand list and rebuilds the
 * day list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MadClass;
using static MadClass.MadData;
using Day = MadClass.MadData.Day;
using MadPlan.Properties;
using System.Windows.Forms;
using System.Drawing;


namespace MadPlan
{
    public class DagForm : Form
    {
        /// <summary>
        /// Stays null unless components are added to it, so Dispose only disposes it when it has
        /// been set.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Panel panel2;
        private Panel panel3;
        private GroupBox tagsgb;
        private ListView listView1;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private ListView tillv;
        private ListView fralv;
        private Button button11;
        private Button button10;
        private Button button9;
        private Button button8;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader6;
        private ColumnHeader columnHeader5;
        private Panel panel1;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel4;

        /// <summary>
        /// The day whose keys fill fralv and tillv. Only the day-list selection handler sets it,
        /// and Save does nothing while it is Day.dNull.
        /// </summary>
        private Day _curday;

        public DagForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it fills listView1, which must already exist.
            ShowAllDays();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DagForm));
            listView1 = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            panel2 = new Panel();
            panel3 = new Panel();
            tagsgb = new GroupBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            groupBox3 = new GroupBox();
            fralv = new ListView();
            columnHeader5 = new ColumnHeader();
            columnHeader3 = new ColumnHeader();
            groupBox2 = new GroupBox();
            tillv = new ListView();
            columnHeader6 = new ColumnHeader();
            columnHeader4 = new ColumnHeader();
            panel4 = new Panel();
            button9 = new Button();
            button11 = new Button();
            button8 = new Button();
            button10 = new Button();
            panel1 = new Panel();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            tagsgb.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            groupBox3.SuspendLayout();
            groupBox2.SuspendLayout();
            panel4.SuspendLayout();
            SuspendLayout();
            // 
            // listView1
            // 
            listView1.Columns.AddRange(new[] { columnHeader1, columnHeader2 });
            listView1.Dock = DockStyle.Fill;
            listView1.FullRowSelect = true;
            listView1.HideSelection = false;
            listView1.Location = new Point(0, 0);
            listView1.MultiSelect = false;
            listView1.Name = "listView1";
            listView1.Size = new Size(537, 152);
            listView1.TabIndex = 0;
            listView1.UseCompatibleStateImageBehavior = false;
            listView1.View = View.Details;
            listView1.SelectedIndexChanged += listView1_SelectedIndexChanged;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Dag";
            columnHeader1.Width = 100;
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "Nøgler";
            columnHeader2.Width = 400;
            // 
            // panel2
            // 
            panel2.Controls.Add(listView1);
            panel2.Dock = DockStyle.Top;
            panel2.Location = new Point(0, 0);
            panel2.Name = "panel2";
            panel2.Size = new Size(537, 152);
            panel2.TabIndex = 1;
            // 
            // panel3
            // 
            panel3.Controls.Add(tagsgb);
            panel3.Dock = DockStyle.Fill;
            panel3.Location = new Point(0, 152);
            panel3.Name = "panel3";
            panel3.Size = new Size(537, 267);
            panel3.TabIndex = 2;
            // 
            // tagsgb
            // 
            tagsgb.Controls.Add(tableLayoutPanel1);
            tagsgb.Dock = DockStyle.Fill;
            tagsgb.Location = new Point(0, 0);
            tagsgb.Name = "tagsgb";
            tagsgb.Size = new Size(537, 267);
            tagsgb.TabIndex = 1;
            tagsgb.TabStop = false;
            tagsgb.Text = "Nøgler";
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Controls.Add(groupBox3, 0, 0);
            tableLayoutPanel1.Controls.Add(groupBox2, 2, 0);
            tableLayoutPanel1.Controls.Add(panel4, 1, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(3, 16);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(531, 248);
            tableLayoutPanel1.TabIndex = 10;
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(fralv);
            groupBox3.Dock = DockStyle.Fill;
            groupBox3.Location = new Point(3, 3);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new Size(239, 242);
            groupBox3.TabIndex = 3;
            groupBox3.TabStop = false;
            groupBox3.Text = "Tilgængelige";
            // 
            // fralv
            // 
            fralv.Columns.AddRange(new[] { columnHeader5, columnHeader3 });
            fralv.Dock = DockStyle.Fill;
            fralv.FullRowSelect = true;
            fralv.HideSelection = false;
            fralv.Location = new Point(3, 16);
            fralv.Name = "fralv";
            fralv.Size = new Size(233, 223);
            fralv.TabIndex = 0;
            fralv.UseCompatibleStateImageBehavior = false;
            fralv.View = View.Details;
            // 
            // columnHeader5
            // 
            columnHeader5.Text = "ID";
            columnHeader5.Width = 30;
            // 
            // columnHeader3
            // 
            columnHeader3.Text = "Nøgle";
            columnHeader3.Width = 150;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(tillv);
            groupBox2.Dock = DockStyle.Fill;
            groupBox2.Location = new Point(288, 3);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new Size(240, 242);
            groupBox2.TabIndex = 5;
            groupBox2.TabStop = false;
            groupBox2.Text = "Valgte";
            // 
            // tillv
            // 
            tillv.Columns.AddRange(new[] { columnHeader6, columnHeader4 });
            tillv.Dock = DockStyle.Fill;
            tillv.FullRowSelect = true;
            tillv.HideSelection = false;
            tillv.Location = new Point(3, 16);
            tillv.Name = "tillv";
            tillv.Size = new Size(234, 223);
            tillv.TabIndex = 1;
            tillv.UseCompatibleStateImageBehavior = false;
            tillv.View = View.Details;
            // 
            // columnHeader6
            // 
            columnHeader6.Text = "ID";
            columnHeader6.Width = 30;
            // 
            // columnHeader4
            // 
            columnHeader4.Text = "Nøgle";
            columnHeader4.Width = 150;
            // 
            // panel4
            // 
            panel4.Controls.Add(button9);
            panel4.Controls.Add(button11);
            panel4.Controls.Add(button8);
            panel4.Controls.Add(button10);
            panel4.Dock = DockStyle.Fill;
            panel4.Location = new Point(248, 3);
            panel4.Name = "panel4";
            panel4.Size = new Size(34, 242);
            panel4.TabIndex = 6;
            // 
            // button9
            // 
            button9.FlatStyle = FlatStyle.Flat;
            button9.Location = new Point(2, 37);
            button9.Name = "button9";
            button9.Size = new Size(29, 21);
            button9.TabIndex = 7;
            button9.Text = ">";
            button9.UseVisualStyleBackColor = true;
            button9.Click += button9_Click;
            // 
            // button11
            // 
            button11.FlatStyle = FlatStyle.Flat;
            button11.Location = new Point(2, 81);
            button11.Name = "button11";
            button11.Size = new Size(29, 21);
            button11.TabIndex = 9;
            button11.Text = "<<";
            button11.UseVisualStyleBackColor = true;
            button11.Click += button11_Click;
            // 
            // button8
            // 
            button8.FlatStyle = FlatStyle.Flat;
            button8.Location = new Point(2, 15);
            button8.Name = "button8";
            button8.Size = new Size(29, 21);
            button8.TabIndex = 6;
            button8.Text = ">>";
            button8.UseVisualStyleBackColor = true;
            button8.Click += button8_Click;
            // 
            // button10
            // 
            button10.FlatStyle = FlatStyle.Flat;
            button10.Location = new Point(2, 59);
            button10.Name = "button10";
            button10.Size = new Size(29, 21);
            button10.TabIndex = 8;
            button10.Text = "<";
            button10.UseVisualStyleBackColor = true;
            button10.Click += button10_Click;
            // 
            // panel1
            // 
            panel1.Dock = DockStyle.Bottom;
            panel1.Location = new Point(0, 419);
            panel1.Name = "panel1";
            panel1.Size = new Size(537, 31);
            panel1.TabIndex = 0;
            // 
            // DagForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(537, 450);
            Controls.Add(panel3);
            Controls.Add(panel2);
            Controls.Add(panel1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "DagForm";
            Text = "Dage...";
            panel2.ResumeLayout(false);
            panel3.ResumeLayout(false);
            tagsgb.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            groupBox3.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            panel4.ResumeLayout(false);
            ResumeLayout(false);
        }

        private void panel4_Resize(object sender, EventArgs e)
        {
        }

        private void ShowDay()
        {
            tagsgb.Text = _curday.ToString();

            // Every tag in MadTags lands in exactly one list: tillv if the day's key list holds
            // its Key, fralv otherwise.
            var adagtag = new DagTag(Program.datapath, _curday);
            var tags = new MadTag(Program.datapath);
            fralv.Items.Clear();
            tillv.Items.Clear();
            foreach (var tag in tags.MadTags)
            {
                if (adagtag.Tags.IndexOf(tag.Key) >= 0)
                {
                    // The first column holds the key as text, which Save parses back with
                    // Convert.ToInt32, so keys must round-trip as integers.
                    tillv.Items.Add(tag.Key.ToString()).SubItems.Add(tag.TagStr);
                }
                else
                {
                    fralv.Items.Add(tag.Key.ToString()).SubItems.Add(tag.TagStr);
                }
            }
        }

        private void ShowSingleDay(Day aday, string daystr)
        {
            var dtag = new DagTag(Program.datapath, aday);
            var tags = new MadTag(Program.datapath);
            var item = listView1.Items.Add(daystr);
            var tagtekst = "";
            foreach (var dagkey in dtag.Tags)
            {
                // Keys stored for the day that no longer match any tag are skipped, so stale keys
                // do not show.
                TagClass thetag = tags.MadTags.FirstOrDefault(tc => tc.Key == dagkey);
                if (thetag != null)
                    tagtekst = tagtekst + (tagtekst.Length == 0 ? "" : ",") + tags.KeytoStr(dagkey);
            }
            item.SubItems.Add(tagtekst);
        }

        private void Save()
        {
            // Guards against saving before any day has been picked.
            if (_curday == Day.dNull)
                return;
            var mydagtag = new DagTag(Program.datapath,_curday);
            // The stored keys are replaced wholesale by tillv's contents, not merged, so the
            // right-hand list must be complete when this runs.
            mydagtag.Tags.Clear();
            foreach (ListViewItem fortl in tillv.Items)
            {
                mydagtag.Tags.Add(Convert.ToInt32(fortl.Text));
            }
            
            mydagtag.Save();
            // Rebuilding the day list drops its selection, but _curday keeps the day, so further
            // moves still save to it.
            ShowAllDays();
        }

        private void ShowAllDays()
        {
            listView1.Items.Clear();
            // Rows are added in this order, and the selection handler maps row index 0 to 6 back
            // to these days, so both must stay in step.
            ShowSingleDay(Day.dMandag,"Mandag");
            ShowSingleDay(Day.dTirsdag, "Tirsdag");
            ShowSingleDay(Day.dOnsdag, "Onsdag");
            ShowSingleDay(Day.dTorsdag, "Torsdag");
            ShowSingleDay(Day.dFredag, "Fredag");
            ShowSingleDay(Day.dLordag, "Lørdag");
            ShowSingleDay(Day.dSondag, "Søndag");
        }

        private void button8_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem fortl in fralv.Items)
            {
                tillv.Items.Add(fortl.Text).SubItems.Add(fortl.SubItems[1].Text);
            }
            // Moves every available key to the chosen list and saves, leaving fralv empty.
            fralv.Items.Clear();
            Save();
        }

        private void button11_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem fortl in tillv.Items)
            {
                fralv.Items.Add(fortl.Text).SubItems.Add(fortl.SubItems[1].Text);
            }
            tillv.Items.Clear();
            Save();
        }

        private void button9_Click(object sender, EventArgs e)
        {
            // With nothing selected it returns before Save, so the file is not rewritten.
            if (fralv.SelectedItems.Count == 0)
                return;
            foreach (ListViewItem fortl in fralv.SelectedItems)
            {
                tillv.Items.Add(fortl.Text).SubItems.Add(fortl.SubItems[1].Text);
                fralv.Items.Remove(fortl);
            }
            Save();
        }

        private void button10_Click(object sender, EventArgs e)
        {
            if (tillv.SelectedItems.Count == 0)
                return;
            foreach (ListViewItem fortl in tillv.SelectedItems)
            {
                fralv.Items.Add(fortl.Text).SubItems.Add(fortl.SubItems[1].Text);
                tillv.Items.Remove(fortl);
            }
            Save();
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The event also fires when the selection is cleared, and a count of 0 returns here,
            // so _curday keeps its last day.
            if (listView1.SelectedItems.Count != 1)
                return;
            switch (listView1.SelectedItems[0].Index)
            {
                case 0:
                    _curday = Day.dMandag;
                    break;
                case 1:
                    _curday = Day.dTirsdag;
                    break;
                case 2:
                    _curday = Day.dOnsdag;
                    break;
                case 3:
                    _curday = Day.dTorsdag;
                    break;
                case 4:
                    _curday = Day.dFredag;
                    break;
                case 5:
                    _curday = Day.dLordag;
                    break;
                case 6:
                    _curday = Day.dSondag;
                    break;
            }
            ShowDay();
        }

    }
}
