/*
 * A Windows Forms editor for speech rules held in a DataSet, where each rule owns triggers and
 * responses linked by the rule's index column, and each response carries matching conditions and
 * result settings. Read XML loads Data\SpeechRules.xml into dsSpeechRules1, builds three DataViews
 * and enables the editing buttons; until then only reading and exiting work. SetBindings is the
 * central refresh: it takes the selected rule, filters the trigger and response views to its
 * index, makes that index the default for new child rows and reloads the editors. Merge XML reads
 * another file into dsSpeechRules2 and copies its rules in under new indexes, and Write XML saves
 * everything back with its schema. Data whose control table is missing or reports version 1.0 is
 * upgraded to 1.1 right after loading, and the old file is moved aside. The dirtyData, didReadXML
 * and didImportXML flags decide which confirmations appear, and enableWarnings suppresses most
 * message boxes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Xml;
using System.IO;

namespace SpeechRulesEditor
{
	/// <summary>
	/// The form owns all state: a working DataSet, an import DataSet, three DataViews over the
	/// working tables, and flags for unsaved changes and load history. Most editing handlers end by
	/// rebinding through SetBindings or UpdateRuleBindings so the lists and editors match the data
	/// again.
	/// </summary>
	public class frmRules : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtNewRule;
        private System.Windows.Forms.Button btnEditRule;
		private System.Windows.Forms.Button btnAddRule;
		private System.Windows.Forms.ListBox lbRules;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ListBox lbResponses;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox txtNPCName;
		private System.Windows.Forms.Label label5;
        private Label lblVariables;
        private Button btnExit;
		private System.Windows.Forms.Button btnWriteXML;
		private System.Windows.Forms.Button btnReadXML;
		private System.Windows.Forms.Button btnDelRule;
		private System.Windows.Forms.Button btnDelTrigger;
		private System.Windows.Forms.Button btnEditTrigger;
		private System.Windows.Forms.Button btnAddTrigger;
		private System.Windows.Forms.Button btnDelResponse;
		private System.Windows.Forms.Button btnEditResponse;
		private System.Windows.Forms.Button btnAddResponse;
		private System.Windows.Forms.Label lblHeading;
		private System.Windows.Forms.TextBox txtNewTrigger;
		private System.Windows.Forms.ListBox lbTriggers;
		/// <summary>
		/// Created in btnReadXML_Click over dtRules and null until the first successful read, so
		/// SetBindings and UpdateRuleBindings cannot run before that.
		/// </summary>
		private System.Data.DataView dvRules;
		/// <summary>
		/// Filtered by SetBindings to the triggers of the selected rule and sorted by trigger text.
		/// </summary>
		private System.Data.DataView dvTriggers;
		/// <summary>
		/// Filtered like dvTriggers but over dtResponses, and sorted by response text.
		/// </summary>
		private System.Data.DataView dvResponses;
		/// <summary>
		/// Working data: every edit and every read and write of Data\SpeechRules.xml goes through
		/// it, and its lookup tables feed the condition and result combo boxes.
		/// </summary>
		private dsSpeechRules dsSpeechRules1;
		/// <summary>
		/// Version read from dtControl by getdbVersion; it stays 1.0 for older data until dbFix11
		/// raises it to 1.1.
		/// </summary>
		double dbversion;
		/// <summary>
		/// Holds only the file chosen in Merge XML; it is cleared before each import, read by
		/// dsMerge and never written.
		/// </summary>
		private dsSpeechRules dsSpeechRules2;
		/// <summary>
		/// True after any add, edit or delete that has not been written; reading and writing reset
		/// it, and it drives the prompts on Read XML and Exit.
		/// </summary>
		private bool dirtyData;
		/// <summary>
		/// Set after the first successful Read XML; together with didImportXML it decides whether a
		/// merge or a read asks for confirmation.
		/// </summary>
		private bool didReadXML;
		/// <summary>
		/// Set after a merge has been carried out.
		/// </summary>
		private bool didImportXML;
		private System.Windows.Forms.TextBox txtNewResponse;
		private System.Windows.Forms.ComboBox cmbPlayerGender;
		private System.Windows.Forms.CheckBox chkShowWarnings;
		private System.Windows.Forms.TextBox txtRegionName;
		private System.Windows.Forms.ComboBox cmbNPCAttitude;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.ComboBox cmbNPCGender;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.ComboBox cmbNPCAnimation;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Button btnMergeXML;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.ComboBox cmbTimeOfDay;
		private System.Windows.Forms.ComboBox cmbNPCReaction;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtNPCTitle;
		private System.Windows.Forms.TextBox txtQuestObject;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox txtPackObject;
		private System.Windows.Forms.CheckBox chkDelObject;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.ComboBox cmbObjectStatus;
        private System.Windows.Forms.Label label1;
        private TextBox txtNPCTag;
        private Label label10;
		/// <summary>
		/// Index of the selected rule, taken from column 0 of its row in SetBindings and used in
		/// the child filters and column defaults.
		/// </summary>
		private Int32 ruleIndex = 0;
		/// <summary>
		/// Scratch row view that SetBindings reuses for the selected rule, then the trigger, then
		/// the response; after it returns it holds the response row or null.
		/// </summary>
		private System.Data.DataRowView drCurrent;
		/// <summary>
		/// Inverse of the Disable All Warnings box; when false, confirmations are skipped and act
		/// as if accepted, and informational boxes are not shown.
		/// </summary>
		private bool enableWarnings = true;
        /// <summary>
        /// Designer container, disposed together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components;

		public frmRules()
		{  
			// Editing, merge and write buttons start disabled because the views they use exist
			// only after Read XML; Read and Exit stay active.
			InitializeComponent();
			InitializeButtons(false);
			dirtyData = false;
		}

		protected override void Dispose( bool disposing )
		{
			// When disposing is false only the base class cleanup runs.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Builds the controls. The condition and result combos bind to lookup tables in
		/// dsSpeechRules1, showing a name column and exposing an ID column as SelectedValue, which
		/// is the value a response stores. Read XML is the accept button and Exit the cancel button
		/// until a text box takes over the accept role.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmRules));
            this.lblHeading = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnDelRule = new System.Windows.Forms.Button();
            this.txtNewRule = new System.Windows.Forms.TextBox();
            this.btnEditRule = new System.Windows.Forms.Button();
            this.btnAddRule = new System.Windows.Forms.Button();
            this.lbRules = new System.Windows.Forms.ListBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lbTriggers = new System.Windows.Forms.ListBox();
            this.txtNewTrigger = new System.Windows.Forms.TextBox();
            this.btnDelTrigger = new System.Windows.Forms.Button();
            this.btnEditTrigger = new System.Windows.Forms.Button();
            this.btnAddTrigger = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtNewResponse = new System.Windows.Forms.TextBox();
            this.btnDelResponse = new System.Windows.Forms.Button();
            this.btnEditResponse = new System.Windows.Forms.Button();
            this.btnAddResponse = new System.Windows.Forms.Button();
            this.lbResponses = new System.Windows.Forms.ListBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.chkDelObject = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtPackObject = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cmbNPCReaction = new System.Windows.Forms.ComboBox();
            this.dsSpeechRules1 = new SpeechRulesEditor.dsSpeechRules();
            this.cmbNPCAnimation = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label9 = new System.Windows.Forms.Label();
            this.cmbObjectStatus = new System.Windows.Forms.ComboBox();
            this.txtQuestObject = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtNPCTitle = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbTimeOfDay = new System.Windows.Forms.ComboBox();
            this.cmbNPCGender = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.cmbNPCAttitude = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.txtRegionName = new System.Windows.Forms.TextBox();
            this.cmbPlayerGender = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.txtNPCName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.lblVariables = new System.Windows.Forms.Label();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnWriteXML = new System.Windows.Forms.Button();
            this.btnReadXML = new System.Windows.Forms.Button();
            this.chkShowWarnings = new System.Windows.Forms.CheckBox();
            this.btnMergeXML = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.dsSpeechRules2 = new SpeechRulesEditor.dsSpeechRules();
            this.label10 = new System.Windows.Forms.Label();
            this.txtNPCTag = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dsSpeechRules1)).BeginInit();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dsSpeechRules2)).BeginInit();
            this.SuspendLayout();
            // 
            // lblHeading
            // 
            this.lblHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeading.Location = new System.Drawing.Point(16, 8);
            this.lblHeading.Name = "lblHeading";
            this.lblHeading.Size = new System.Drawing.Size(224, 20);
            this.lblHeading.TabIndex = 0;
            this.lblHeading.Text = "Speech Rules Editor";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnDelRule);
            this.groupBox1.Controls.Add(this.txtNewRule);
            this.groupBox1.Controls.Add(this.btnEditRule);
            this.groupBox1.Controls.Add(this.btnAddRule);
            this.groupBox1.Controls.Add(this.lbRules);
            this.groupBox1.Location = new System.Drawing.Point(8, 32);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(264, 144);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Rules";
            // 
            // btnDelRule
            // 
            this.btnDelRule.Location = new System.Drawing.Point(184, 112);
            this.btnDelRule.Name = "btnDelRule";
            this.btnDelRule.Size = new System.Drawing.Size(72, 24);
            this.btnDelRule.TabIndex = 4;
            this.btnDelRule.Text = "Delete";
            this.btnDelRule.Click += new System.EventHandler(this.btnDelRule_Click);
            // 
            // txtNewRule
            // 
            this.txtNewRule.Location = new System.Drawing.Point(8, 16);
            this.txtNewRule.Name = "txtNewRule";
            this.txtNewRule.Size = new System.Drawing.Size(168, 20);
            this.txtNewRule.TabIndex = 0;
            this.txtNewRule.Enter += new System.EventHandler(this.txtNewRule_Enter);
            // 
            // btnEditRule
            // 
            this.btnEditRule.Location = new System.Drawing.Point(184, 48);
            this.btnEditRule.Name = "btnEditRule";
            this.btnEditRule.Size = new System.Drawing.Size(72, 24);
            this.btnEditRule.TabIndex = 3;
            this.btnEditRule.Text = "Update";
            this.btnEditRule.Click += new System.EventHandler(this.btnEditRule_Click);
            // 
            // btnAddRule
            // 
            this.btnAddRule.Location = new System.Drawing.Point(184, 16);
            this.btnAddRule.Name = "btnAddRule";
            this.btnAddRule.Size = new System.Drawing.Size(72, 24);
            this.btnAddRule.TabIndex = 1;
            this.btnAddRule.Text = "Add New";
            this.btnAddRule.Click += new System.EventHandler(this.btnAddRule_Click);
            // 
            // lbRules
            // 
            this.lbRules.Location = new System.Drawing.Point(8, 40);
            this.lbRules.Name = "lbRules";
            this.lbRules.Size = new System.Drawing.Size(168, 95);
            this.lbRules.TabIndex = 2;
            this.lbRules.SelectedIndexChanged += new System.EventHandler(this.lbRules_SelectedIndexChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.lbTriggers);
            this.groupBox3.Controls.Add(this.txtNewTrigger);
            this.groupBox3.Controls.Add(this.btnDelTrigger);
            this.groupBox3.Controls.Add(this.btnEditTrigger);
            this.groupBox3.Controls.Add(this.btnAddTrigger);
            this.groupBox3.Location = new System.Drawing.Point(280, 32);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(320, 144);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Triggers";
            // 
            // lbTriggers
            // 
            this.lbTriggers.Location = new System.Drawing.Point(8, 40);
            this.lbTriggers.Name = "lbTriggers";
            this.lbTriggers.Size = new System.Drawing.Size(224, 95);
            this.lbTriggers.TabIndex = 2;
            this.lbTriggers.SelectedIndexChanged += new System.EventHandler(this.lbTriggers_SelectedIndexChanged);
            // 
            // txtNewTrigger
            // 
            this.txtNewTrigger.Location = new System.Drawing.Point(8, 16);
            this.txtNewTrigger.Name = "txtNewTrigger";
            this.txtNewTrigger.Size = new System.Drawing.Size(224, 20);
            this.txtNewTrigger.TabIndex = 0;
            this.txtNewTrigger.Enter += new System.EventHandler(this.txtNewTrigger_Enter);
            // 
            // btnDelTrigger
            // 
            this.btnDelTrigger.Location = new System.Drawing.Point(240, 112);
            this.btnDelTrigger.Name = "btnDelTrigger";
            this.btnDelTrigger.Size = new System.Drawing.Size(72, 24);
            this.btnDelTrigger.TabIndex = 4;
            this.btnDelTrigger.Text = "Delete";
            this.btnDelTrigger.Click += new System.EventHandler(this.btnDelTrigger_Click);
            // 
            // btnEditTrigger
            // 
            this.btnEditTrigger.Location = new System.Drawing.Point(240, 48);
            this.btnEditTrigger.Name = "btnEditTrigger";
            this.btnEditTrigger.Size = new System.Drawing.Size(72, 24);
            this.btnEditTrigger.TabIndex = 3;
            this.btnEditTrigger.Text = "Update";
            this.btnEditTrigger.Click += new System.EventHandler(this.btnEditTrigger_Click);
            // 
            // btnAddTrigger
            // 
            this.btnAddTrigger.Location = new System.Drawing.Point(240, 16);
            this.btnAddTrigger.Name = "btnAddTrigger";
            this.btnAddTrigger.Size = new System.Drawing.Size(72, 24);
            this.btnAddTrigger.TabIndex = 1;
            this.btnAddTrigger.Text = "Add New";
            this.btnAddTrigger.Click += new System.EventHandler(this.btnAddTrigger_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtNewResponse);
            this.groupBox2.Controls.Add(this.btnDelResponse);
            this.groupBox2.Controls.Add(this.btnEditResponse);
            this.groupBox2.Controls.Add(this.btnAddResponse);
            this.groupBox2.Controls.Add(this.lbResponses);
            this.groupBox2.Controls.Add(this.groupBox6);
            this.groupBox2.Controls.Add(this.groupBox5);
            this.groupBox2.Controls.Add(this.lblVariables);
            this.groupBox2.Location = new System.Drawing.Point(8, 176);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(592, 399);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Responses";
            // 
            // txtNewResponse
            // 
            this.txtNewResponse.Location = new System.Drawing.Point(8, 16);
            this.txtNewResponse.Multiline = true;
            this.txtNewResponse.Name = "txtNewResponse";
            this.txtNewResponse.Size = new System.Drawing.Size(280, 46);
            this.txtNewResponse.TabIndex = 0;
            this.txtNewResponse.TextChanged += new System.EventHandler(this.txtNewResponse_TextChanged);
            this.txtNewResponse.Enter += new System.EventHandler(this.txtNewResponse_Enter);
            // 
            // btnDelResponse
            // 
            this.btnDelResponse.Location = new System.Drawing.Point(501, 16);
            this.btnDelResponse.Name = "btnDelResponse";
            this.btnDelResponse.Size = new System.Drawing.Size(72, 24);
            this.btnDelResponse.TabIndex = 3;
            this.btnDelResponse.Text = "Delete";
            this.btnDelResponse.Click += new System.EventHandler(this.btnDelResponse_Click);
            // 
            // btnEditResponse
            // 
            this.btnEditResponse.Location = new System.Drawing.Point(403, 16);
            this.btnEditResponse.Name = "btnEditResponse";
            this.btnEditResponse.Size = new System.Drawing.Size(72, 24);
            this.btnEditResponse.TabIndex = 2;
            this.btnEditResponse.Text = "Update";
            this.btnEditResponse.Click += new System.EventHandler(this.btnEditResponse_Click);
            // 
            // btnAddResponse
            // 
            this.btnAddResponse.Location = new System.Drawing.Point(305, 16);
            this.btnAddResponse.Name = "btnAddResponse";
            this.btnAddResponse.Size = new System.Drawing.Size(72, 24);
            this.btnAddResponse.TabIndex = 1;
            this.btnAddResponse.Text = "Add New";
            this.btnAddResponse.Click += new System.EventHandler(this.btnAddResponse_Click);
            // 
            // lbResponses
            // 
            this.lbResponses.Location = new System.Drawing.Point(8, 68);
            this.lbResponses.Name = "lbResponses";
            this.lbResponses.Size = new System.Drawing.Size(280, 251);
            this.lbResponses.TabIndex = 4;
            this.lbResponses.SelectedIndexChanged += new System.EventHandler(this.lbResponses_SelectedIndexChanged);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.chkDelObject);
            this.groupBox6.Controls.Add(this.label6);
            this.groupBox6.Controls.Add(this.txtPackObject);
            this.groupBox6.Controls.Add(this.label4);
            this.groupBox6.Controls.Add(this.cmbNPCReaction);
            this.groupBox6.Controls.Add(this.cmbNPCAnimation);
            this.groupBox6.Controls.Add(this.label12);
            this.groupBox6.Location = new System.Drawing.Point(8, 322);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(576, 68);
            this.groupBox6.TabIndex = 7;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Response Result";
            // 
            // chkDelObject
            // 
            this.chkDelObject.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkDelObject.Location = new System.Drawing.Point(3, 16);
            this.chkDelObject.Name = "chkDelObject";
            this.chkDelObject.Size = new System.Drawing.Size(305, 20);
            this.chkDelObject.TabIndex = 19;
            this.chkDelObject.Text = "Delete Player Quest Object from Players Pack or Equip";
            this.chkDelObject.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(26, 42);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(128, 16);
            this.label6.TabIndex = 16;
            this.label6.Text = "Add This Object to Pack:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtPackObject
            // 
            this.txtPackObject.Location = new System.Drawing.Point(161, 40);
            this.txtPackObject.Name = "txtPackObject";
            this.txtPackObject.Size = new System.Drawing.Size(147, 20);
            this.txtPackObject.TabIndex = 17;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(317, 42);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(92, 17);
            this.label4.TabIndex = 15;
            this.label4.Text = "NPC Reaction:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cmbNPCReaction
            // 
            this.cmbNPCReaction.DataSource = this.dsSpeechRules1.dtReactions;
            this.cmbNPCReaction.DisplayMember = "reactionName";
            this.cmbNPCReaction.Location = new System.Drawing.Point(416, 40);
            this.cmbNPCReaction.Name = "cmbNPCReaction";
            this.cmbNPCReaction.Size = new System.Drawing.Size(152, 21);
            this.cmbNPCReaction.TabIndex = 14;
            this.cmbNPCReaction.ValueMember = "reactionID";
            // 
            // dsSpeechRules1
            // 
            this.dsSpeechRules1.DataSetName = "dsSpeechRules";
            this.dsSpeechRules1.Locale = new System.Globalization.CultureInfo("en-US");
            this.dsSpeechRules1.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // cmbNPCAnimation
            // 
            this.cmbNPCAnimation.DataSource = this.dsSpeechRules1.dtAnimations;
            this.cmbNPCAnimation.DisplayMember = "animateName";
            this.cmbNPCAnimation.Location = new System.Drawing.Point(416, 16);
            this.cmbNPCAnimation.Name = "cmbNPCAnimation";
            this.cmbNPCAnimation.Size = new System.Drawing.Size(152, 21);
            this.cmbNPCAnimation.TabIndex = 13;
            this.cmbNPCAnimation.ValueMember = "animateID";
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(314, 18);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(95, 17);
            this.label12.TabIndex = 12;
            this.label12.Text = "NPC Animation:";
            this.label12.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.label10);
            this.groupBox5.Controls.Add(this.txtNPCTag);
            this.groupBox5.Controls.Add(this.label9);
            this.groupBox5.Controls.Add(this.cmbObjectStatus);
            this.groupBox5.Controls.Add(this.txtQuestObject);
            this.groupBox5.Controls.Add(this.label3);
            this.groupBox5.Controls.Add(this.label2);
            this.groupBox5.Controls.Add(this.txtNPCTitle);
            this.groupBox5.Controls.Add(this.label1);
            this.groupBox5.Controls.Add(this.cmbTimeOfDay);
            this.groupBox5.Controls.Add(this.cmbNPCGender);
            this.groupBox5.Controls.Add(this.label14);
            this.groupBox5.Controls.Add(this.cmbNPCAttitude);
            this.groupBox5.Controls.Add(this.label11);
            this.groupBox5.Controls.Add(this.txtRegionName);
            this.groupBox5.Controls.Add(this.cmbPlayerGender);
            this.groupBox5.Controls.Add(this.label8);
            this.groupBox5.Controls.Add(this.label7);
            this.groupBox5.Controls.Add(this.txtNPCName);
            this.groupBox5.Controls.Add(this.label5);
            this.groupBox5.Location = new System.Drawing.Point(296, 64);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(288, 256);
            this.groupBox5.TabIndex = 6;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Response Conditions";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(2, 229);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(120, 17);
            this.label9.TabIndex = 19;
            this.label9.Text = "The Quest Object is:";
            this.label9.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cmbObjectStatus
            // 
            this.cmbObjectStatus.DataSource = this.dsSpeechRules1.dtObjStatusTypes;
            this.cmbObjectStatus.DisplayMember = "statusName";
            this.cmbObjectStatus.Location = new System.Drawing.Point(128, 227);
            this.cmbObjectStatus.Name = "cmbObjectStatus";
            this.cmbObjectStatus.Size = new System.Drawing.Size(152, 21);
            this.cmbObjectStatus.TabIndex = 18;
            this.cmbObjectStatus.ValueMember = "statusID";
            // 
            // txtQuestObject
            // 
            this.txtQuestObject.Location = new System.Drawing.Point(128, 204);
            this.txtQuestObject.Name = "txtQuestObject";
            this.txtQuestObject.Size = new System.Drawing.Size(152, 20);
            this.txtQuestObject.TabIndex = 15;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(2, 206);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(120, 17);
            this.label3.TabIndex = 14;
            this.label3.Text = "Player Quest Object:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(2, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(120, 16);
            this.label2.TabIndex = 12;
            this.label2.Text = "NPC has this Title:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtNPCTitle
            // 
            this.txtNPCTitle.Location = new System.Drawing.Point(128, 39);
            this.txtNPCTitle.Name = "txtNPCTitle";
            this.txtNPCTitle.Size = new System.Drawing.Size(152, 20);
            this.txtNPCTitle.TabIndex = 13;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(2, 182);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 16);
            this.label1.TabIndex = 11;
            this.label1.Text = "The Time of Day is:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cmbTimeOfDay
            // 
            this.cmbTimeOfDay.DataSource = this.dsSpeechRules1.dtTimeOfDayTypes;
            this.cmbTimeOfDay.DisplayMember = "timeName";
            this.cmbTimeOfDay.Location = new System.Drawing.Point(128, 180);
            this.cmbTimeOfDay.Name = "cmbTimeOfDay";
            this.cmbTimeOfDay.Size = new System.Drawing.Size(152, 21);
            this.cmbTimeOfDay.TabIndex = 10;
            this.cmbTimeOfDay.ValueMember = "timeID";
            // 
            // cmbNPCGender
            // 
            this.cmbNPCGender.DataSource = this.dsSpeechRules1.dtGenderTypes1;
            this.cmbNPCGender.DisplayMember = "genderName";
            this.cmbNPCGender.Location = new System.Drawing.Point(128, 132);
            this.cmbNPCGender.Name = "cmbNPCGender";
            this.cmbNPCGender.Size = new System.Drawing.Size(152, 21);
            this.cmbNPCGender.TabIndex = 7;
            this.cmbNPCGender.ValueMember = "genderID";
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(2, 134);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(120, 16);
            this.label14.TabIndex = 6;
            this.label14.Text = "NPC is this Gender:";
            this.label14.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cmbNPCAttitude
            // 
            this.cmbNPCAttitude.DataSource = this.dsSpeechRules1.dtAttitudeTypes;
            this.cmbNPCAttitude.DisplayMember = "attitudeName";
            this.cmbNPCAttitude.Location = new System.Drawing.Point(128, 108);
            this.cmbNPCAttitude.Name = "cmbNPCAttitude";
            this.cmbNPCAttitude.Size = new System.Drawing.Size(152, 21);
            this.cmbNPCAttitude.TabIndex = 5;
            this.cmbNPCAttitude.ValueMember = "attitudeID";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(2, 110);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(120, 16);
            this.label11.TabIndex = 4;
            this.label11.Text = "NPC\'s Attitude is:";
            this.label11.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtRegionName
            // 
            this.txtRegionName.Location = new System.Drawing.Point(128, 85);
            this.txtRegionName.Name = "txtRegionName";
            this.txtRegionName.Size = new System.Drawing.Size(152, 20);
            this.txtRegionName.TabIndex = 3;
            // 
            // cmbPlayerGender
            // 
            this.cmbPlayerGender.DataSource = this.dsSpeechRules1.dtGenderTypes;
            this.cmbPlayerGender.DisplayMember = "genderName";
            this.cmbPlayerGender.Location = new System.Drawing.Point(128, 156);
            this.cmbPlayerGender.Name = "cmbPlayerGender";
            this.cmbPlayerGender.Size = new System.Drawing.Size(152, 21);
            this.cmbPlayerGender.TabIndex = 9;
            this.cmbPlayerGender.ValueMember = "genderID";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(2, 87);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(120, 17);
            this.label8.TabIndex = 2;
            this.label8.Text = "NPC is in this Region:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(2, 18);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(120, 16);
            this.label7.TabIndex = 0;
            this.label7.Text = "NPC has this Name:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtNPCName
            // 
            this.txtNPCName.Location = new System.Drawing.Point(128, 16);
            this.txtNPCName.Name = "txtNPCName";
            this.txtNPCName.Size = new System.Drawing.Size(152, 20);
            this.txtNPCName.TabIndex = 1;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(2, 158);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(120, 16);
            this.label5.TabIndex = 8;
            this.label5.Text = "Player is this Gender:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblVariables
            // 
            this.lblVariables.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVariables.Location = new System.Drawing.Point(296, 44);
            this.lblVariables.Name = "lblVariables";
            this.lblVariables.Size = new System.Drawing.Size(285, 16);
            this.lblVariables.TabIndex = 5;
            this.lblVariables.Text = "{0} = NPC Name; {1} = Player Name; {2} = Region Name";
            this.lblVariables.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnExit
            // 
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnExit.Location = new System.Drawing.Point(493, 583);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(96, 24);
            this.btnExit.TabIndex = 9;
            this.btnExit.Text = "Exit";
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnWriteXML
            // 
            this.btnWriteXML.Location = new System.Drawing.Point(242, 583);
            this.btnWriteXML.Name = "btnWriteXML";
            this.btnWriteXML.Size = new System.Drawing.Size(96, 24);
            this.btnWriteXML.TabIndex = 6;
            this.btnWriteXML.Text = "Write XML";
            this.btnWriteXML.Click += new System.EventHandler(this.btnWriteXML_Click);
            // 
            // btnReadXML
            // 
            this.btnReadXML.Location = new System.Drawing.Point(18, 583);
            this.btnReadXML.Name = "btnReadXML";
            this.btnReadXML.Size = new System.Drawing.Size(96, 24);
            this.btnReadXML.TabIndex = 5;
            this.btnReadXML.Text = "Read XML";
            this.btnReadXML.Click += new System.EventHandler(this.btnReadXML_Click);
            // 
            // chkShowWarnings
            // 
            this.chkShowWarnings.Location = new System.Drawing.Point(359, 586);
            this.chkShowWarnings.Name = "chkShowWarnings";
            this.chkShowWarnings.Size = new System.Drawing.Size(128, 19);
            this.chkShowWarnings.TabIndex = 8;
            this.chkShowWarnings.Text = "Disable All Warnings";
            this.chkShowWarnings.CheckedChanged += new System.EventHandler(this.chkShowWarnings_CheckedChanged);
            // 
            // btnMergeXML
            // 
            this.btnMergeXML.Location = new System.Drawing.Point(130, 583);
            this.btnMergeXML.Name = "btnMergeXML";
            this.btnMergeXML.Size = new System.Drawing.Size(96, 24);
            this.btnMergeXML.TabIndex = 10;
            this.btnMergeXML.Text = "Merge XML";
            this.btnMergeXML.UseVisualStyleBackColor = true;
            this.btnMergeXML.Click += new System.EventHandler(this.btnMergeXML_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "XML";
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            this.openFileDialog1.InitialDirectory = ".\\Data";
            // 
            // dsSpeechRules2
            // 
            this.dsSpeechRules2.DataSetName = "dsSpeechRules";
            this.dsSpeechRules2.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(2, 64);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(120, 16);
            this.label10.TabIndex = 20;
            this.label10.Text = "NPC has this Tag:";
            this.label10.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtNPCTag
            // 
            this.txtNPCTag.Location = new System.Drawing.Point(128, 62);
            this.txtNPCTag.Name = "txtNPCTag";
            this.txtNPCTag.Size = new System.Drawing.Size(152, 20);
            this.txtNPCTag.TabIndex = 21;
            // 
            // frmRules
            // 
            this.AcceptButton = this.btnReadXML;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnExit;
            this.ClientSize = new System.Drawing.Size(606, 616);
            this.Controls.Add(this.chkShowWarnings);
            this.Controls.Add(this.btnMergeXML);
            this.Controls.Add(this.btnWriteXML);
            this.Controls.Add(this.btnReadXML);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lblHeading);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmRules";
            this.Text = "Townsperson Speech Editor";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dsSpeechRules1)).EndInit();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dsSpeechRules2)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Windows Forms needs a single-threaded apartment for the common dialogs its controls use.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop until this form closes, which ends the program.
			Application.Run( new frmRules( ));
		}


		/// <summary>
		/// Refreshes the whole editor from the current rule. It needs the views built by Read XML
		/// and at least one row in the rule list, because the selected rule row is read without a
		/// check.
		/// </summary>
		private void SetBindings()
		{
			string currentRule = "";
			string currentItem = "";

			// Matches the list selection to the binding manager's current position in dvRules, so
			// the list and the data agree on the current rule.
			lbRules.SelectedIndex = BindingContext[lbRules.DataSource].Position;
			drCurrent = (System.Data.DataRowView)lbRules.SelectedItem;
			// Column 0 of a rule row is its index and column 1 its name; the cast needs an Int32
			// index.
			ruleIndex = (Int32)drCurrent[0];
			currentRule = drCurrent[1].ToString();
			// The "{Default Rule}" entry cannot be renamed, deleted or given triggers; its
			// response buttons stay enabled.
			EnableUpdateButtons(currentRule != "{Default Rule}");
			txtNewRule.Text = currentRule;

			// Example: ruleIndex 7 gives the filter "index = '7'", so the trigger list shows only
			// rows whose index is 7; the quoted value is converted to the column type when
			// compared.
			dvTriggers.RowFilter = "index = '" + ruleIndex + "'";
			// CurrentRows hides rows marked deleted, so a Delete shows in the lists at once even
			// though the row stays in the table until changes are accepted.
			dvTriggers.RowStateFilter = DataViewRowState.CurrentRows;
			dvTriggers.Sort = "trigger";
			// New trigger rows take the current rule's index from this default; btnAddTrigger
			// never sets index itself, so this line is what attaches a new trigger to its rule.
			dsSpeechRules1.Tables["dtTriggers"].Columns["index"].DefaultValue = ruleIndex;

			lbTriggers.DataSource = dvTriggers;
			lbTriggers.DisplayMember = "trigger";

			dvResponses.RowFilter = "index = '" + ruleIndex + "'";
			dvResponses.RowStateFilter = DataViewRowState.CurrentRows;
			dvResponses.Sort = "response";
			// The same default links responses added by btnAddResponse to the selected rule.
			dsSpeechRules1.Tables["dtResponses"].Columns["index"].DefaultValue = ruleIndex;
			
			lbResponses.DataSource = dvResponses;
			lbResponses.DisplayMember = "response";

			// With no triggers the position is -1, which clears the selection, so the cast below
			// yields null.
			lbTriggers.SelectedIndex = BindingContext[lbTriggers.DataSource].Position;
			drCurrent = (System.Data.DataRowView)lbTriggers.SelectedItem;
			// Indexing a null row view throws, and the catch turns that into an empty trigger box.
			try 
			{
				currentItem = drCurrent[1].ToString();
			}
			catch
			{
				currentItem = "";
			}
			txtNewTrigger.Text = currentItem;

			// Responses are handled the same way: an empty list leaves the response box blank.
			lbResponses.SelectedIndex = BindingContext[lbResponses.DataSource].Position;
			drCurrent = (System.Data.DataRowView)lbResponses.SelectedItem;
			try
			{
				currentItem = drCurrent[1].ToString();
			}
			catch
			{
				currentItem = "";
			}
			txtNewResponse.Text = currentItem;

			// Fills the condition and result editors from the response just selected.
			UpdateBoxes();
		}

		/// <summary>
		/// Rebinds the rule list to dvRules, showing every rule that is not deleted, sorted by
		/// name. Called after reading and after a rename, where the new name may change the order.
		/// </summary>
		private void UpdateRuleBindings()
		{
			dvRules.RowStateFilter = DataViewRowState.CurrentRows;
			// Clearing the filter undoes any filter left on dvRules, such as the one
			// btnEditRule_Click sets just before calling here.
			dvRules.RowFilter = null;
			dvRules.Sort = "rule";
			lbRules.DataSource = dvRules;
			lbRules.DisplayMember = "rule";

		}

		/// <summary>
		/// Switches the buttons that must not act on the default rule; the response buttons and Add
		/// Rule are left as they are.
		/// </summary>
		private void EnableUpdateButtons(bool enable)
		{
			btnAddTrigger.Enabled = enable;
			btnEditTrigger.Enabled = enable;
			btnDelTrigger.Enabled = enable;
			btnEditRule.Enabled = enable;
			btnDelRule.Enabled = enable;
			return;
		}

		/// <summary>
		/// Switches every editing button plus Merge and Write together; Read XML and Exit are not
		/// touched, so the form can always load or quit.
		/// </summary>
		private void InitializeButtons (bool enable)
		{
			btnMergeXML.Enabled = enable;
			btnWriteXML.Enabled = enable;
			btnAddRule.Enabled = enable;
			btnEditRule.Enabled = enable;
			btnDelRule.Enabled = enable;
			btnAddTrigger.Enabled = enable;
			btnEditTrigger.Enabled = enable;
			btnDelTrigger.Enabled = enable;
			btnAddResponse.Enabled = enable;
			btnEditResponse.Enabled = enable;
			btnDelResponse.Enabled = enable;
		}

		private void btnWriteXML_Click(object sender, System.EventArgs e)
		{
            // Saves the working data with an inline schema to Data\SpeechRules.xml under the
            // current directory, replacing the file, then marks the data clean.
            dsSpeechRules1.WriteXml("Data\\SpeechRules.xml", System.Data.XmlWriteMode.WriteSchema);
			if (enableWarnings)
			{
				string str = "The Speech Rules database has been saved.";
				string cap = "Write XML";
				MessageBox.Show(this, str, cap);
			}
			dirtyData = false;
		}

		private void btnReadXML_Click(object sender, System.EventArgs e)
		{
			// The prompt appears only with warnings on; with them off, unsaved changes are dropped
			// without asking.
			if (dirtyData && enableWarnings)
			{
				string str = "Any changes since the last \nRead or Write will be lost.";
				string cap = "Confirm Read XML";
				MessageBoxButtons btn = MessageBoxButtons.OKCancel;
				DialogResult result = MessageBox.Show(this, str, cap, btn, 
					MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
				if (result != DialogResult.OK)
				{
					return;
				}
			}
			else if (didImportXML && !didReadXML)
			{
				// Rules merged into an empty session exist only in memory, so a read would drop
				// them; the question is asked only with warnings on.
				if (enableWarnings)
				{
					string str = "Any Rules currently in memory \n(from XML Import) will be lost.";
					string cap = "Confirm Read XML";
					MessageBoxButtons btn = MessageBoxButtons.OKCancel;
					DialogResult result = MessageBox.Show(this, str, cap, btn, 
						MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
					if (result != DialogResult.OK)
					{
						return;
					}
				}
			}

			// The dataset is cleared before the read, so if reading fails the in-memory rules are
			// already gone.
			dirtyData = false;
			dsSpeechRules1.Clear( );
			try 
			{
                // The reader uses SafeReaderSettings, so a DTD in the file makes the read throw
                // and lands in the catch below.
                using (XmlReader reader = XmlReader.Create("Data\\SpeechRules.xml", SafeReaderSettings()))
                {
                    dsSpeechRules1.ReadXml(reader, XmlReadMode.InferSchema);
                }
			}
			catch (Exception ex) 
			{

				// OK leaves the form open so Read XML can be tried again, and Cancel closes the
				// application; this prompt ignores the warnings setting.
				string str = "Press OK to retry or Cancel to Exit\n\n" + ex.Message;
				string cap = "Error Reading XML";
				MessageBoxButtons btn = MessageBoxButtons.OKCancel;
				DialogResult result = MessageBox.Show(this, str, cap, btn, 
					MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
				if (result == DialogResult.OK)
				{
					return;
				}
				else if (result == DialogResult.Cancel)
				{
					Close();
					return;
				}
			}
			// Fresh views over the tables just loaded replace any from an earlier read, so the
			// list bindings below are rebuilt as well.
			dvRules = new DataView( dsSpeechRules1.Tables[ "dtRules" ] );

			dvTriggers = new DataView( dsSpeechRules1.Tables[ "dtTriggers" ] );

			dvResponses = new DataView( dsSpeechRules1.Tables[ "dtResponses" ] );

			UpdateRuleBindings();
			SetBindings();
			// The editing buttons have views to work with only from this point, so they are
			// enabled here.
			InitializeButtons(true);
			didReadXML = true;

			// Data with no dtControl table or no control row reports 1.0 and is migrated and
			// rewritten by dbFix11 straight after loading.
			if (getdbVersion() == 1.0)
			{
				dbFix11();
			}
		}

		private static XmlReaderSettings SafeReaderSettings()
		{
			// Reader settings for every XML load: a DTD raises an XmlException instead of being
			// processed, and the null resolver means no external resources are fetched while
			// reading.
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			return settings;
		}

		private void btnMergeXML_Click(object sender, System.EventArgs e)
		{
			if (enableWarnings)
			{
				// Confirmation is asked only when rules are already in memory.
				if (didImportXML || didReadXML)
				{
					string str = "Imported Rules will be Merged with \nany Rules currently in memory.";
					string cap = "Confirm Import XML";
					MessageBoxButtons btn = MessageBoxButtons.OKCancel;
					DialogResult result = MessageBox.Show(this, str, cap, btn, 
						MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
					if (result != DialogResult.OK)
					{
						return;
					}
				}
			}
			string filename;
			// This local dialog hides the designer's openFileDialog1 field. RestoreDirectory puts
			// the current directory back after browsing, which matters because the fixed read and
			// write paths are relative to it.
			OpenFileDialog openFileDialog1 = new OpenFileDialog( );
			openFileDialog1.InitialDirectory = ".\\Data";
			openFileDialog1.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
			openFileDialog1.FilterIndex = 1 ;
			openFileDialog1.RestoreDirectory = true ;
			if (openFileDialog1.ShowDialog( ) == DialogResult.OK)
			{
				filename = openFileDialog1.FileName;
				if (filename != "")
				{
					// The import set is emptied first so rules from an earlier merge are not
					// imported a second time.
					dsSpeechRules2.Clear();
					try
					{
						using (XmlReader reader = XmlReader.Create(filename, SafeReaderSettings()))
						{
							dsSpeechRules2.ReadXml(reader, XmlReadMode.InferSchema);
						}
					}
					catch (Exception ex)
					{
						// After a read error nothing is merged and the flags stay as they were.
						MessageBox.Show(this, ex.Message, "Error Reading XML", MessageBoxButtons.OK,
							MessageBoxIcon.Exclamation);
						return;
					}
					dsMerge();
					didImportXML = true;
				}
			}
		}

		/// <summary>
		/// Copies every imported rule, with its triggers and responses, into the working data under
		/// a newly assigned index, and builds a report of what was added.
		/// </summary>
		private void dsMerge()
		{
			Int32 i;
			string filter;
			string message = "";
			Int32 newIndex;
			DataRow[] drTriggers;
			DataRow[] drResponses;

			System.Data.DataView dvImport = new DataView(dsSpeechRules2.Tables["dtRules"]);

			foreach (DataRowView drv in dvImport)
			{
				string ruleName = drv["rule"].ToString();

				// Only the name is set; the index column is left for the target table to fill, so
				// imported indexes are not reused.
				DataRow drNewRule = dsSpeechRules1.Tables["dtRules"].NewRow( );
				drNewRule["rule"] = ruleName;
				try
				{
					// A rule that cannot be added, for example one whose name breaks a constraint,
					// is skipped along with all its triggers and responses.
					dsSpeechRules1.Tables["dtRules"].Rows.Add(drNewRule);
				}
				catch 
				{
					continue;
				}

				// Reads back the index the row received on insertion. Example: imported rule
				// "greeting" with index 3 may become index 12 here, and its children are then
				// copied with 12.
				newIndex = (Int32)drNewRule["index"];
				message = message + "Added Rule " + newIndex + ": " + ruleName + "\n";

				// The filter uses the imported rule's original index to find its children in the
				// import set, for example "index = 3".
				filter = "index = " + drv["index"].ToString();

				drTriggers = dsSpeechRules2.Tables["dtTriggers"].Select(filter);
				for (i = 0; i < drTriggers.Length; i++)
				{
					DataRow drNewTrigger = dsSpeechRules1.Tables["dtTriggers"].NewRow();
					// Children are moved to the new index; every other column is copied unchanged.
					drNewTrigger["index"] = newIndex;
					drNewTrigger["trigger"] = drTriggers[i]["trigger"];
					drNewTrigger["word"] = drTriggers[i]["word"];

					try 
					{
						// A trigger that fails to insert is skipped and left out of the report.
						dsSpeechRules1.Tables["dtTriggers"].Rows.Add(drNewTrigger);
					}
					catch
					{
						continue;
					}
					message = message + "Added Trigger: " + newIndex + ", " + drTriggers[i]["trigger"].ToString() + "\n";
				}

				// Responses follow the same pattern, copying each condition and result column.
				drResponses = dsSpeechRules2.Tables["dtResponses"].Select(filter);
				for (i = 0; i < drResponses.Length; i++)
				{
					DataRow drNewResponse = dsSpeechRules1.Tables["dtResponses"].NewRow();
					drNewResponse["index"] = newIndex;
					drNewResponse["response"] = drResponses[i]["response"];
					drNewResponse["npcName"] = drResponses[i]["npcName"];
					drNewResponse["npcRegion"] = drResponses[i]["npcRegion"];
					drNewResponse["playerGender"] = drResponses[i]["playerGender"];
					drNewResponse["npcAttitude"] = drResponses[i]["npcAttitude"];
					drNewResponse["npcAnimation"] = drResponses[i]["npcAnimation"];
					drNewResponse["npcGender"] = drResponses[i]["npcGender"];
					drNewResponse["timeOfDay"] = drResponses[i]["timeOfDay"];
					drNewResponse["npcReaction"] = drResponses[i]["npcReaction"];
					drNewResponse["questObject"] = drResponses[i]["questObject"];
					drNewResponse["packObject"] = drResponses[i]["packObject"];
					drNewResponse["questObjDelete"] = drResponses[i]["questObjDelete"];
					drNewResponse["objStatus"] = drResponses[i]["objStatus"];
					drNewResponse["npcTitle"] = drResponses[i]["npcTitle"];
                    drNewResponse["npcTag"] = drResponses[i]["npcTag"];

					try
					{
						// Responses that fail to insert are also skipped without a message.
						dsSpeechRules1.Tables["dtResponses"].Rows.Add(drNewResponse);
					}
					catch
					{
						continue;
					}
					message = message + "Added Response: " + newIndex + ", " + drResponses[i]["response"].ToString() + "\n";
				}
			}
			// With warnings on, the report appears even when it is empty because nothing was
			// added.
			if (enableWarnings)
			{
				MessageBox.Show(this, message, "Imported Rules", MessageBoxButtons.OK, 
					MessageBoxIcon.Asterisk);
			}
			// Refreshes triggers and responses for the selected rule; new rules appear in the rule
			// list through dvRules.
			SetBindings( );
		}


		/// <summary>
		/// Adds a rule named from the text box. The table supplies its index, and children are
		/// added later while the rule is selected.
		/// </summary>
		private void btnAddRule_Click(object sender, System.EventArgs e)
		{
			string newRule = txtNewRule.Text.Trim();
			// isEmpty only tests for null and "", so the Trim before it is what rejects names made
			// only of whitespace.
			if (isEmpty(newRule)) 
				return;

			if (lbRules.Items.Contains(newRule)) 
				return;

			System.Data.DataRow drNewRule;
			drNewRule = dsSpeechRules1.Tables["dtRules"].NewRow( );
			drNewRule["rule"] = newRule;
			try
			{
				// The rules table raises ConstraintException for a duplicate name, which is
				// reported below when warnings are on.
				dsSpeechRules1.Tables["dtRules"].Rows.Add(drNewRule);
			}
			catch (ConstraintException)
			{
				if (enableWarnings)
				{
					string str = "Unable to add a duplicate rule.\n";
					string cap;
					MessageBoxButtons btn = MessageBoxButtons.OK;
					str = str + '"' + newRule + '"' + " already exists.";
					cap = "Add Error";
					btn = MessageBoxButtons.OK;

					MessageBox.Show(this, str, cap, btn, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				}
			}
			lbRules.DisplayMember = "rule";
			lbRules.Refresh();
			txtNewRule.Text = "";
			dirtyData = true;
			// Rebinding reloads triggers and responses for whichever rule is now current.
			SetBindings();
		}

		

		/// <summary>
		/// Adds a trigger to the selected rule. Triggers are stored in lower case, and the index
		/// comes from the column default set by SetBindings.
		/// </summary>
		private void btnAddTrigger_Click(object sender, System.EventArgs e)
		{
			string newTrigger = txtNewTrigger.Text.Trim().ToLower();
			if (isEmpty(newTrigger)) 
				return;
			
			if (lbTriggers.Items.Contains(newTrigger)) 
				return;

			bool newWord = true;
			// The word flag marks single-word triggers. Example: "hello" stores word = true, and
			// "good morning" stores word = false because it contains a space.
			if (newTrigger.IndexOf(' ') > -1)
				newWord = false;

			System.Data.DataRow drNewTrigger;
			drNewTrigger = dsSpeechRules1.Tables["dtTriggers"].NewRow( );
			drNewTrigger["trigger"] = newTrigger;
			drNewTrigger["word"] = newWord;
			try
			{
				dsSpeechRules1.Tables["dtTriggers"].Rows.Add(drNewTrigger);
			}
			catch (ConstraintException)
			{
				if (enableWarnings)
				{
					string str = "Unable to add a duplicate trigger.\n";
					string cap;
					MessageBoxButtons btn = MessageBoxButtons.OK;
					str = str + '"' + newTrigger + '"' + " already exists.";
					cap = "Add Error";
					btn = MessageBoxButtons.OK;

					MessageBox.Show(this, str, cap, btn, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				}
			}
			txtNewTrigger.Text = "";
			dirtyData = true;
			SetBindings();
		}

		/// <summary>
		/// Adds a response with the current condition and result settings to the selected rule.
		/// </summary>
		private void btnAddResponse_Click(object sender, System.EventArgs e)
		{
			string newResponse = txtNewResponse.Text.Trim();
			
			// An empty response is stored as the literal "{blank}" so the row still has visible
			// text in the list.
			if (isEmpty(newResponse)) 
				newResponse = "{blank}";

			if (lbResponses.Items.Contains(newResponse)) 
				return;

			// With no quest object the status is forced to ID 0, which dbFix11 names "Ignored".
			if (isEmpty(txtQuestObject.Text))
			{
				cmbObjectStatus.SelectedValue = 0;
			}

			System.Data.DataRow drNewResponse;
			drNewResponse = dsSpeechRules1.Tables["dtResponses"].NewRow( );
			drNewResponse["response"] = newResponse;
			drNewResponse["npcName"] = nz(txtNPCName.Text.Trim());
			drNewResponse["npcRegion"] = nz(txtRegionName.Text.Trim());
			// Combo boxes contribute their ValueMember IDs, not their display names.
			drNewResponse["playerGender"] = cmbPlayerGender.SelectedValue;
			drNewResponse["npcAttitude"] = cmbNPCAttitude.SelectedValue;
			drNewResponse["npcAnimation"] = cmbNPCAnimation.SelectedValue;
			drNewResponse["npcGender"] = cmbNPCGender.SelectedValue;
			drNewResponse["timeOfDay"] = cmbTimeOfDay.SelectedValue;
			drNewResponse["npcReaction"] = cmbNPCReaction.SelectedValue;
			drNewResponse["questObject"] = nz(txtQuestObject.Text.Trim());
			drNewResponse["packObject"] = nz(txtPackObject.Text.Trim());
			drNewResponse["questObjDelete"] = chkDelObject.Checked;
			drNewResponse["objStatus"] = cmbObjectStatus.SelectedValue;
			drNewResponse["npcTitle"] = nz(txtNPCTitle.Text.Trim());
            drNewResponse["npcTag"] = nz(txtNPCTag.Text.Trim());

			dsSpeechRules1.Tables["dtResponses"].Rows.Add(drNewResponse);
			dirtyData = true;
			// The editors are cleared first, and SetBindings then refills them from the response
			// the list selects.
			ClearBoxes();
			SetBindings();
		}

		/// <summary>
		/// Overwrites the selected response's text and all its settings with the editor values
		/// after confirmation.
		/// </summary>
		private void btnEditResponse_Click(object sender, System.EventArgs e)
		{
			Int32 curSel = 0;
			string updateResponse = txtNewResponse.Text.Trim();
			if (isEmpty(updateResponse)) 
				updateResponse = "{blank}";
			if (lbResponses.Items.Contains(updateResponse)) 
				return;

			// Null when no response is selected, leaving nothing to update.
			System.Data.DataRowView drUpdRespond = (DataRowView)lbResponses.SelectedItem;
			if (drUpdRespond == null)
				return;
			string oldResponse = getString(drUpdRespond["response"]);
			if (enableWarnings)
			{
				string str = "Are you sure you want to update this response?\n";
				string cap;
				MessageBoxButtons btn;
				DialogResult result;
				str = str + '"' + oldResponse + '"';
				cap = "Confirm Update";
				btn = MessageBoxButtons.YesNo;
				result = MessageBox.Show(this, str, cap, btn, 
					MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (result == DialogResult.No)
				{
					return;
				}
			}

			if (isEmpty(txtQuestObject.Text))
			{
				cmbObjectStatus.SelectedValue = 0;
			}

			// Writing through the DataRowView changes the underlying row in dtResponses directly.
			drUpdRespond["response"] = updateResponse;
			drUpdRespond["npcName"] = nz(txtNPCName.Text.Trim());
			drUpdRespond["npcRegion"] = nz(txtRegionName.Text.Trim());
			drUpdRespond["playerGender"] = cmbPlayerGender.SelectedValue;
			drUpdRespond["npcAttitude"] = cmbNPCAttitude.SelectedValue;
			drUpdRespond["npcAnimation"] = cmbNPCAnimation.SelectedValue;
			drUpdRespond["npcGender"] = cmbNPCGender.SelectedValue;
			drUpdRespond["timeOfDay"] = cmbTimeOfDay.SelectedValue;
			drUpdRespond["npcReaction"] = cmbNPCReaction.SelectedValue;
			drUpdRespond["questObject"] = nz(txtQuestObject.Text.Trim());
			drUpdRespond["packObject"] = nz(txtPackObject.Text.Trim());
			drUpdRespond["questObjDelete"] = chkDelObject.Checked;
			drUpdRespond["objStatus"] = cmbObjectStatus.SelectedValue;
			drUpdRespond["npcTitle"] = nz(txtNPCTitle.Text.Trim());
            drUpdRespond["npcTag"] = nz(txtNPCTag.Text.Trim());
			dirtyData = true;
			ClearBoxes();
			// The list position is saved and restored around the rebind. Because responses sort by
			// text, the restored position can hold a different row if the edit moved it.
			curSel = lbResponses.SelectedIndex;
			// SetBindings replaces this filter with the current rule's filter right away.
			dvResponses.RowFilter = "index = '0'";
			SetBindings();
			lbResponses.SelectedIndex = curSel;
		}
		private void lbRules_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Changing the rule reloads its triggers and responses, and the editors are cleared
			// first so nothing from the previous rule is left.
			ClearBoxes();
			SetBindings();
		}

		private void btnExit_Click(object sender, System.EventArgs e)
		{
			// Exit is also the form's cancel button, so Escape runs this. With unsaved changes and
			// warnings on, the form closes only after OK; with warnings off it closes at once.
			if (dirtyData && enableWarnings)
			{
				string str = "The XML file has not been updated \nwith the latest changes.";
				string cap = "Confirm Exit";
				MessageBoxButtons btn = MessageBoxButtons.OKCancel;
				DialogResult result = MessageBox.Show(this, str, cap, btn, 
					MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
				if (result == DialogResult.OK)
				{
					Close();
				}
			}
			else
			{
				Close();
			}
		}

		/// <summary>
		/// Resets all controls.
		/// </summary>
		private void ClearBoxes()
		{
			// Each combo below is set to ID 0, which selects the lookup row with that ID, for
			// example "Ignored" for object status.
			txtNewResponse.Text = "";
			txtNPCName.Text = "";
			txtRegionName.Text = "";
			// playerGender
			cmbPlayerGender.SelectedValue = 0;
			//npcAttitude
			cmbNPCAttitude.SelectedValue = 0;
			// npcAnimation
			cmbNPCAnimation.SelectedValue = 0;
			// npcGender
			cmbNPCGender.SelectedValue = 0;
			// timeOfDay
			cmbTimeOfDay.SelectedValue = 0;
			//npcReaction
			cmbNPCReaction.SelectedValue = 0;
			//questObject
			txtQuestObject.Text = "";
			//packObject
			txtPackObject.Text = "";
			//questObjDelete
			chkDelObject.Checked = false;
			//objStatus
			cmbObjectStatus.SelectedValue = 0;
			//npcTitle
			txtNPCTitle.Text = "";
            // npcTag
            txtNPCTag.Text = "";

		}

		/// <summary>
		/// Update all of the controls to reflect the new
		/// selection
		/// </summary>
		private void UpdateBoxes()
		{
			System.Data.DataRowView drCurResponse;
			try
			{
				// With no response selected, SelectedItem is null and the first indexer access
				// throws into the catch; a null or non-bool questObjDelete ends up there too.
				drCurResponse = (DataRowView)lbResponses.SelectedItem;
				txtNewResponse.Text = getString(drCurResponse["response"]);
				txtNPCName.Text = getString(drCurResponse["npcName"]);
				txtRegionName.Text = getString(drCurResponse["npcRegion"]);
				//playerGender
				cmbPlayerGender.SelectedValue = drCurResponse["playerGender"];
				//npcAttitude
				cmbNPCAttitude.SelectedValue = drCurResponse["npcAttitude"];
				// npcAnimation
				cmbNPCAnimation.SelectedValue = drCurResponse["npcAnimation"];
				// npcGender
				cmbNPCGender.SelectedValue = drCurResponse["npcGender"];
				// timeOfDay
				cmbTimeOfDay.SelectedValue = drCurResponse["timeOfDay"];
				//npcReaction
				cmbNPCReaction.SelectedValue = drCurResponse["npcReaction"];
				//questObject
				txtQuestObject.Text = getString(drCurResponse["questObject"]);
				//packObject
				txtPackObject.Text = getString(drCurResponse["packObject"]);
				//questObjDelete
				chkDelObject.Checked = (bool)drCurResponse["questObjDelete"];
				//objStatus
				cmbObjectStatus.SelectedValue = drCurResponse["objStatus"];
				//npcTitle
				txtNPCTitle.Text = getString(drCurResponse["npcTitle"]);
                // npcTag
                txtNPCTag.Text = getString(drCurResponse["npcTag"]);
			}
			catch 
			{
				// A rule with no responses therefore shows this notice on every rebind while
				// warnings are on.
				if (enableWarnings)
				{
					string str = "No data to display.";
					string cap = "Notice";
					MessageBoxButtons btn = MessageBoxButtons.OK;
					MessageBox.Show(this, str, cap, btn, 
						MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
				}
			}
		}

		/// <summary>
		/// Maps null to "" so string columns never receive null from the editors.
		/// </summary>
		private string nz(string test) 
		{
			if (test == null)
			{
				return "";
			}
			else
			{
				return test;
			}
		}

		/// <summary>
		/// Only null and "" count as empty; "  " does not, so callers trim before testing.
		/// </summary>
		private bool isEmpty(string str)
		{
			if (str == null || str == "" )
				return true;

			return false;
		}

		/// <summary>
		/// ToString on null throws and the catch returns ""; DBNull values already convert to "".
		/// </summary>
		private string getString(object obj)
		{
			string str ="";

			try
			{
				str = obj.ToString();
			}
			catch
			{
				str = "";
			}

			return str;
		}

		private void txtNewResponse_Enter(object sender, System.EventArgs e)
		{
			// Makes Enter in the multiline response box press Add New, because the box does not
			// take Return itself.
			this.AcceptButton = btnAddResponse;
		}

		private void txtNewTrigger_Enter(object sender, System.EventArgs e)
		{
			// Enter in the trigger box then adds the trigger instead of reading the XML file.
			this.AcceptButton = btnAddTrigger;
		}

		private void txtNewRule_Enter(object sender, System.EventArgs e)
		{
			// Enter in the rule box then adds the rule.
			this.AcceptButton = btnAddRule;
		}


		/// <summary>
		/// Deletes the selected trigger after confirmation. The row is marked deleted and leaves
		/// the list through the CurrentRows state filter.
		/// </summary>
		private void btnDelTrigger_Click(object sender, System.EventArgs e)
		{
			System.Data.DataRowView drDelete = (DataRowView)lbTriggers.SelectedItem;
			if (drDelete == null)
				return;
			// Column 1 of a trigger row is the trigger text shown in the prompt.
			string trigName = drDelete[1].ToString();
			if (enableWarnings)
			{
				string str = "Are you sure you want to Delete the trigger\n";
				string cap;
				MessageBoxButtons btn;
				DialogResult result;
				str = str + '"' + trigName + '"' + "?";
				cap = "Confirm Delete";
				btn = MessageBoxButtons.OKCancel;
				result = MessageBox.Show(this, str, cap, btn, 
					MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (result == DialogResult.Cancel)
				{
					return;
				}
			}
			drDelete.Delete();
			dirtyData = true;
			SetBindings();
		}

		/// <summary>
		/// Deletes the selected response the same way; column 1 of a response row is its text.
		/// </summary>
		private void btnDelResponse_Click(object sender, System.EventArgs e)
		{
			System.Data.DataRowView drDelete = (DataRowView)lbResponses.SelectedItem;
			if (drDelete == null)
				return;
			string resName = drDelete[1].ToString();
			if (enableWarnings)
			{
				string str = "Are you sure you want to Delete the response\n";
				string cap;
				MessageBoxButtons btn;
				DialogResult result;
				str = str + '"' + resName + '"' + "?";
				cap = "Confirm Delete";
				btn = MessageBoxButtons.OKCancel;
				result = MessageBox.Show(this, str, cap, btn, 
					MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (result == DialogResult.Cancel)
				{
					return;
				}
			}
			drDelete.Delete();
			dirtyData = true;
			SetBindings();
		}

		/// <summary>
		/// Deletes the selected rule after confirmation. EnableUpdateButtons disables this button
		/// for "{Default Rule}", and a rule must be selected.
		/// </summary>
		private void btnDelRule_Click(object sender, System.EventArgs e)
		{
			System.Data.DataRowView drDelete = (DataRowView)lbRules.SelectedItem;
			string rule = drDelete[1].ToString();
			if (enableWarnings)
			{
				string str = "Are you sure you want to Delete the rule\n";
				string cap;
				MessageBoxButtons btn;
				DialogResult result;
				str = str + '"' + rule + '"' + "?";
				str = str + "\n\nAll related triggers and responses will also be deleted.";
				cap = "Confirm Delete";
				btn = MessageBoxButtons.OKCancel;
				result = MessageBox.Show(this, str, cap, btn, 
					MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
				if (result == DialogResult.Cancel)
				{
					return;
				}
			}
			drDelete.Delete();
			lbRules.DisplayMember = "rule";
			lbRules.Refresh();
			dirtyData = true;
			// SetBindings then selects the rule at the binding manager's new position and loads
			// its children.
			SetBindings();
		}

		/// <summary>
		/// Copies the chosen trigger into the edit box, then clears the response editors.
		/// </summary>
		private void lbTriggers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			System.Data.DataRowView drSelTrigger = (DataRowView)lbTriggers.SelectedItem;
			if (drSelTrigger != null)
			{
				try
				{
					txtNewTrigger.Text = getString(drSelTrigger["trigger"]);
				}
				catch (Exception ex)
				{
					if (enableWarnings)
					{
						MessageBox.Show(this, ex.Message, "Exception Caught",
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			else
			{
				txtNewTrigger.Text = "";
			}
			ClearBoxes();
		}

		/// <summary>
		/// Loads the selected response's conditions and results into the editors; with no selection
		/// it clears them instead of showing a notice.
		/// </summary>
		private void lbResponses_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			System.Data.DataRowView drSelResponse = (DataRowView)lbResponses.SelectedItem;
			if (drSelResponse != null)
			{
				txtNewResponse.Text = getString(drSelResponse["response"]);
				txtNPCName.Text = getString(drSelResponse["npcName"]);
				txtRegionName.Text = getString(drSelResponse["npcRegion"]);
				//playerGender
				cmbPlayerGender.SelectedValue = drSelResponse["playerGender"];
				//npcAttitude
				cmbNPCAttitude.SelectedValue = drSelResponse["npcAttitude"];
				// npcAnimation
				cmbNPCAnimation.SelectedValue = drSelResponse["npcAnimation"];
				// npcGender
				cmbNPCGender.SelectedValue = drSelResponse["npcGender"];
				// timeOfDay
				cmbTimeOfDay.SelectedValue = drSelResponse["timeOfDay"];
				//npcReaction
				cmbNPCReaction.SelectedValue = drSelResponse["npcReaction"];
				//questObject
				txtQuestObject.Text = getString(drSelResponse["questObject"]);
				//packObject
				txtPackObject.Text = getString(drSelResponse["packObject"]);
				//questObjDelete
				chkDelObject.Checked = (bool)drSelResponse["questObjDelete"];
				//objStatus
				cmbObjectStatus.SelectedValue = drSelResponse["objStatus"];
				//npcTitle
				txtNPCTitle.Text = getString(drSelResponse["npcTitle"]);
                // npcTag
                txtNPCTag.Text = getString(drSelResponse["npcTag"]);

			}
			else
			{
				ClearBoxes();
			}
		}

		/// <summary>
		/// Renames the selected trigger after confirmation, lower-cased like new triggers.
		/// </summary>
		private void btnEditTrigger_Click(object sender, System.EventArgs e)
		{
			Int32 curSel = 0;
			string updateTrigger = txtNewTrigger.Text.Trim().ToLower();
			if (isEmpty(updateTrigger)) 
				return;

			if (lbTriggers.Items.Contains(updateTrigger)) 
				return;

			System.Data.DataRowView drUpdTrigger = (DataRowView)lbTriggers.SelectedItem;
			if (drUpdTrigger == null)
				return;
			string oldTrigger = drUpdTrigger[1].ToString();
			// Nothing is done when the name has not changed.
			if (oldTrigger == updateTrigger)
				return;

			if (enableWarnings)
			{
				string str = "Are you sure you want to update\n";
				string cap;
				MessageBoxButtons btn;
				DialogResult result;
				str = str + '"' + oldTrigger + '"';
				str = str + "\nto this\n";
				str = str + '"' + updateTrigger + '"';
				cap = "Confirm Update";
				btn = MessageBoxButtons.YesNo;
				result = MessageBox.Show(this, str, cap, btn, 
					MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (result == DialogResult.No)
				{
					return;
				}
			}
			try
			{
				// A duplicate trigger raises ConstraintException, and the edit is dropped without
				// a message.
				drUpdTrigger["trigger"] = updateTrigger;
			}
			catch (ConstraintException)
			{
				return;
			}
			txtNewTrigger.Text = "";
			dirtyData = true;
			// The list position is kept across the rebind and selected again afterwards.
			curSel = lbTriggers.SelectedIndex;
			dvTriggers.RowFilter = "index = '0'";
			SetBindings();
			lbTriggers.SelectedIndex = curSel;
		}

		/// <summary>
		/// Renames the selected rule after confirmation; the Update button is disabled for the
		/// default rule.
		/// </summary>
		private void btnEditRule_Click(object sender, System.EventArgs e)
		{
			Int32 curSel = 0;
			string updateRule = txtNewRule.Text.Trim();
			if (isEmpty(updateRule)) 
				return;
			if (lbRules.Items.Contains(updateRule)) 
				return;

			System.Data.DataRowView drUpdRule = (DataRowView)lbRules.SelectedItem;
			string oldRule = drUpdRule[1].ToString();
			if (oldRule == updateRule)
				return;

			if (enableWarnings)
			{
				string str = "Are you sure you want to update\n";
				string cap;
				MessageBoxButtons btn;
				DialogResult result;
				str = str + '"' + oldRule + '"';
				str = str + "\nto this\n";
				str = str + '"' + updateRule + '"';
				cap = "Confirm Update";
				btn = MessageBoxButtons.YesNo;
				result = MessageBox.Show(this, str, cap, btn, 
					MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (result == DialogResult.No)
				{
					return;
				}
			}
			try
			{
				// A name clash raises ConstraintException, and the rename is dropped without a
				// message.
				drUpdRule["rule"] = updateRule;
			}
			catch (ConstraintException)
			{
				return;
			}
			txtNewRule.Text = "";
			dirtyData = true;
			curSel = lbRules.SelectedIndex;
			dvRules.RowFilter = "index = '0'";

			// Rebinds the rule list so the renamed rule sorts into place, then selects the old
			// position again.
			UpdateRuleBindings();

			lbRules.SelectedIndex = curSel;
			
		}

		private void chkShowWarnings_CheckedChanged(object sender, System.EventArgs e)
		{
			// Checked means warnings are off, so the flag is the inverse.
			enableWarnings = !(chkShowWarnings.Checked);
		}

		private void txtNewResponse_TextChanged(object sender, System.EventArgs e)
		{
		
		}
        /// <summary>
        /// Returns the data version stored in the first dtControl row and keeps it in dbversion; a
        /// missing table or an empty one both count as 1.0.
        /// </summary>
        private double getdbVersion()
        {
            DataTableCollection dtc = dsSpeechRules1.Tables;
            if (dtc.Contains("dtControl"))
            {
                try
                {
                    // Rows[0] on an empty collection throws IndexOutOfRangeException, which is
                    // handled below.
                    DataRow dr = dsSpeechRules1.Tables["dtControl"].Rows[0];
                    dbversion = (double)dr["dbVersion"];
                }
                catch( System.IndexOutOfRangeException )
                {
                    dbversion = 1.0;
                }
            }
            else
            {
                dbversion = 1.0;
            }
            return dbversion;
        }
        /// <summary>
        /// Upgrades version 1.0 data to 1.1 in memory, moves the old file aside and writes the
        /// upgraded data in its place.
        /// </summary>
        private void dbFix11() {
            // dtControl is either emptied or created, so it ends up holding exactly one row.
            if ( dsSpeechRules1.Tables.Contains("dtControl") )
                dsSpeechRules1.Tables["dtControl"].Clear( );
            else
            {
                // Control table
                dsSpeechRules1.Tables.Add( "dtControl" );
                dsSpeechRules1.Tables["dtControl"].Columns.Add( "index", Type.GetType( "System.Int32" ) );
                dsSpeechRules1.Tables["dtControl"].Columns.Add( "dbVersion", Type.GetType( "System.Double" ) );
                dsSpeechRules1.Tables["dtControl"].Columns["index"].Unique = true;
            }

            // Add row to control table
            DataRow dr;
            dr = dsSpeechRules1.Tables["dtControl"].NewRow( );
            dr["index"] = 0;
            // Records version 1.1 so the next read skips this migration.
            dr["dbVersion"] = 1.1;
            dsSpeechRules1.Tables["dtControl"].Rows.Add(dr);

            // add dtObjStatusTypes
            if ( dsSpeechRules1.Tables.Contains("dtObjStatusTypes") )
                dsSpeechRules1.Tables["dtObjStatusTypes"].Clear();
            else 
            {
                dsSpeechRules1.Tables.Add( "dtObjStatusTypes" );
                dsSpeechRules1.Tables["dtObjStatusTypes"].Columns.Add( "statusID", Type.GetType( "System.Int32" ) );
                dsSpeechRules1.Tables["dtObjStatusTypes"].Columns.Add( "statusName", Type.GetType( "System.String" ) );
                dsSpeechRules1.Tables["dtObjStatusTypes"].Columns["statusID"].Unique = true;
            }
            // Lookup rows for the object status combo; ID 0 is the value that ClearBoxes and the
            // add and edit handlers fall back to.
            dr = dsSpeechRules1.Tables["dtObjStatusTypes"].NewRow( );
            dr["statusID"] = 0;
            dr["statusName"] = "Ignored";
            dsSpeechRules1.Tables["dtObjStatusTypes"].Rows.Add(dr);
            dr = dsSpeechRules1.Tables["dtObjStatusTypes"].NewRow( );
            dr["statusID"] = 1;
            dr["statusName"] = "Present";
            dsSpeechRules1.Tables["dtObjStatusTypes"].Rows.Add(dr);
            dr = dsSpeechRules1.Tables["dtObjStatusTypes"].NewRow( );
            dr["statusID"] = 2;
            dr["statusName"] = "Absent";
            dsSpeechRules1.Tables["dtObjStatusTypes"].Rows.Add(dr);

            // add response fields: objStatus, npcTitle, npcTag
            try 
            {
                // Columns.Add throws DuplicateNameException on the first name already present, and
                // the remaining adds in this block are then skipped.
                dsSpeechRules1.Tables["dtResponses"].Columns.Add( "objStatus", Type.GetType( "System.Int32" ) );
                dsSpeechRules1.Tables["dtResponses"].Columns.Add( "npcTitle", Type.GetType( "System.String" ) );
                dsSpeechRules1.Tables["dtResponses"].Columns.Add( "npcTag", Type.GetType( "System.String" ) );
            }
            catch (DuplicateNameException) 
            {
                // Do nothing
            }
            // remove objPresent, objMissing
            try
            {
                // Removing a column that is not present throws ArgumentException, which skips any
                // removal after it.
                dsSpeechRules1.Tables["dtResponses"].Columns.Remove("objPresent");
                dsSpeechRules1.Tables["dtResponses"].Columns.Remove("objMissing");
            }
            catch (ArgumentException)
            {
                // Do nothing
            }

            // Write default values for new fields in dtResponses
            DataView dv = new DataView(dsSpeechRules1.Tables["dtResponses"]);
            // Every existing response gets status 0 and an empty title and tag, overwriting any
            // values already there.
            foreach(DataRowView drv in dv)
            {
                drv["objStatus"] = 0;
                drv["npcTitle"] = "";
                drv["npcTag"] = "";
            }
            // Accepting the changes leaves these defaults as unchanged rows rather than pending
            // edits.
            dsSpeechRules1.Tables["dtResponses"].AcceptChanges();

            // make copy of old file before writing changes
            {
                // Absolute path of the file just read; the backup is moved next to it.
                string source = Directory.GetCurrentDirectory()+"\\Data\\SpeechRules.xml";
                string dest;
                // The backup name contains today's long date text, so a second migration on the
                // same day hits an existing name.
                dest = string.Format("\\Data\\SpeechRules.{0}.xml", DateTime.Now.ToLongDateString());
                try
                {
                    File.Move(source, Directory.GetCurrentDirectory()+dest);
                }
                catch
                {
                    // if same date file already exists
                    dest = string.Format("\\Data\\SpeechRules.{0}.xml", DateTime.Now.ToFileTime());
                    // The fallback name uses DateTime.ToFileTime, a count of 100-nanosecond
                    // intervals. If this Move also fails, the exception leaves the method.
                    File.Move(source, Directory.GetCurrentDirectory()+dest);
                }

                // save new file
                {
                    // A copy of the dataset is written, so dsSpeechRules1 and its bindings are
                    // left untouched.
                    DataSet myCopy = dsSpeechRules1.Copy();
                    myCopy.WriteXml("Data\\SpeechRules.xml", System.Data.XmlWriteMode.WriteSchema);

                    // message and actions
                    {
                        if (enableWarnings)
                        {
                            // dbversion still holds the old value here; for 1.0 the message reads
                            // "from version 1 to version 1.1" because a double 1.0 formats as "1".
                            string str = "The Speech Rules database has been updated\nfrom version "+ dbversion + " to version 1.1";
                            str = str + "\n\nThe previous file was saved as\n" + dest;
                            string cap = "Auto Update";
                            MessageBox.Show(this, str, cap);
                        }
                        // The file now matches memory, so there are no unsaved changes.
                        dirtyData = false;
                        dbversion = 1.1;
                    }
                }
            }
        }
	}
}
