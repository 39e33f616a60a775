/*
 * Keeps one shared list of named boards and tracks which one is prepared and which is running.
 * StartRunningBoard makes the prepared board the running one and resumes the shared BoardCrystal,
 * whose thread then calls TickRunningBoard on each loop pass. The prepared and running references
 * change only under a lock on this instance, so a tick never overlaps a swap or removal.
 */
namespace emulare
{
	using System;
	using System.Collections.Generic;
	using System.Threading;

	public class BoardCollection
	{
		private List<BoardInfo> boards = new List<BoardInfo>();
		private BoardInfo runningBoard = null;
		private BoardInfo preparedBoard = null;
		
		static BoardCollection _instance = new BoardCollection();
		public static BoardCollection Instance()
		{
			return _instance;
		}

		BoardCollection()
		{
		}

		/// <summary>
		/// Names are not checked for uniqueness; with duplicates, lookups act on the first match.
		/// </summary>
		public void AddBoard(String name)
		{
			BoardInfo bi = new BoardInfo();
			bi.board = new Board();
			bi.name = name;
			boards.Add(bi);
		}

		public bool HasBoard(String name)
		{
			foreach (BoardInfo bi in boards)
			{
				if (bi.name == name)
				{
					return true;
				}
			}
			return false;
		}

		public void RemoveBoard(String name)
		{
			foreach (BoardInfo bi in boards)
			{
				if (bi.name == name)
				{
					// The break after Remove is required, since continuing the foreach over the
					// changed list would throw.
					boards.Remove(bi);
					lock (this)
					{
						if (runningBoard == bi) runningBoard = null;
						if (preparedBoard == bi) preparedBoard = null;
					}
					break;
				}
			}
		}

		public BoardInfo GetBoard(String name)
		{
			foreach (BoardInfo bi in boards)
			{
				if (bi.name == name)
				{
					return bi;
				}
			}
			return null;
		}

		/// <summary>
		/// One clock drives every board, so it is halted once.
		/// </summary>
		public void HaltAllBoards()
		{
			BoardCrystal.Instance().halt(true);
		}

		public String GetRunningBoard()
		{
			lock (this)
			{
				if (runningBoard != null)
					return runningBoard.name;
			}
			return null;
		}

		/// <summary>
		/// An unknown name leaves the prepared board unchanged.
		/// </summary>
		public void PrepareRunningBoard(String name)
		{
			foreach (BoardInfo bi in boards)
			{
				if (bi.name == name)
				{
					lock (this)
					{
						preparedBoard = bi;
					}
					break;
				}
			}
		}

		public void StartRunningBoard()
		{
			lock (this)
			{
				if (preparedBoard != runningBoard)
				{
					runningBoard = preparedBoard;
				}
				BoardCrystal.Instance().resume(true);
			}
		}

		public void HaltRunningBoard()
		{
			BoardCrystal.Instance().halt(true);

			// Polls every 100 ms until the crystal thread has set its halted flag.
			while (!BoardCrystal.Instance().isHalted())
				Thread.Sleep(100);
		}

		public void ResetRunningBoard()
		{
			if (runningBoard != null)
			{
				lock (this)
				{
					// Checked again inside the lock because another thread may clear the running
					// board in between.
					if (runningBoard != null)
						runningBoard.board.Reset();
				}
			}
		}

		public void TickRunningBoard()
		{
			lock (this)
			{
				if (runningBoard != null)
					runningBoard.board.Tick();
			}
		}
	}
}
