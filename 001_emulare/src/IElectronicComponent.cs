using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using SimpleDiag;

namespace emulare
{
	/// <summary>
	/// A part that a plug-in library offers; the host finds plug-in types by this interface's
	/// full name.
	/// </summary>
	public interface IElectronicComponent
	{
		void Reset();
		void Tick();
		List<Pin> GetPins();
		Image GetNormalImage();
		Image GetSelectedImage();
		Size GetSize();
		List<Point> GetSnapPoints();
		void ShowDialog();
		void Dispose();
		void ShowMenu(Control control, Point pos);
		string GetTitle();
		string GetCategory();
		XmlElement SaveState(XmlDocument provider, string targetFile);
		bool CanLoadVersion(string version);
		void LoadState(XmlNode node, string targetFile);
		ComponentPainter GetPainter();

		string DLL { get; set; }
		string Title { get; set; }
		string Version { get; set; }
	}

	/// <summary>
	/// Marks a part that a debugger can attach to.
	/// </summary>
	public interface IDebuggable
	{
	}
}
