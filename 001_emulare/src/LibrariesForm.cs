/*
 * Shows one row per loaded library from Components, with its assembly title, version, company,
 * description and file. Add and Remove change the Components list, save it with SaveList, and then
 * rebuild every row from scratch, so the view reflects Components rather than keeping its own
 * edits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace emulare
{
	/// <summary>
	/// Lists the loaded part libraries and lets the user add and remove them; the list is saved
	/// after each change.
	/// </summary>
	public class LibrariesForm : Form
	{
		ListView list = new ListView();

		public LibrariesForm()
		{
			Text = "Libraries";
			Size = new Size(700, 300);
			list.Dock = DockStyle.Fill;
			list.View = View.Details;
			list.FullRowSelect = true;
			foreach (string column in new string[] { "Title", "Version", "Company", "Description", "File" })
				list.Columns.Add(column, 120);

			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 35;
			Button add = new Button { Text = "Add..." };
			add.Click += delegate { AddLibrary(); };
			Button remove = new Button { Text = "Remove" };
			remove.Click += delegate { RemoveLibrary(); };
			// Close carries DialogResult.OK, which ends the modal form; as the CancelButton it
			// also answers Escape.
			Button close = new Button { Text = "Close", DialogResult = DialogResult.OK };
			buttons.Controls.AddRange(new Control[] { add, remove, close });

			Controls.Add(list);
			Controls.Add(buttons);
			CancelButton = close;
			FillList();
		}

		private void FillList()
		{
			list.Items.Clear();
			foreach (string dll in Components.Instance().GetDLLs())
			{
				AssemblyInfo info = Components.Instance().GetInfo(dll);
				ListViewItem item = new ListViewItem(new string[] { info.title, info.version, info.company, info.description, dll });
				// The Tag keeps the file path, which RemoveLibrary hands back to Components.
				item.Tag = dll;
				list.Items.Add(item);
			}
		}

		private void AddLibrary()
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "Libraries (*.dll)|*.dll";
			if (dialog.ShowDialog(this) != DialogResult.OK)
				return;
			try
			{
				Components.Instance().Add(dialog.FileName);
				Components.Instance().SaveList();
			}
			catch (Exception ex)
			{
				// A failed add is both logged and shown, and the list is still refilled
				// afterwards.
				Logger.Add(ex.Message);
				MessageBox.Show(this, "The library could not be added: " + ex.Message, Text);
			}
			FillList();
		}

		private void RemoveLibrary()
		{
			// Only the first selected row is removed, even when several are selected.
			if (list.SelectedItems.Count == 0)
				return;
			Components.Instance().Remove((string)list.SelectedItems[0].Tag);
			Components.Instance().SaveList();
			FillList();
		}
	}
}
