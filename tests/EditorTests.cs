/*
 * Exercises the editor form end to end through its named controls, checking enable states, list
 * contents and the XML files it reads and writes. xUnit builds a new instance per test, so each
 * test gets a fresh temp folder, a fresh copy of the data file and a fresh form. A WinForms timer
 * ticks on the UI thread, also inside modal loops, so while a click blocks on a message box the
 * timer still finds the box, records its caption and closes it. Helpers look controls up by name,
 * set their text or selection and pump messages with DoEvents so the form catches up before
 * asserts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SpeechRulesEditor;
using Xunit;

// The form reads the current folder, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpeechRulesEditor.Tests
{
	/// <summary>
	/// Drives frmRules as a user does, in a folder of its own that holds a copy of the shipped file.
	/// Every message box is answered: with the answer a test gives for its caption, else Cancel.
	/// </summary>
	public class EditorTests : IDisposable
	{
		/// <summary>
		/// The random name keeps each test's files apart from every other test's.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		/// <summary>
		/// Saved so Dispose can put the process back where it started.
		/// </summary>
		private readonly string oldFolder = Directory.GetCurrentDirectory();
		private readonly frmRules form;
		/// <summary>
		/// System.Windows.Forms.Timer, whose ticks run on the form's thread, so it may touch open
		/// forms safely.
		/// </summary>
		private readonly Timer answerer = new Timer();
		/// <summary>
		/// Keyed by box caption; captions not listed get Cancel.
		/// </summary>
		private readonly Dictionary<string, DialogResult> answers = new Dictionary<string, DialogResult>();
		/// <summary>
		/// Captions in the order boxes appeared, for asserting exactly which prompts a step raised.
		/// </summary>
		private readonly List<string> shown = new List<string>();
		/// <summary>
		/// When set, this path is typed into the Open dialog instead of cancelling it.
		/// </summary>
		private string mergeFile;

		public EditorTests()
		{
			// The Data folder must exist before the copy, and the current directory is switched
			// before the form is built because the form finds its file relative to it.
			Directory.CreateDirectory(Path.Combine(folder, "Data"));
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "SpeechRules.xml"), DataFile);
			Directory.SetCurrentDirectory(folder);
			// Polls every 50 ms for new boxes.
			answerer.Interval = 50;
			answerer.Tick += AnswerBoxes;
			answerer.Start();
			form = new frmRules();
			form.Show();
		}

		public void Dispose()
		{
			answerer.Dispose();
			form.Dispose();
			// The folder is left first, because Windows won't delete the current directory.
			Directory.SetCurrentDirectory(oldFolder);
			Directory.Delete(folder, true);
		}

		private string DataFile
		{
			get { return Path.Combine(folder, "Data", "SpeechRules.xml"); }
		}

		private void AnswerBoxes(object sender, EventArgs e)
		{
			// Copied to a list because closing a box changes OpenForms during the loop.
			foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
			{
				// Skips the main form, non-modal forms and boxes already answered but not yet
				// closed, so each box is recorded once.
				if (box == form || !box.Modal || box.DialogResult != DialogResult.None)
					continue;
				shown.Add(box.Text);
				if (box.Text == "Open" && mergeFile != null)
				{
					Control[] controls = box.Controls.Cast<Control>().ToArray();
					// The editable combo box is the file-name field of the Open dialog.
					controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = mergeFile;
					controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
					continue;
				}
				DialogResult answer;
				// Setting DialogResult on a modal form closes it and returns that value to the
				// caller.
				box.DialogResult = answers.TryGetValue(box.Text, out answer) ? answer : DialogResult.Cancel;
			}
		}

		private T Find<T>(string name) where T : Control
		{
			// Searches nested containers too; an unknown name throws and fails the test.
			return (T)form.Controls.Find(name, true)[0];
		}

		private void Click(string button)
		{
			Find<Button>(button).PerformClick();
			// PerformClick runs the handler at once; DoEvents then handles the messages it queued.
			Application.DoEvents();
		}

		private void Warnings(bool on)
		{
			// The box is inverted: checked turns warnings off, so Warnings(true) unchecks it.
			Find<CheckBox>("chkShowWarnings").Checked = !on;
		}

		private void Type(string box, string text)
		{
			Find<TextBox>(box).Text = text;
		}

		private void Select(string list, string text)
		{
			// A missing text gives index -1, which clears the selection.
			Find<ListBox>(list).SelectedIndex = Array.IndexOf(Items(list), text);
			Application.DoEvents();
		}

		private string[] Items(string list)
		{
			return Rows(list).Select(row => row[1].ToString()).ToArray();
		}

		private DataRowView[] Rows(string list)
		{
			return Find<ListBox>(list).Items.Cast<DataRowView>().ToArray();
		}

		private DataRowView Selected(string list)
		{
			return (DataRowView)Find<ListBox>(list).SelectedItem;
		}

		private void ReadQuietly()
		{
			// Warnings off so reading raises no prompt.
			Warnings(false);
			Click("btnReadXML");
		}

		private void AddRule(string rule)
		{
			Type("txtNewRule", rule);
			Click("btnAddRule");
		}

		private DataSet Written(string file)
		{
			// A plain DataSet takes column types from a schema in the file, else reads every
			// column as a string, so typed asserts on its result check that a schema was written.
			DataSet written = new DataSet();
			written.ReadXml(file);
			return written;
		}

		[Fact]
		public void StartLeavesOnlyReadExitAndWarningsUsable()
		{
			Assert.Equal("Townsperson Speech Editor", form.Text);
			Assert.True(Find<Button>("btnReadXML").Enabled);
			Assert.True(Find<Button>("btnExit").Enabled);
			Assert.True(Find<CheckBox>("chkShowWarnings").Enabled);
			foreach (string name in new[] { "btnMergeXML", "btnWriteXML", "btnAddRule", "btnEditRule", "btnDelRule",
				"btnAddTrigger", "btnEditTrigger", "btnDelTrigger", "btnAddResponse", "btnEditResponse", "btnDelResponse" })
			{
				Assert.False(Find<Button>(name).Enabled, name);
			}
		}

		[Fact]
		public void ReadXmlListsTheShippedRulesAndFillsTheSelectedResponse()
		{
			// Warnings on yet no box expected: a clean read of the shipped file prompts nothing.
			Warnings(true);
			Click("btnReadXML");
			Assert.Empty(shown);
			Assert.Equal(new[] { "{Default Rule}" }, Items("lbRules"));
			Assert.Equal("{Default Rule}", Find<TextBox>("txtNewRule").Text);
			Assert.Equal(new[] { "Greetings, {1}. Welcome to {2}." }, Items("lbResponses"));
			Assert.Equal("Greetings, {1}. Welcome to {2}.", Find<TextBox>("txtNewResponse").Text);
			Assert.Equal(0, Find<ComboBox>("cmbPlayerGender").SelectedValue);
			Assert.Equal("Ignored", Find<ComboBox>("cmbObjectStatus").Text);
			Assert.True(Find<Button>("btnAddRule").Enabled);
			Assert.True(Find<Button>("btnWriteXML").Enabled);
		}

		[Fact]
		public void ReadXmlOfAMissingFileAsksToRetryOrExit()
		{
			File.Delete(DataFile);
			// OK keeps the form open with editing still disabled; Cancel on the next failure
			// closes the form.
			answers["Error Reading XML"] = DialogResult.OK;
			Click("btnReadXML");
			Assert.Equal(new[] { "Error Reading XML" }, shown);
			Assert.False(form.IsDisposed);
			Assert.False(Find<Button>("btnAddRule").Enabled);

			answers["Error Reading XML"] = DialogResult.Cancel;
			Click("btnReadXML");
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void ReadXmlOverUnsavedChangesAsksFirst()
		{
			ReadQuietly();
			AddRule("Merchant");
			Warnings(true);
			Click("btnReadXML");
			// The default Cancel answer aborts the read and keeps the unsaved rule.
			Assert.Equal(new[] { "Confirm Read XML" }, shown);
			Assert.Contains("Merchant", Items("lbRules"));

			answers["Confirm Read XML"] = DialogResult.OK;
			Click("btnReadXML");
			Assert.Equal(new[] { "{Default Rule}" }, Items("lbRules"));
		}

		[Fact]
		public void AutoUpdateUpgradesAVersion10File()
		{
			// An old-format file with no control table and two Boolean object columns instead of
			// objStatus.
			File.WriteAllText(DataFile, "<dsSpeechRules><dtRules><index>0</index><rule>Smith</rule></dtRules>"
				+ "<dtResponses><index>0</index><response>Fine steel.</response><questObjDelete>true</questObjDelete>"
				+ "<objPresent>true</objPresent><objMissing>false</objMissing></dtResponses></dsSpeechRules>");
			Warnings(true);
			Click("btnReadXML");
			Assert.Contains("Auto Update", shown);

			// The moved copy is named with today's long date, so the test assumes the read and
			// this line fall on the same day.
			string moved = Path.Combine(folder, "Data", "SpeechRules." + DateTime.Now.ToLongDateString() + ".xml");
			Assert.Contains("Smith", File.ReadAllText(moved));
			DataSet upgraded = Written(DataFile);
			Assert.Equal(1.1, upgraded.Tables["dtControl"].Rows[0]["dbVersion"]);
			Assert.Equal(new[] { "Ignored", "Present", "Absent" },
				upgraded.Tables["dtObjStatusTypes"].Rows.Cast<DataRow>().Select(row => row["statusName"]));
			DataTable responses = upgraded.Tables["dtResponses"];
			// The upgrade drops both old columns, sets objStatus to 0 here and fills npcTitle with
			// an empty string.
			Assert.False(responses.Columns.Contains("objPresent") || responses.Columns.Contains("objMissing"));
			Assert.Equal(0, responses.Rows[0]["objStatus"]);
			Assert.Equal("", responses.Rows[0]["npcTitle"]);
			Assert.Equal(new[] { "Smith" }, Items("lbRules"));
		}

		[Fact]
		public void RulesAreAddedSortedRenamedAndProtected()
		{
			ReadQuietly();
			AddRule("Merchant");
			AddRule("Alpha");
			// A whitespace-only name adds nothing.
			AddRule("  ");
			Assert.Equal(new[] { "{Default Rule}", "Alpha", "Merchant" }, Items("lbRules"));

			Warnings(true);
			AddRule("Merchant");
			Assert.Contains("Add Error", shown);
			Assert.Equal(3, Items("lbRules").Length);

			Select("lbRules", "Merchant");
			Assert.True(Find<Button>("btnEditRule").Enabled);
			// Answering No keeps the old name; Yes renames.
			answers["Confirm Update"] = DialogResult.No;
			Type("txtNewRule", "Trader");
			Click("btnEditRule");
			Assert.Contains("Merchant", Items("lbRules"));
			answers["Confirm Update"] = DialogResult.Yes;
			Type("txtNewRule", "Trader");
			Click("btnEditRule");
			Assert.Equal(new[] { "{Default Rule}", "Alpha", "Trader" }, Items("lbRules"));
			// Renaming to "alpha" hits the case-insensitive clash with "Alpha", so the list is
			// unchanged.
			Type("txtNewRule", "alpha");
			Click("btnEditRule");
			Assert.Equal(new[] { "{Default Rule}", "Alpha", "Trader" }, Items("lbRules"));

			// The default rule can't be renamed, deleted or given triggers, but can still get
			// responses.
			Select("lbRules", "{Default Rule}");
			foreach (string name in new[] { "btnEditRule", "btnDelRule", "btnAddTrigger", "btnEditTrigger", "btnDelTrigger" })
			{
				Assert.False(Find<Button>(name).Enabled, name);
			}
			Assert.True(Find<Button>("btnAddResponse").Enabled);
		}

		[Fact]
		public void DeletingARuleTakesItsTriggersAndResponses()
		{
			ReadQuietly();
			AddRule("Merchant");
			Select("lbRules", "Merchant");
			Type("txtNewTrigger", "buy");
			Click("btnAddTrigger");
			Type("txtNewResponse", "What will it be?");
			Click("btnAddResponse");

			Warnings(true);
			Click("btnDelRule");
			Assert.Equal(new[] { "Confirm Delete" }, shown);
			Assert.Contains("Merchant", Items("lbRules"));
			answers["Confirm Delete"] = DialogResult.OK;
			Click("btnDelRule");
			Assert.Equal(new[] { "{Default Rule}" }, Items("lbRules"));

			Warnings(false);
			Click("btnWriteXML");
			DataSet written = Written(DataFile);
			// The cascade removed Merchant's trigger and response, leaving only the default rule's
			// response.
			Assert.Equal(1, written.Tables["dtRules"].Rows.Count);
			Assert.Equal(0, written.Tables["dtTriggers"].Rows.Count);
			Assert.Equal(new object[] { "Greetings, {1}. Welcome to {2}." },
				written.Tables["dtResponses"].Rows.Cast<DataRow>().Select(row => row["response"]));
		}

		[Fact]
		public void TriggersAreStoredLowerCaseAndUniqueThenUpdatedAndDeleted()
		{
			ReadQuietly();
			AddRule("Merchant");
			AddRule("Guard");
			Select("lbRules", "Merchant");
			// Triggers are trimmed, lower-cased and listed sorted; the word flag is true for
			// "hello" and false for "good day".
			Type("txtNewTrigger", " Hello ");
			Click("btnAddTrigger");
			Type("txtNewTrigger", "Good Day");
			Click("btnAddTrigger");
			Assert.Equal(new[] { "good day", "hello" }, Items("lbTriggers"));
			Assert.Equal(new object[] { false, true }, Rows("lbTriggers").Select(row => row["word"]));

			Select("lbRules", "Guard");
			Warnings(true);
			// "HELLO" lower-cases to "hello", already used by Merchant, so the add fails across
			// rules.
			Type("txtNewTrigger", "HELLO");
			Click("btnAddTrigger");
			Assert.Contains("Add Error", shown);
			Assert.Empty(Items("lbTriggers"));
			// With no trigger selected, edit and delete must run without error.
			Type("txtNewTrigger", "hey");
			Click("btnEditTrigger");
			Click("btnDelTrigger");

			Warnings(false);
			Select("lbRules", "Merchant");
			Select("lbTriggers", "hello");
			// Renaming to an existing trigger leaves both unchanged.
			Type("txtNewTrigger", "Good Day");
			Click("btnEditTrigger");
			Assert.Equal(new[] { "good day", "hello" }, Items("lbTriggers"));
			Select("lbTriggers", "hello");
			Type("txtNewTrigger", "Hi");
			Click("btnEditTrigger");
			Assert.Equal(new[] { "good day", "hi" }, Items("lbTriggers"));
			Select("lbTriggers", "good day");
			Click("btnDelTrigger");
			Assert.Equal(new[] { "hi" }, Items("lbTriggers"));
		}

		[Fact]
		public void ResponsesAreAddedSelectedUpdatedAndDeleted()
		{
			ReadQuietly();
			AddRule("Merchant");
			Select("lbRules", "Merchant");
			// With no response selected, edit and delete must run without error.
			Click("btnEditResponse");
			Click("btnDelResponse");
			Type("txtNewResponse", "");
			Type("txtNPCName", "Bob");
			Type("txtQuestObject", "");
			Find<ComboBox>("cmbPlayerGender").SelectedValue = 2;
			// Status 1 is chosen but the quest object is empty, and the row is stored with status
			// 0.
			Find<ComboBox>("cmbObjectStatus").SelectedValue = 1;
			Click("btnAddResponse");
			Type("txtNewResponse", "Have you the key?");
			Type("txtQuestObject", "key");
			Find<ComboBox>("cmbObjectStatus").SelectedValue = 2;
			Click("btnAddResponse");

			Assert.Equal(new[] { "{blank}", "Have you the key?" }, Items("lbResponses"));
			DataRowView blank = Rows("lbResponses")[0];
			Assert.Equal(0, blank["objStatus"]);
			Assert.Equal(2, blank["playerGender"]);
			Assert.Equal(2, Rows("lbResponses")[1]["objStatus"]);

			Select("lbResponses", "{blank}");
			Assert.Equal("Bob", Find<TextBox>("txtNPCName").Text);
			// Gender value 2 displays as "Female".
			Assert.Equal("Female", Find<ComboBox>("cmbPlayerGender").Text);
			Assert.Equal("", Find<TextBox>("txtQuestObject").Text);
			Type("txtNewResponse", "Welcome, {1}.");
			Click("btnEditResponse");
			Assert.Equal(new[] { "Have you the key?", "Welcome, {1}." }, Items("lbResponses"));

			Select("lbResponses", "Have you the key?");
			Assert.Equal("key", Find<TextBox>("txtQuestObject").Text);
			Assert.Equal("Absent", Find<ComboBox>("cmbObjectStatus").Text);
			Click("btnDelResponse");
			Assert.Equal(new[] { "Welcome, {1}." }, Items("lbResponses"));
		}

		[Fact]
		public void WriteXmlSavesTheDataWithItsSchema()
		{
			ReadQuietly();
			AddRule("Merchant");
			Warnings(true);
			Click("btnWriteXML");
			Assert.Equal(new[] { "Write XML" }, shown);

			DataSet written = Written(DataFile);
			// A double type here proves the schema was written with the data.
			Assert.Equal(typeof(double), written.Tables["dtControl"].Columns["dbVersion"].DataType);
			Assert.Equal(new object[] { "{Default Rule}", "Merchant" },
				written.Tables["dtRules"].Rows.Cast<DataRow>().Select(row => row["rule"]));
			// After a save, Exit closes with no prompt.
			Click("btnExit");
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void MergeXmlAddsNewRulesUnderNewIndexesAndSkipsExistingNames()
		{
			mergeFile = Path.Combine(folder, "import.xml");
			File.WriteAllText(mergeFile, "<dsSpeechRules>"
				+ "<dtRules><index>0</index><rule>{Default Rule}</rule></dtRules>"
				+ "<dtRules><index>7</index><rule>Guard</rule></dtRules>"
				+ "<dtTriggers><index>0</index><trigger>skipped</trigger><word>true</word></dtTriggers>"
				+ "<dtTriggers><index>7</index><trigger>halt</trigger><word>true</word></dtTriggers>"
				+ "<dtResponses><index>7</index><response>Move along.</response><questObjDelete>false</questObjDelete>"
				+ "</dtResponses></dsSpeechRules>");
			ReadQuietly();
			Warnings(true);
			answers["Confirm Import XML"] = DialogResult.OK;
			Click("btnMergeXML");
			Assert.Equal(new[] { "Confirm Import XML", "Open", "Imported Rules" }, shown);

			Assert.Equal(new[] { "{Default Rule}", "Guard" }, Items("lbRules"));
			Select("lbRules", "Guard");
			// Guard gets a number from the table instead of keeping 7.
			Assert.NotEqual(7, Selected("lbRules")[0]);
			Assert.Equal(new[] { "halt" }, Items("lbTriggers"));
			Assert.Equal(new[] { "Move along." }, Items("lbResponses"));
			// The imported response follows its rule to the new index.
			Assert.Equal(Selected("lbRules")[0], Selected("lbResponses")[0]);
			Select("lbRules", "{Default Rule}");
			Assert.Empty(Items("lbTriggers"));

			// A truncated file must fail the merge and leave the loaded rules as they were.
			File.WriteAllText(mergeFile, "<dsSpeechRules><dtRules>");
			Click("btnMergeXML");
			Assert.Equal("Error Reading XML", shown.Last());
			Assert.Equal(new[] { "{Default Rule}", "Guard" }, Items("lbRules"));
		}

		[Fact]
		public void DisableAllWarningsSkipsConfirmations()
		{
			Warnings(true);
			Click("btnReadXML");
			// With warnings on, delete asks and the default Cancel keeps the response.
			Click("btnDelResponse");
			Assert.Equal(new[] { "Confirm Delete" }, shown);
			Assert.Single(Items("lbResponses"));

			Warnings(false);
			// With warnings off, the response goes and no new box appears.
			Click("btnDelResponse");
			Assert.Empty(Items("lbResponses"));
			Assert.Single(shown);
		}

		[Fact]
		public void ExitAsksBeforeLosingChanges()
		{
			ReadQuietly();
			AddRule("Merchant");
			Warnings(true);
			Click("btnExit");
			Assert.Equal(new[] { "Confirm Exit" }, shown);
			Assert.False(form.IsDisposed);

			answers["Confirm Exit"] = DialogResult.OK;
			Click("btnExit");
			Assert.True(form.IsDisposed);
		}
	}
}
