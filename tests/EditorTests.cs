using System;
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
	public class EditorTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private readonly string oldFolder = Directory.GetCurrentDirectory();
		private readonly frmRules form;

		public EditorTests()
		{
			Directory.CreateDirectory(Path.Combine(folder, "Data"));
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "SpeechRules.xml"), DataFile);
			Directory.SetCurrentDirectory(folder);
			form = new frmRules();
			form.Show();
		}

		public void Dispose()
		{
			form.Dispose();
			Directory.SetCurrentDirectory(oldFolder);
			Directory.Delete(folder, true);
		}

		private string DataFile
		{
			get { return Path.Combine(folder, "Data", "SpeechRules.xml"); }
		}

		private T Find<T>(string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		private void Click(string button)
		{
			Find<Button>(button).PerformClick();
			Application.DoEvents();
		}

		private string[] Items(string list)
		{
			return Find<ListBox>(list).Items.Cast<DataRowView>().Select(row => row[1].ToString()).ToArray();
		}

		[Fact]
		public void ReadXmlListsTheShippedRules()
		{
			Find<CheckBox>("chkShowWarnings").Checked = true;
			Click("btnReadXML");
			Assert.Equal(new[] { "{Default Rule}" }, Items("lbRules"));
			Assert.Equal("Greetings, {1}. Welcome to {2}.", Find<TextBox>("txtNewResponse").Text);
		}
	}
}
