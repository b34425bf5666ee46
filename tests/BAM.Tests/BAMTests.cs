/*
 * Tests reach the form's non-public fields and handlers through reflection, with no window shown.
 * A sensor reading is simulated by writing gsensor.txt and then firing one tick of the form's
 * timer. Mouse and key handlers are invoked directly. xUnit builds a new instance for every test,
 * so each test gets a fresh form, and Dispose removes the sensor file afterwards.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Boîte_à_Meuh.Tests
{
	// Drives the form as Program makes it, through its events; the sensor stand-in reads gsensor.txt.
	public class BAMTests : IDisposable
	{
		/// <summary>
		/// gsensor.txt is written here and the meuh*.wav sounds are looked up here. Both are found
		/// through the base directory rather than the current one.
		/// </summary>
		static readonly string dir = AppDomain.CurrentDomain.BaseDirectory;
		readonly BAM bam = new BAM();

		public void Dispose()
		{
			File.Delete(Path.Combine(dir, "gsensor.txt"));
			bam.Dispose();
		}

		/// <summary>
		/// Only non-public instance fields can be read this way. A misspelled name makes GetField
		/// return null, which then throws NullReferenceException.
		/// </summary>
		static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		static void Call(object o, string name, params object[] args)
		{
			o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
		}

		/// <summary>
		/// Each call writes three space-separated numbers and then runs exactly one tick, so each
		/// call gives exactly one reading.
		/// </summary>
		void Tilt(string xyz)
		{
			File.WriteAllText(Path.Combine(dir, "gsensor.txt"), xyz);
			Call(Field(bam, "BAMTimer"), "OnTick", EventArgs.Empty);
		}

		Color Pixel(int x, int y)
		{
			return ((Bitmap)Field(bam, "bmpBuffer")).GetPixel(x, y);
		}

		void Mouse(string name, int x, int y)
		{
			Call(bam, name, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		}

		[Fact]
		public void StartCountsTheSoundsAndDraws()
		{
			Assert.Equal(3, Field(bam, "maxMooFiles"));
			Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), Pixel(40, 40).ToArgb());
			Assert.Equal(Color.White.ToArgb(), Pixel(200, 200).ToArgb());
		}

		[Fact]
		public void TurningOverMoosOnceAndRearmsWhenUpright()
		{
			Tilt("0 -1 0");
			Assert.True((bool)Field(bam, "alreadyMooed"));
			Tilt("0 0 1");
			Assert.True((bool)Field(bam, "alreadyMooed"));
			Tilt("0 1 0");
			Assert.False((bool)Field(bam, "alreadyMooed"));
		}

		[Fact]
		public void EyesFollowTheTilt()
		{
			// The third value makes the vector unit length: 0.09 + 0.16 + 0.75 = 1.
			Tilt("0.3 -0.4 0.8660254");
			Assert.Equal(3, Field(bam, "yeuxOffsetX"));
			Assert.Equal(-6, Field(bam, "yeuxOffsetY"));
			Tilt("0 -1 0");
			Assert.Equal(-15, Field(bam, "yeuxOffsetY"));
			Tilt("0 1 0");
			Assert.Equal(0, Field(bam, "yeuxOffsetY"));
		}

		[Fact]
		public void CloseButtonHighlightsAndClosesOnReleaseInside()
		{
			Mouse("OnMouseDown", 30, 30);
			Tilt("0 1 0");
			Assert.Equal(Color.FromArgb(192, 0, 0).ToArgb(), Pixel(40, 40).ToArgb());
			// A release at 200,200, away from the press point, must leave the form open.
			Mouse("OnMouseUp", 200, 200);
			Assert.False(bam.IsDisposed);
			Mouse("OnMouseDown", 30, 30);
			Mouse("OnMouseUp", 30, 30);
			Assert.True(bam.IsDisposed);
		}

		[Fact]
		public void EnterCloses()
		{
			Call(bam, "OnKeyDown", new KeyEventArgs(Keys.Enter));
			Assert.True(bam.IsDisposed);
		}

		[Fact]
		public void RightArrowSavesTheFrame()
		{
			string cwd = Environment.CurrentDirectory;
			// The screenshot is saved relative to the current directory. Because that directory is
			// process-wide, it is pointed at the temp folder here and restored in finally.
			Environment.CurrentDirectory = Path.GetTempPath();
			try
			{
				File.Delete("screenshot");
				Call(bam, "OnKeyDown", new KeyEventArgs(Keys.Right));
				// Files in the BMP format begin with "BM".
				Assert.Equal("BM", File.ReadAllText("screenshot").Substring(0, 2));
			}
			finally
			{
				Environment.CurrentDirectory = cwd;
			}
		}

		[Fact]
		public void WithoutSoundsTheProgramEndsQuietly()
		{
			// Sounds are renamed rather than deleted, and restored in finally, so other tests
			// still count three. This test passes if the entry point returns without throwing.
			string[] sounds = Directory.GetFiles(dir, "meuh*.wav");
			foreach(string sound in sounds)
			{
				File.Move(sound, sound + ".away");
			}
			try
			{
				typeof(BAM).Assembly.EntryPoint.Invoke(null, null);
			}
			finally
			{
				foreach(string sound in sounds)
				{
					File.Move(sound + ".away", sound);
				}
			}
		}
	}
}
