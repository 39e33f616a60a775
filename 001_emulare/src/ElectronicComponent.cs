using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using SimpleDiag;
using System.Xml;

namespace emulare{
	public abstract class ElectronicComponent : IElectronicComponent
	{
		protected List<Pin> PinCollection;

		#region IElectronicComponent Members

		public virtual void Reset()
		{

		}

		public virtual void Tick()
		{

		}

		public virtual List<Pin> GetPins()
		{
			return PinCollection;
		}

		/// <summary>
		/// shows the components normal image
		/// </summary>
		public virtual Image GetNormalImage()
		{
			return null; //use default painting
		}

		/// <summary>
		/// shows the components image when it is selected
		/// </summary>
		public virtual Image GetSelectedImage()
		{
			return null; //use default painting
		}

		/// <summary>
		/// computes the size of the image
		/// </summary>
		public virtual Size GetSize()
		{
			Image image = GetNormalImage();
			// Only the normal image sets the size, so a selected image should match it because
			// both are drawn at the origin.
			if(image != null)
				return image.Size;
			else
				return DefaultDrawings.Instance().GetSize(GetPins().Count);
		}

		/// <summary>
		/// computes the snap points of the component
		/// </summary>
		public virtual List<Point> GetSnapPoints()
		{
			return DefaultDrawings.Instance().GetSnapPoints(GetPins().Count);
		}

		/// <summary>
		/// shows a dialog where the user may configure the component
		/// </summary>
		public abstract void ShowDialog();

		/// <summary>
		/// disposes the component
		/// </summary>
		public virtual void Dispose()
		{

		}

		/// <summary>
		/// shows a menu
		/// </summary>
		public virtual void ShowMenu(Control control, Point pos)
		{

		}

		/// <summary>
		/// returns the default title
		/// </summary>
		public virtual string GetTitle()
		{
			String name = GetType().ToString();
			// The full name includes the namespace, so only the part after the last dot is kept,
			// e.g. "emulare.Led" gives "Led". With no dot, LastIndexOf returns -1 and the whole
			// name is kept.
			return name.Substring(name.LastIndexOf('.')+1);
		}

		/// <summary>
		/// returns the component's category
		/// </summary>
		public virtual string GetCategory()
		{
			return "General";
		}

		#endregion

		#region ICADrawableComponent Members

		public virtual ComponentPainter GetPainter()
		{
			return new ComponentPainter(
				delegate(Graphics g, bool selected)
				{
					Image image;
					// A null image for either state falls back to the default drawing.
					if(selected)
						image = GetSelectedImage();
					else
						image = GetNormalImage();

					if(image != null)
					{
						g.DrawImage(image, new Point(0,0));
					}
					else
					{
						DefaultDrawings.Instance().DrawDefault(g, GetPins(), selected);
					}
				}
				);
		}

		#endregion

		private string mDLL, mTitle, mVersion;

		public string DLL
		{
			get { return mDLL; }
			set { mDLL = value; }
		}

		public string Title
		{
			get { return mTitle; }
			set { mTitle = value; }
		}

		public string Version
		{
			get { return mVersion; }
			set { mVersion = value; }
		}

		#region IElectronicComponent Members


		public virtual XmlElement SaveState(XmlDocument provider, string targetFile)
		{
			return null;
		}

		public virtual bool CanLoadVersion(string version)
		{
			// Only an exact, case-sensitive match loads.
			return Version == version;
		}

		public virtual void LoadState(XmlNode node, string targetFile)
		{
		}

		#endregion
	}
}
