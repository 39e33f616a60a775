using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using emulare;
using SimpleDiag;

namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Not in net48: the compiler runs a method that carries it when the module is loaded.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	sealed class ModuleInitializerAttribute : Attribute
	{
	}
}

namespace Tests
{
	static class UserSettings
	{
		/// <summary>
		/// Before any test: the library lists that the tests save go to a folder of their own,
		/// not to the user's (Mono keeps isolated storage under XDG_CONFIG_HOME).
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void KeepApart()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "emulare-tests"));
		}
	}

	/// <summary>
	/// A bare part with named pins and no image, so the core draws it with DefaultDrawings.
	/// </summary>
	public class Probe : ElectronicComponent
	{
		public Probe(params string[] names)
		{
			PinCollection = new List<Pin>();
			foreach (string name in names)
				PinCollection.Add(new Pin { Name = name });
		}

		public override void ShowDialog()
		{
		}
	}

	/// <summary>
	/// The host's clock thread, started once for the tests that run the board through it and
	/// stopped after the last (a stopped BoardCrystal never starts again).
	/// </summary>
	public class Crystal : System.IDisposable
	{
		public Crystal()
		{
			BoardCrystal.Instance().start();
		}

		public void Dispose()
		{
			BoardCrystal.Instance().stop();
		}
	}

	[Xunit.CollectionDefinition("Crystal")]
	public class CrystalCollection : Xunit.ICollectionFixture<Crystal>
	{
	}

	/// <summary>
	/// Places parts and wires their pins the way the host window does.
	/// </summary>
	public static class Bench
	{
		public static DiagramObject Place(Board board, IElectronicComponent component, int x = 0, int y = 0)
		{
			DiagramObject dobject = new DiagramObject();
			dobject.Text = component.GetTitle() + x + "_" + y;
			dobject.Dimensions = component.GetSize();
			dobject.Origin = new Point(x, y);
			dobject.Painter = component.GetPainter();
			dobject.SnapPoints = component.GetSnapPoints();
			board.AddComponent(component, dobject);
			return dobject;
		}

		public static void Wire(Board board, DiagramObject object1, int pin1, DiagramObject object2, int pin2)
		{
			board.ConnectPins(object1, object1.SnapPoints[pin1], object2, object2.SnapPoints[pin2]);
		}

		static readonly System.Type[] Libraries = { typeof(BasicComponents.Led), typeof(HD44780Lcd.HD44780Lcd), typeof(ATMega.ATMega328) };

		public static IElectronicComponent Create(string title)
		{
			if (!Components.Instance().HasComponent(title))
				foreach (System.Type library in Libraries)
					Components.Instance().Add(library.Assembly.Location);
			return Components.Instance().CreateInstance(title);
		}
	}
}
