/*
 * Edits one P123 item in a dialog. The constructor keeps the database name, the list entry and the
 * item. OnLoad copies the item's fields into the controls and fills the three option lists.
 * OnSaveClick writes the controls back into the same item object and hands it to
 * PlugIn.UpdateP123Item. Which controls are shown or editable depends on whether the item is a
 * P123ItemFactor, P123ItemFormula or P123ItemRanking. Load and save use the same mapping between
 * radio buttons and the codes 0, 1 and 2, and a negative UniverseValue stands for a number the
 * user typed rather than a list choice.
 */
namespace QualaTra.P123
{
	using QualaTra.DataManipulation;
	using QualaTra.Structs;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// The item passed in is changed in place by OnSaveClick, so any other holder of that same
	/// object sees the new values once Save runs.
	/// </summary>
	public class P123ItemInfo : OptionForm
	{
		/// <summary>
		/// Nothing in InitializeComponent assigns this container, so it stays null unless set
		/// elsewhere.
		/// </summary>
		private IContainer components;
		private Label labelName;
		private GroupBox groupRankVs;
		private RadioButton radioRankVs0;
		private RadioButton radioRankVs1;
		private RadioButton radioRankVs2;
		private GroupBox groupRankingType;
		private RadioButton radioRankingType1;
		private RadioButton radioRankingType0;
		private RadioButton radioRankingType2;
		private TextBox textDescription;
		private TextBox textFormula;
		private Label labelNameCaption;
		private Label labelFormulaCaption;
		private Label labelDescriptionCaption;
		private Button buttonDelete;
		private Button buttonSave;
		private Button buttonClose;
		private GroupBox groupUniverse;
		private TextBox textUniverse;
		private ComboBox comboUniverse;
		private GroupBox groupFiltersAfterRanking;
		private GroupBox groupPreAnnouncements;
		private Label labelUniverseHint;
		private ComboBox comboFiltersAfterRanking;
		private ComboBox comboPreAnnouncements;
		/// <summary>
		/// List entry whose Name appears in the delete prompt and which is handed to
		/// PlugIn.RemoveP123Item.
		/// </summary>
		private ListItemsItem listItem;
		/// <summary>
		/// Name looked up with TableDatabase.GetDatabaseHeader on delete; a name with no header
		/// skips the database removal but still removes the list entry.
		/// </summary>
		private string dbName;
		/// <summary>
		/// Item shown and edited; its runtime subtype decides which controls OnLoad shows and which
		/// fields OnSaveClick writes back.
		/// </summary>
		private P123Item p123Item;

		/// <summary>
		/// Only builds the controls and stores the arguments; nothing is read from p123Item until
		/// OnLoad, so the item must be ready before the form is shown.
		/// </summary>
		public P123ItemInfo(string dbName, ListItemsItem listItem, P123Item p123Item)
		{
			this.InitializeComponent();
			this.dbName = dbName;
			this.listItem = listItem;
			this.p123Item = p123Item;
		}

		/// <summary>
		/// Releases the container only on an explicit Dispose, not from a finalizer, and the null
		/// check covers the container never being created.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout is suspended while properties are set so it runs once at the end. Later code
		/// relies on several defaults set here: radioRankVs0 and radioRankingType1 start checked,
		/// radioRankingType2 starts disabled, and labelName's text is replaced in OnLoad. The Close
		/// button closes without saving. Pixels drawn in DimGray turn transparent through
		/// TransparencyKey, and the whole form draws at 95 percent opacity.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelName = new Label();
			this.groupRankVs = new GroupBox();
			this.radioRankVs0 = new RadioButton();
			this.radioRankVs1 = new RadioButton();
			this.radioRankVs2 = new RadioButton();
			this.groupRankingType = new GroupBox();
			this.radioRankingType1 = new RadioButton();
			this.radioRankingType0 = new RadioButton();
			this.radioRankingType2 = new RadioButton();
			this.textDescription = new TextBox();
			this.textFormula = new TextBox();
			this.labelNameCaption = new Label();
			this.labelFormulaCaption = new Label();
			this.labelDescriptionCaption = new Label();
			this.buttonDelete = new Button();
			this.buttonSave = new Button();
			this.buttonClose = new Button();
			this.groupUniverse = new GroupBox();
			this.textUniverse = new TextBox();
			this.comboUniverse = new ComboBox();
			this.groupFiltersAfterRanking = new GroupBox();
			this.groupPreAnnouncements = new GroupBox();
			this.labelUniverseHint = new Label();
			this.comboPreAnnouncements = new ComboBox();
			this.comboFiltersAfterRanking = new ComboBox();
			this.groupRankVs.SuspendLayout();
			this.groupRankingType.SuspendLayout();
			this.groupUniverse.SuspendLayout();
			this.groupFiltersAfterRanking.SuspendLayout();
			this.groupPreAnnouncements.SuspendLayout();
			base.SuspendLayout();
			this.labelName.AutoSize = true;
			this.labelName.BackColor = Color.Transparent;
			this.labelName.ForeColor = Color.Black;
			this.labelName.Location = new Point(0x4c, 9);
			this.labelName.Name = StringTable.GetString(2013246368);
			this.labelName.Size = new Size(0x23, 13);
			this.labelName.TabIndex = 0;
			this.labelName.Text = StringTable.GetString(2013246368);
			this.groupRankVs.Controls.Add(this.radioRankVs0);
			this.groupRankVs.Controls.Add(this.radioRankVs1);
			this.groupRankVs.Controls.Add(this.radioRankVs2);
			this.groupRankVs.Location = new Point(0xbd, 0x124);
			this.groupRankVs.Name = StringTable.GetString(2013246492);
			this.groupRankVs.Size = new Size(240, 0x36);
			this.groupRankVs.TabIndex = 0x19;
			this.groupRankVs.TabStop = false;
			this.groupRankVs.Text = StringTable.GetString(2013206933);
			this.radioRankVs0.AutoSize = true;
			this.radioRankVs0.Checked = true;
			this.radioRankVs0.ForeColor = Color.Black;
			this.radioRankVs0.Location = new Point(9, 0x18);
			this.radioRankVs0.Name = StringTable.GetString(2013246560);
			this.radioRankVs0.Size = new Size(0x43, 0x11);
			this.radioRankVs0.TabIndex = 0x10;
			this.radioRankVs0.TabStop = true;
			this.radioRankVs0.Text = StringTable.GetString(2013246538);
			this.radioRankVs0.UseVisualStyleBackColor = true;
			this.radioRankVs1.AutoSize = true;
			this.radioRankVs1.ForeColor = Color.Black;
			this.radioRankVs1.Location = new Point(0x5b, 0x18);
			this.radioRankVs1.Name = StringTable.GetString(2013247419);
			this.radioRankVs1.Size = new Size(0x3e, 0x11);
			this.radioRankVs1.TabIndex = 0x11;
			this.radioRankVs1.Text = StringTable.GetString(2013247397);
			this.radioRankVs1.UseVisualStyleBackColor = true;
			this.radioRankVs2.AutoSize = true;
			this.radioRankVs2.ForeColor = Color.Black;
			this.radioRankVs2.Location = new Point(0xae, 0x18);
			this.radioRankVs2.Name = StringTable.GetString(2013247378);
			this.radioRankVs2.Size = new Size(0x38, 0x11);
			this.radioRankVs2.TabIndex = 0x12;
			this.radioRankVs2.Text = StringTable.GetString(2013247482);
			this.radioRankVs2.UseVisualStyleBackColor = true;
			this.groupRankingType.Controls.Add(this.radioRankingType1);
			this.groupRankingType.Controls.Add(this.radioRankingType0);
			this.groupRankingType.Controls.Add(this.radioRankingType2);
			this.groupRankingType.Location = new Point(12, 0x11a);
			this.groupRankingType.Name = StringTable.GetString(2013246825);
			this.groupRankingType.Size = new Size(0xab, 0x4d);
			this.groupRankingType.TabIndex = 0x18;
			this.groupRankingType.TabStop = false;
			this.radioRankingType1.AutoSize = true;
			this.radioRankingType1.Checked = true;
			this.radioRankingType1.ForeColor = Color.Black;
			this.radioRankingType1.Location = new Point(6, 10);
			this.radioRankingType1.Name = StringTable.GetString(2013246809);
			this.radioRankingType1.Size = new Size(0x90, 0x11);
			this.radioRankingType1.TabIndex = 12;
			this.radioRankingType1.TabStop = true;
			this.radioRankingType1.Text = StringTable.GetString(2013246785);
			this.radioRankingType1.UseVisualStyleBackColor = true;
			this.radioRankingType0.AutoSize = true;
			this.radioRankingType0.ForeColor = Color.Black;
			this.radioRankingType0.Location = new Point(6, 0x21);
			this.radioRankingType0.Name = StringTable.GetString(2013246625);
			this.radioRankingType0.Size = new Size(0x8e, 0x11);
			this.radioRankingType0.TabIndex = 14;
			this.radioRankingType0.Text = StringTable.GetString(2013246614);
			this.radioRankingType0.UseVisualStyleBackColor = true;
			this.radioRankingType2.AutoSize = true;
			this.radioRankingType2.Enabled = false;
			this.radioRankingType2.ForeColor = Color.Black;
			this.radioRankingType2.Location = new Point(6, 0x38);
			this.radioRankingType2.Name = StringTable.GetString(2013246711);
			this.radioRankingType2.Size = new Size(0x62, 0x11);
			this.radioRankingType2.TabIndex = 15;
			this.radioRankingType2.Text = StringTable.GetString(2013246686);
			this.radioRankingType2.UseVisualStyleBackColor = true;
			this.textDescription.Location = new Point(0x1a, 0x44);
			this.textDescription.Multiline = true;
			this.textDescription.Name = StringTable.GetString(2013247465);
			this.textDescription.Size = new Size(0x185, 0x58);
			this.textDescription.TabIndex = 0x1a;
			this.textFormula.Location = new Point(0x4f, 0x1c);
			this.textFormula.Name = StringTable.GetString(2013246722);
			this.textFormula.Size = new Size(0x153, 20);
			this.textFormula.TabIndex = 0x1b;
			this.labelNameCaption.AutoSize = true;
			this.labelNameCaption.BackColor = Color.Transparent;
			this.labelNameCaption.ForeColor = Color.Black;
			this.labelNameCaption.Location = new Point(0x17, 9);
			this.labelNameCaption.Name = StringTable.GetString(2013245506);
			this.labelNameCaption.Size = new Size(0x2c, 13);
			this.labelNameCaption.TabIndex = 0x1c;
			this.labelNameCaption.Text = StringTable.GetString(2013207032);
			this.labelFormulaCaption.AutoSize = true;
			this.labelFormulaCaption.BackColor = Color.Transparent;
			this.labelFormulaCaption.ForeColor = Color.Black;
			this.labelFormulaCaption.Location = new Point(0x17, 0x1f);
			this.labelFormulaCaption.Name = StringTable.GetString(2013247083);
			this.labelFormulaCaption.Size = new Size(50, 13);
			this.labelFormulaCaption.TabIndex = 0x1d;
			this.labelFormulaCaption.Text = StringTable.GetString(2013246738);
			this.labelDescriptionCaption.AutoSize = true;
			this.labelDescriptionCaption.BackColor = Color.Transparent;
			this.labelDescriptionCaption.ForeColor = Color.Black;
			this.labelDescriptionCaption.Location = new Point(0x17, 0x34);
			this.labelDescriptionCaption.Name = StringTable.GetString(2013243819);
			this.labelDescriptionCaption.Size = new Size(0x42, 13);
			this.labelDescriptionCaption.TabIndex = 30;
			this.labelDescriptionCaption.Text = StringTable.GetString(2013207030);
			this.buttonDelete.Location = new Point(160, 0x16f);
			this.buttonDelete.Name = StringTable.GetString(2013247302);
			this.buttonDelete.Size = new Size(0x5e, 0x17);
			this.buttonDelete.TabIndex = 0x1f;
			this.buttonDelete.Text = StringTable.GetString(2013207002);
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += new EventHandler(this.OnDeleteClick);
			this.buttonSave.Location = new Point(260, 0x16f);
			this.buttonSave.Name = StringTable.GetString(2013206988);
			this.buttonSave.Size = new Size(90, 0x17);
			this.buttonSave.TabIndex = 0x20;
			this.buttonSave.Text = StringTable.GetString(2013206833);
			this.buttonSave.UseVisualStyleBackColor = true;
			this.buttonSave.Click += new EventHandler(this.OnSaveClick);
			this.buttonClose.Location = new Point(0x162, 0x16f);
			this.buttonClose.Name = StringTable.GetString(2013206819);
			this.buttonClose.Size = new Size(0x4b, 0x17);
			this.buttonClose.TabIndex = 0x21;
			this.buttonClose.Text = StringTable.GetString(2013206801);
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += (sender, args) => base.Close();
			this.groupUniverse.Controls.Add(this.labelUniverseHint);
			this.groupUniverse.Controls.Add(this.textUniverse);
			this.groupUniverse.Controls.Add(this.comboUniverse);
			this.groupUniverse.Location = new Point(12, 0xa2);
			this.groupUniverse.Name = StringTable.GetString(2013247005);
			this.groupUniverse.Size = new Size(0xcf, 0x72);
			this.groupUniverse.TabIndex = 0x22;
			this.groupUniverse.TabStop = false;
			this.groupUniverse.Text = StringTable.GetString(2013246538);
			this.textUniverse.Location = new Point(0x1c, 0x56);
			this.textUniverse.Name = StringTable.GetString(2013206796);
			this.textUniverse.Size = new Size(0x8e, 20);
			this.textUniverse.TabIndex = 0x26;
			this.comboUniverse.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboUniverse.FormattingEnabled = true;
			this.comboUniverse.Location = new Point(0x1c, 0x1a);
			this.comboUniverse.Name = StringTable.GetString(2013206888);
			this.comboUniverse.Size = new Size(0x8e, 0x15);
			this.comboUniverse.TabIndex = 0x25;
			this.groupFiltersAfterRanking.Controls.Add(this.comboFiltersAfterRanking);
			this.groupFiltersAfterRanking.Location = new Point(0xe1, 0xde);
			this.groupFiltersAfterRanking.Name = StringTable.GetString(2013246444);
			this.groupFiltersAfterRanking.Size = new Size(0xcf, 0x36);
			this.groupFiltersAfterRanking.TabIndex = 0x23;
			this.groupFiltersAfterRanking.TabStop = false;
			this.groupFiltersAfterRanking.Text = StringTable.GetString(2013206865);
			this.groupPreAnnouncements.Controls.Add(this.comboPreAnnouncements);
			this.groupPreAnnouncements.Location = new Point(0xe1, 0xa2);
			this.groupPreAnnouncements.Name = StringTable.GetString(2013245646);
			this.groupPreAnnouncements.Size = new Size(0xcc, 0x36);
			this.groupPreAnnouncements.TabIndex = 0x24;
			this.groupPreAnnouncements.TabStop = false;
			this.groupPreAnnouncements.Text = StringTable.GetString(2013206709);
			this.labelUniverseHint.AutoSize = true;
			this.labelUniverseHint.BackColor = Color.Transparent;
			this.labelUniverseHint.ForeColor = Color.FromArgb(0x40, 0x40, 0x40);
			this.labelUniverseHint.Location = new Point(0x1a, 0x39);
			this.labelUniverseHint.Name = StringTable.GetString(2013246873);
			this.labelUniverseHint.Size = new Size(0x90, 0x1a);
			this.labelUniverseHint.TabIndex = 39;
			this.labelUniverseHint.Text = StringTable.GetString(2013206679);
			this.comboPreAnnouncements.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboPreAnnouncements.FormattingEnabled = true;
			this.comboPreAnnouncements.Location = new Point(0x16, 0x15);
			this.comboPreAnnouncements.Name = StringTable.GetString(2013206728);
			this.comboPreAnnouncements.Size = new Size(0x8e, 0x15);
			this.comboPreAnnouncements.TabIndex = 0x26;
			this.comboFiltersAfterRanking.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboFiltersAfterRanking.FormattingEnabled = true;
			this.comboFiltersAfterRanking.Location = new Point(0x16, 20);
			this.comboFiltersAfterRanking.Name = StringTable.GetString(2013206582);
			this.comboFiltersAfterRanking.Size = new Size(0x8e, 0x15);
			this.comboFiltersAfterRanking.TabIndex = 0x27;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.WhiteSmoke;
			base.ClientSize = new Size(0x1c0, 0x192);
			base.Controls.Add(this.groupPreAnnouncements);
			base.Controls.Add(this.groupFiltersAfterRanking);
			base.Controls.Add(this.groupUniverse);
			base.Controls.Add(this.buttonClose);
			base.Controls.Add(this.buttonSave);
			base.Controls.Add(this.buttonDelete);
			base.Controls.Add(this.labelDescriptionCaption);
			base.Controls.Add(this.labelFormulaCaption);
			base.Controls.Add(this.labelNameCaption);
			base.Controls.Add(this.textFormula);
			base.Controls.Add(this.textDescription);
			base.Controls.Add(this.groupRankVs);
			base.Controls.Add(this.groupRankingType);
			base.Controls.Add(this.labelName);
			base.Name = StringTable.GetString(2013206556);
			base.Opacity = 0.95;
			this.Text = StringTable.GetString(2013206556);
			base.TransparencyKey = Color.DimGray;
			this.groupRankVs.ResumeLayout(false);
			this.groupRankVs.PerformLayout();
			this.groupRankingType.ResumeLayout(false);
			this.groupRankingType.PerformLayout();
			this.groupUniverse.ResumeLayout(false);
			this.groupUniverse.PerformLayout();
			this.groupFiltersAfterRanking.ResumeLayout(false);
			this.groupPreAnnouncements.ResumeLayout(false);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Runs after the base load. The type tests are exclusive, so only the first matching
		/// branch runs; an item of none of the three types keeps the designer defaults for the
		/// formula box and both radio groups.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.labelName.Text = this.p123Item.Name;
			this.textDescription.Text = this.p123Item.Description;
			// Factors show their formula read-only and cannot pick the third ranking type; any
			// RankingType other than 0 shows as radioRankingType1.
			if (this.p123Item is P123ItemFactor)
			{
				this.radioRankingType2.Enabled = false;
				P123ItemFactor factor = (P123ItemFactor) this.p123Item;
				this.textFormula.Text = factor.Formula;
				this.textFormula.Enabled = false;
				switch (factor.RankingType)
				{
					case 0:
						this.radioRankingType0.Checked = true;
						break;

					default:
						this.radioRankingType1.Checked = true;
						break;
				}
				// There is no default case, so a RankVs outside 0 to 2 leaves the designer default
				// radioRankVs0 checked, and saving then writes 0 back.
				switch (factor.RankVs)
				{
					case 0:
						this.radioRankVs0.Checked = true;
						break;

					case 1:
						this.radioRankVs1.Checked = true;
						break;

					case 2:
						this.radioRankVs2.Checked = true;
						break;
				}
			}
			else if (this.p123Item is P123ItemFormula)
			{
				// Formulas stay editable and may use the third ranking type; RankingType 0 and 1
				// map to their own buttons, and every other value checks radioRankingType2.
				this.radioRankingType2.Enabled = true;
				P123ItemFormula formula = (P123ItemFormula) this.p123Item;
				this.textFormula.Text = formula.Formula;
				switch (formula.RankingType)
				{
					case 0:
						this.radioRankingType0.Checked = true;
						break;

					case 1:
						this.radioRankingType1.Checked = true;
						break;

					default:
						this.radioRankingType2.Checked = true;
						break;
				}
				switch (formula.RankVs)
				{
					case 0:
						this.radioRankVs0.Checked = true;
						break;

					case 1:
						this.radioRankVs1.Checked = true;
						break;

					case 2:
						this.radioRankVs2.Checked = true;
						break;
				}
			}
			else if (this.p123Item is P123ItemRanking)
			{
				// Ranking items hide the formula box and both radio groups; for them OnSaveClick
				// writes only the description, universe, filter and pre-announcement values.
				P123ItemRanking ranking = (P123ItemRanking) this.p123Item;
				this.labelName.Text = ranking.Name;
				this.textFormula.Visible = false;
				this.groupRankingType.Visible = false;
				this.groupRankVs.Visible = false;
			}
			// The lists are refilled on each load after the item fields are shown. The selection
			// loops below match on P123Option.Value, so an option's position in a list does not
			// matter, only its value.
			this.comboUniverse.Items.Add(new P123Option(StringTable.GetString(2013206529), 0));
			this.comboUniverse.Items.Add(new P123Option(StringTable.GetString(2013206640), 23583));
			this.comboUniverse.Items.Add(new P123Option(StringTable.GetString(2013206613), 25093));
			this.comboUniverse.Items.Add(new P123Option(StringTable.GetString(2013207483), 23465));
			this.comboUniverse.Items.Add(new P123Option(StringTable.GetString(2013207462), 23466));
			this.comboUniverse.Items.Add(new P123Option(StringTable.GetString(2013207427), 23467));
			this.comboUniverse.Items.Add(new P123Option(StringTable.GetString(2013207534), 23488));
			this.comboUniverse.Items.Add(new P123Option(StringTable.GetString(2013207506), 23489));
			this.comboUniverse.Items.Add(new P123Option(StringTable.GetString(2013207494), 23490));
			this.comboUniverse.Items.Add(new P123Option(StringTable.GetString(2013207338), 19114));
			// The filter codes are not in numeric order, so the current filter is found by
			// scanning for a matching Value rather than by index.
			this.comboFiltersAfterRanking.Items.Add(new P123Option(0, StringTable.GetString(2013246288)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(4, StringTable.GetString(2013207324)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(9, StringTable.GetString(2013207310)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(7, StringTable.GetString(2013207400)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(10, StringTable.GetString(2013207386)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(14, StringTable.GetString(2013207368)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(13, StringTable.GetString(2013207218)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(15, StringTable.GetString(2013207195)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(31, StringTable.GetString(2013207289)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(32, StringTable.GetString(2013207256)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(20, StringTable.GetString(2013207235)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(21, StringTable.GetString(2013207087)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(23, StringTable.GetString(2013207052)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(28, StringTable.GetString(2013207144)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(105, StringTable.GetString(2013207126)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(33, StringTable.GetString(2013207998)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(37, StringTable.GetString(2013207975)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(38, StringTable.GetString(2013207938)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(35, StringTable.GetString(2013208038)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(45, StringTable.GetString(2013208019)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(46, StringTable.GetString(2013207856)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(44, StringTable.GetString(2013207838)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(41, StringTable.GetString(2013207814)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(40, StringTable.GetString(2013207918)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(42, StringTable.GetString(2013207883)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(43, StringTable.GetString(2013207731)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(48, StringTable.GetString(2013207696)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(25, StringTable.GetString(2013207684)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(24, StringTable.GetString(2013207783)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(26, StringTable.GetString(2013207611)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(27, StringTable.GetString(2013207580)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(58, StringTable.GetString(2013207672)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(49, StringTable.GetString(2013207642)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(2, StringTable.GetString(2013208505)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(53, StringTable.GetString(2013208501)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(51, StringTable.GetString(2013208476)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(55, StringTable.GetString(2013208561)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(5, StringTable.GetString(2013208531)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(56, StringTable.GetString(2013208518)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(57, StringTable.GetString(2013208364)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(73, StringTable.GetString(2013208349)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(60, StringTable.GetString(2013208442)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(61, StringTable.GetString(2013208423)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(64, StringTable.GetString(2013208395)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(62, StringTable.GetString(2013208247)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(65, StringTable.GetString(2013208221)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(66, StringTable.GetString(2013208305)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(67, StringTable.GetString(2013208294)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(68, StringTable.GetString(2013208262)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(29, StringTable.GetString(2013208091)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(69, StringTable.GetString(2013208069)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(70, StringTable.GetString(2013208182)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(74, StringTable.GetString(2013208147)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(63, StringTable.GetString(2013208133)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(75, StringTable.GetString(2013204902)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(77, StringTable.GetString(2013204875)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(54, StringTable.GetString(2013204981)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(59, StringTable.GetString(2013204949)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(110, StringTable.GetString(2013204786)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(30, StringTable.GetString(2013204767)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(17, StringTable.GetString(2013204742)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(76, StringTable.GetString(2013204833)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(78, StringTable.GetString(2013204823)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(79, StringTable.GetString(2013204659)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(80, StringTable.GetString(2013204637)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(81, StringTable.GetString(2013204610)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(82, StringTable.GetString(2013204712)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(83, StringTable.GetString(2013204695)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(84, StringTable.GetString(2013204528)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(85, StringTable.GetString(2013204500)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(87, StringTable.GetString(2013204595)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(106, StringTable.GetString(2013204565)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(88, StringTable.GetString(2013205437)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(86, StringTable.GetString(2013205423)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(89, StringTable.GetString(2013205387)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(90, StringTable.GetString(2013205491)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(92, StringTable.GetString(2013205475)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(71, StringTable.GetString(2013205454)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(72, StringTable.GetString(2013205292)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(18, StringTable.GetString(2013205256)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(91, StringTable.GetString(2013205375)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(50, StringTable.GetString(2013205348)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(93, StringTable.GetString(2013205334)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(98, StringTable.GetString(2013205183)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(94, StringTable.GetString(2013205139)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(95, StringTable.GetString(2013205238)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(96, StringTable.GetString(2013205213)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(97, StringTable.GetString(2013205186)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(99, StringTable.GetString(2013205026)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(100, StringTable.GetString(2013205005)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(19, StringTable.GetString(2013205111)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(101, StringTable.GetString(2013205086)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(102, StringTable.GetString(2013205068)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(11, StringTable.GetString(2013205920)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(103, StringTable.GetString(2013205890)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(104, StringTable.GetString(2013205993)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(107, StringTable.GetString(2013205972)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(108, StringTable.GetString(2013205811)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(109, StringTable.GetString(2013205807)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(111, StringTable.GetString(2013205789)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(112, StringTable.GetString(2013205770)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(113, StringTable.GetString(2013205866)));
			this.comboFiltersAfterRanking.Items.Add(new P123Option(114, StringTable.GetString(2013205847)));
			// Two pre-announcement choices; PreAnnouncementsNA is matched against their values
			// below.
			this.comboPreAnnouncements.Items.Add(new P123Option(0, StringTable.GetString(2013205693)));
			this.comboPreAnnouncements.Items.Add(new P123Option(1, StringTable.GetString(2013205657)));
			// A negative value is shown without its sign, so -123 puts 123 in textUniverse and
			// leaves the combo unselected. Any other value selects the first combo entry with an
			// equal Value; a value with no match leaves the combo empty.
			if (this.p123Item.UniverseValue < 0)
			{
				this.textUniverse.Text = Math.Abs(this.p123Item.UniverseValue).ToString();
			}
			else
			{
				for (int i = 0; i < this.comboUniverse.Items.Count; i++)
				{
					P123Option universeOption = (P123Option) this.comboUniverse.Items[i];
					if (universeOption.Value == this.p123Item.UniverseValue)
					{
						this.comboUniverse.SelectedIndex = i;
						break;
					}
				}
			}
			// Same linear scan for the filter; an unmatched value leaves no selection, which
			// OnSaveClick turns into 0.
			for (int j = 0; j < this.comboFiltersAfterRanking.Items.Count; j++)
			{
				P123Option filterOption = (P123Option) this.comboFiltersAfterRanking.Items[j];
				if (filterOption.Value == this.p123Item.FiltersAfterRankingValue)
				{
					this.comboFiltersAfterRanking.SelectedIndex = j;
					break;
				}
			}
			// Returns rather than breaks on the first match, so any step added after this loop
			// would be skipped whenever a pre-announcement value matches.
			for (int k = 0; k < this.comboPreAnnouncements.Items.Count; k++)
			{
				P123Option preAnnouncementOption = (P123Option) this.comboPreAnnouncements.Items[k];
				if (preAnnouncementOption.Value == this.p123Item.PreAnnouncementsNA)
				{
					this.comboPreAnnouncements.SelectedIndex = k;
					return;
				}
			}
		}

		/// <summary>
		/// Draws a one-pixel black frame. DrawRectangle covers width plus one pixels, so Width - 1
		/// places the right and bottom edges on the last visible column and row.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics graphics = e.Graphics;
			graphics.DrawRectangle(Pens.Black, new Rectangle(0, 0, base.Width - 1, base.Height - 1));
		}

		/// <summary>
		/// Shows a Yes/No prompt that includes the list item's name. On Yes it removes the database
		/// named dbName when its header is found, then removes the list entry through PlugIn and
		/// closes. On No the form stays open and nothing changes.
		/// </summary>
		private void OnDeleteClick(object sender, EventArgs e)
		{
			if (MessageBox.Show(StringTable.GetString(2013205640) + this.listItem.Name + StringTable.GetString(2013205743), StringTable.GetString(2013205715), MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				DatabaseHeader header = TableDatabase.GetDatabaseHeader(this.dbName);
				if (header != null)
				{
					TableDatabase.RemoveDatabase(header, true);
				}
				PlugIn.RemoveP123Item(this.listItem);
				base.Close();
			}
		}

		/// <summary>
		/// Copies the controls back into p123Item, then updates it through PlugIn and closes. The
		/// description and the three option values are written for every item type; ranking type,
		/// rank-vs and formula are written only for the matching subtypes.
		/// </summary>
		private void OnSaveClick(object sender, EventArgs e)
		{
			this.p123Item.Description = this.textDescription.Text;
			// The factor formula is not read back, which matches the read-only text box set in
			// OnLoad; any ranking button other than the first stores 1.
			if (this.p123Item is P123ItemFactor)
			{
				P123ItemFactor factor = (P123ItemFactor) this.p123Item;
				if (this.radioRankingType0.Checked)
				{
					factor.RankingType = 0;
				}
				else
				{
					factor.RankingType = 1;
				}
				// radioRankVs0 and radioRankVs1 store 0 and 1; with neither checked, 2 is stored.
				if (this.radioRankVs0.Checked)
				{
					factor.RankVs = 0;
				}
				else if (this.radioRankVs1.Checked)
				{
					factor.RankVs = 1;
				}
				else
				{
					factor.RankVs = 2;
				}
			}
			else if (this.p123Item is P123ItemFormula)
			{
				P123ItemFormula formula = (P123ItemFormula) this.p123Item;
				// Unlike factors, formulas store the edited text.
				formula.Formula = this.textFormula.Text;
				if (this.radioRankingType0.Checked)
				{
					formula.RankingType = 0;
				}
				else
				{
					// With neither of the first two buttons checked, the selection is
					// radioRankingType2, stored as 2.
					formula.RankingType = this.radioRankingType1.Checked ? 1 : 2;
				}
				if (this.radioRankVs0.Checked)
				{
					formula.RankVs = 0;
				}
				else if (this.radioRankVs1.Checked)
				{
					formula.RankVs = 1;
				}
				else
				{
					formula.RankVs = 2;
				}
			}
			// Typed text takes precedence over the combo, and a parsable integer is stored
			// negated, so "123" becomes -123 and OnLoad turns it back into 123. Blank or
			// non-numeric text falls through to the combo, and with nothing selected there the
			// value is 0.
			int customUniverse;
			if ((this.textUniverse.Text.Trim().Length > 0) && int.TryParse(this.textUniverse.Text, out customUniverse))
			{
				this.p123Item.UniverseValue = -customUniverse;
			}
			else if (this.comboUniverse.SelectedItem is P123Option)
			{
				P123Option universeOption = (P123Option) this.comboUniverse.SelectedItem;
				this.p123Item.UniverseValue = universeOption.Value;
			}
			else
			{
				this.p123Item.UniverseValue = 0;
			}
			// With no filter selected, 0 is stored.
			if (this.comboFiltersAfterRanking.SelectedItem is P123Option)
			{
				P123Option filterOption = (P123Option) this.comboFiltersAfterRanking.SelectedItem;
				this.p123Item.FiltersAfterRankingValue = filterOption.Value;
			}
			else
			{
				this.p123Item.FiltersAfterRankingValue = 0;
			}
			// With no pre-announcement option selected, 0 is stored.
			if (this.comboPreAnnouncements.SelectedItem is P123Option)
			{
				P123Option preAnnouncementOption = (P123Option) this.comboPreAnnouncements.SelectedItem;
				this.p123Item.PreAnnouncementsNA = preAnnouncementOption.Value;
			}
			else
			{
				this.p123Item.PreAnnouncementsNA = 0;
			}
			// UpdateP123Item receives the object just changed above, and the form closes only
			// after that call returns.
			PlugIn.UpdateP123Item(this.p123Item);
			base.Close();
		}
	}
}
