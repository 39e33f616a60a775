/*
 * Hosts one board, named Untitled until it is saved or opened, and ties three views to it: a
 * palette of part titles from Components, the SimpleDiag diagram of placed parts, and a log list.
 * Diagram events are passed on to the board. The clock thread reaches the form only through
 * Repaint, and log messages only through a queue that a timer drains. Placing or deleting a part
 * halts a running board around the change and restarts it afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SimpleDiag;

namespace emulare
{
	/// <summary>
	/// The host window: a palette of the loaded parts, the board's diagram and the log.
	/// </summary>
	public class MainForm : Form
	{
		const string BoardName = "Untitled";
		SimpleDiag.SimpleDiag diag = new SimpleDiag.SimpleDiag();
		TreeView palette = new TreeView();
		ListBox log = new ListBox();
		const int LogLines = 500;
		/// <summary>
		/// LogMessage fills this queue from any thread and ShowPendingLog empties it on the UI
		/// thread, hence a concurrent queue.
		/// </summary>
		ConcurrentQueue<string> pendingLog = new ConcurrentQueue<string>();
		Timer logTimer = new Timer { Interval = 250 };
		BoardInfo boardInfo;
		/// <summary>
		/// Counts the parts placed since the last new board; PlacePart uses it to pick the next
		/// spot in its grid.
		/// </summary>
		int placed;

		Board board
		{
			get { return boardInfo.board; }
		}

		public MainForm()
		{
			Text = "emulare";
			Size = new Size(1000, 700);

			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			file.DropDownItems.Add("&New", null, delegate { NewBoard(); });
			file.DropDownItems.Add("&Open...", null, delegate { OpenBoard(); });
			file.DropDownItems.Add("&Save", null, delegate { SaveBoard(false); });
			file.DropDownItems.Add("Save &As...", null, delegate { SaveBoard(true); });
			file.DropDownItems.Add("E&xit", null, delegate { Close(); });
			ToolStripMenuItem simulation = new ToolStripMenuItem("&Simulation");
			simulation.DropDownItems.Add("&Run", null, delegate { BoardCollection.Instance().StartRunningBoard(); });
			simulation.DropDownItems.Add("&Halt", null, delegate { BoardCollection.Instance().HaltRunningBoard(); });
			simulation.DropDownItems.Add("R&eset", null, delegate { BoardCollection.Instance().ResetRunningBoard(); });
			ToolStripMenuItem libraries = new ToolStripMenuItem("&Libraries");
			libraries.DropDownItems.Add("&Manage...", null, delegate { new LibrariesForm().ShowDialog(this); });
			menu.Items.AddRange(new ToolStripItem[] { file, simulation, libraries });

			Panel scroller = new Panel();
			scroller.Dock = DockStyle.Fill;
			scroller.AutoScroll = true;
			scroller.BackColor = Color.White;
			diag.BackColor = Color.White;
			diag.Size = new Size(800, 600);
			scroller.Controls.Add(diag);

			palette.Dock = DockStyle.Left;
			palette.Width = 180;
			palette.NodeMouseDoubleClick += delegate(object sender, TreeNodeMouseClickEventArgs e) { PlacePart(e.Node); };
			// Enter on the selected node places a part just as a double-click does; PlacePart
			// ignores category nodes.
			palette.KeyDown += delegate(object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Return) PlacePart(palette.SelectedNode); };

			log.Dock = DockStyle.Bottom;
			log.Height = 120;
			logTimer.Tick += delegate { ShowPendingLog(); };

			// Docking runs from the last added control back, so the menu, the log and the palette
			// take their edges first and the scroller fills what is left.
			Controls.Add(scroller);
			Controls.Add(new Splitter { Dock = DockStyle.Left });
			Controls.Add(palette);
			Controls.Add(new Splitter { Dock = DockStyle.Bottom });
			Controls.Add(log);
			Controls.Add(menu);
			MainMenuStrip = menu;

			diag.AreaChanged += delegate(object sender, AreaChangedEventArgs e) { diag.Size = new Size(e.Width, e.Height); };
			// A press on the diagram gives it the keys (Delete, Enter, Escape); Mono does not.
			diag.MouseDown += delegate { diag.Focus(); };
			// Wiring on the diagram is mirrored onto the board's pins, naming each end by its
			// object and snap point.
			diag.LineConnected += delegate(object sender, LineConnectedEventArgs e) { board.ConnectPins(e.Object1, e.SnapPoint1, e.Object2, e.SnapPoint2); };
			diag.LineDisconnected += delegate(object sender, LineDisconnectedEventArgs e) { board.DisconnectPins(e.Object1, e.SnapPoint1, e.Object2, e.SnapPoint2); };
			diag.ObjectDeleted += ObjectDeleted;
			diag.ObjectDoubleClicked += delegate(object sender, DoubleClickedEventArgs e) { board.GetElectronicComponent(e._object).ShowDialog(); };
			diag.ObjectEnterPressed += delegate(object sender, EnterPressedEventArgs e) { board.GetElectronicComponent(e._object).ShowDialog(); };
			diag.ObjectRightClicked += delegate(object sender, RightClickedEventArgs e) { board.GetElectronicComponent(e._object).ShowMenu(diag, e.Place); };
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Logger.MessageAdded += LogMessage;
			logTimer.Start();
			DiagramInvalidator.Repainter += Repaint;
			Components.Instance().ComponentLoaded += delegate { FillPalette(); };
			Components.Instance().ComponentSaved += delegate { FillPalette(); };

			// The single board is created, made the running one and kept in boardInfo before the
			// clock starts; the board property is null until this line has run.
			BoardCollection.Instance().AddBoard(BoardName);
			BoardCollection.Instance().PrepareRunningBoard(BoardName);
			boardInfo = BoardCollection.Instance().GetBoard(BoardName);
			BoardCrystal.Instance().start();
			try
			{
				Components.Instance().LoadList();
			}
			catch (Exception ex)
			{
				// On failure the palette is filled from whatever Components holds, and then the
				// error is shown.
				FillPalette();
				MessageBox.Show(this, "A library could not be loaded: " + ex.Message, Text);
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The board is halted and the clock stopped before the parts are disposed. The
			// handlers on the static Logger and DiagramInvalidator events are removed, so those
			// events no longer hold or call this form.
			BoardCollection.Instance().HaltRunningBoard();
			BoardCrystal.Instance().stop();
			Logger.MessageAdded -= LogMessage;
			logTimer.Stop();
			DiagramInvalidator.Repainter -= Repaint;
			board.DisposeComponents();
			base.OnFormClosing(e);
		}

		/// <summary>
		/// Raised on any thread, at any rate: the message only waits in a queue for ShowPendingLog.
		/// </summary>
		private void LogMessage(object sender, LogEventArgs e)
		{
			pendingLog.Enqueue(e.Message);
		}

		/// <summary>
		/// On the UI thread a few times a second: the queued messages join the log in one batch,
		/// which keeps the newest LogLines and shows the last.
		/// </summary>
		private void ShowPendingLog()
		{
			if (pendingLog.IsEmpty)
				return;
			string message;
			// If more than LogLines messages are waiting, the oldest are dropped first: with 650
			// queued, 150 go and 500 are added.
			for (int drop = pendingLog.Count - LogLines; drop > 0; drop--)
				pendingLog.TryDequeue(out message);
			log.BeginUpdate();
			while (pendingLog.TryDequeue(out message))
				log.Items.Add(message);
			while (log.Items.Count > LogLines)
				log.Items.RemoveAt(0);
			log.EndUpdate();
			// Scrolls so the last item sits at the bottom: with 500 items and 8 lines fitting,
			// TopIndex becomes 492, and Math.Max keeps it at 0 when everything fits.
			log.TopIndex = Math.Max(0, log.Items.Count - log.ClientSize.Height / log.ItemHeight);
		}

		/// <summary>
		/// Raised on the clock thread: BeginInvoke, since Invoke would wait for a UI thread that
		/// may itself be waiting in HaltRunningBoard.
		/// </summary>
		private void Repaint(object sender, RepaintEventArgs e)
		{
			if (!IsHandleCreated || IsDisposed)
				return;
			BeginInvoke(new MethodInvoker(delegate
			{
				DiagramObject dobject = board.GetDiagramObject(e.Component);
				if (dobject != null)
					diag.InvalidateObject(dobject);
			}));
		}

		private void FillPalette()
		{
			palette.Nodes.Clear();
			foreach (string title in Components.Instance().GetTitles())
			{
				string category = Components.Instance().GetCategory(title);
				// Category nodes are keyed by their name, so a category seen again reuses its
				// node. Title nodes carry the title in Tag, which PlacePart reads.
				TreeNode group = palette.Nodes[category] ?? palette.Nodes.Add(category, category);
				group.Nodes.Add(title, title).Tag = title;
			}
			palette.ExpandAll();
		}

		/// <summary>
		/// Halts a running board before its part list changes; returns whether it was running.
		/// </summary>
		private bool Halt()
		{
			bool running = !BoardCrystal.Instance().isHalted();
			if (running)
				BoardCollection.Instance().HaltRunningBoard();
			return running;
		}

		private void Resume(bool running)
		{
			if (running)
				BoardCollection.Instance().StartRunningBoard();
		}

		private void PlacePart(TreeNode node)
		{
			if (node == null || node.Tag == null)
				return;
			string title = (string)node.Tag;
			IElectronicComponent component = Components.Instance().CreateInstance(title);
			string name = title;
			// Names count up from the bare title until HasObjectWitText finds no match: with LED
			// and LED1 already on the diagram, the next part is named LED2.
			for (int i = 1; diag.HasObjectWitText(name); i++)
				name = title + i;

			DiagramObject dobject = new DiagramObject();
			dobject.Text = name;
			dobject.Dimensions = component.GetSize();
			// Five columns 150 apart and four rows 130 apart, after which the grid starts over:
			// the eighth part (placed 7) lands at (340, 190), and the twenty-first lands at (40,
			// 60).
			dobject.Origin = new Point(40 + (placed % 5) * 150, 60 + (placed / 5 % 4) * 130);
			dobject.Painter = component.GetPainter();
			dobject.Selected = false;
			dobject.SnapPoints = component.GetSnapPoints();
			placed++;

			// The board and the diagram receive the part while the clock is halted; the clock
			// restarts only if it was running before.
			bool running = Halt();
			board.AddComponent(component, dobject);
			diag.AddObject(dobject);
			Resume(running);
		}

		private void ObjectDeleted(object sender, ObjectDeletedEventArgs e)
		{
			bool running = Halt();
			// The part leaves the board and is disposed while the clock is halted, and then the
			// clock restarts if it was running.
			IElectronicComponent component = board.GetElectronicComponent(e._object);
			board.RemoveComponent(component);
			component.Dispose();
			Resume(running);
		}

		private void NewBoard()
		{
			// Halt's result is not used, so the cleared board stays halted until Run is chosen.
			Halt();
			board.DisposeComponents();
			diag.Clear();
			diag.Invalidate();
			boardInfo.name = BoardName;
			boardInfo.IsNamed = false;
			placed = 0;
		}

		private void OpenBoard()
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "Boards (*.board)|*.board|All files (*.*)|*.*";
			if (dialog.ShowDialog(this) != DialogResult.OK)
				return;
			// The current board is cleared first; if loading throws, the name stays Untitled and
			// the board stays unnamed.
			NewBoard();
			try
			{
				board.LoadBoard(dialog.FileName, diag);
				boardInfo.name = dialog.FileName;
				boardInfo.IsNamed = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "The board could not be opened: " + ex.Message, Text);
			}
			diag.Invalidate();
		}

		private void SaveBoard(bool saveAs)
		{
			// Save As, or a first save, asks for a file; the chosen name is kept even if the save
			// then fails.
			if (saveAs || !boardInfo.IsNamed)
			{
				SaveFileDialog dialog = new SaveFileDialog();
				dialog.Filter = "Boards (*.board)|*.board|All files (*.*)|*.*";
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				boardInfo.name = dialog.FileName;
				boardInfo.IsNamed = true;
			}
			try
			{
				board.SaveBoard(boardInfo.name, diag);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "The board could not be saved: " + ex.Message, Text);
			}
		}
	}
}
