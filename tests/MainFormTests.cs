/*
 * Drives MainForm through its public LoadFile and WriteFile instead of the dialogs. The lamp and
 * the Write button are found among the form's top-level controls. Input files come from Mp3Data
 * and are deleted at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static ProjectPRIRATIX.Tests.Mp3Data;

namespace ProjectPRIRATIX.Tests
/* The jobs of the main window: select a file, write its stored data. */
{
	public class MainFormTests
	{
		private static IlluminateSignal Lamp(MainForm Form)
		{
			// Single throws unless exactly one lamp exists, so a layout change fails here.
			return Form.Controls.OfType<IlluminateSignal>().Single();
		}

		private static Button WriteButton(MainForm Form)
		{
			// The button is found by its caption, so renaming it breaks this lookup.
			return Form.Controls.OfType<Button>().Single(b => b.Text == "Write");
		}

		[Fact]
		public void SelectShowsConditionAndEnablesWrite()
		{
			string strGood = WriteTemp(Repeat(Plain(), 3));
			// Five bytes with no 0xFF header byte, expected to be refused.
			string strText = WriteTemp(new byte[] { 0x68, 0x65, 0x6C, 0x6C, 0x6F });
			using (MainForm Form = new MainForm()) {
				Form.Show();
				Assert.Equal(IlluminateSignal.Condition.cdDefault, Lamp(Form).GetCondition());

				Form.LoadFile(strGood);
				Assert.Equal(IlluminateSignal.Condition.cdAllOk, Lamp(Form).GetCondition());
				Assert.True(WriteButton(Form).Enabled);

				// Loading a bad file after a good one must disable Write again.
				Form.LoadFile(strText);
				Assert.Equal(IlluminateSignal.Condition.cdError, Lamp(Form).GetCondition());
				Assert.False(WriteButton(Form).Enabled);
			}
			File.Delete(strGood);
			File.Delete(strText);
		}

		[Fact]
		public void WriteStoresTransposedData()
		{
			string strGood = WriteTemp(Repeat(Plain(), 3));
			string strOut = Path.GetTempFileName();
			using (MainForm Form = new MainForm()) {
				Form.Show();
				Form.LoadFile(strGood);
				Form.WriteFile(strOut);
			}
			byte[] Written = File.ReadAllBytes(strOut);
			// Three frames of 417 bytes give 1251, already a multiple of three, so no padding is
			// added; the header FF FB 90 00 04 05 comes out reversed in groups of three.
			Assert.Equal(1251, Written.Length);
			Assert.Equal(new byte[] { 0x90, 0xFB, 0xFF, 0x05, 0x04, 0x00 }, Written.Take(6));
			File.Delete(strGood);
			File.Delete(strOut);
		}
	}
}
