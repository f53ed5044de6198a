/*
 * Shows a borderless black form over the whole primary screen, with a text label drawn through a
 * GDI device context. Every 20 ms a timer asks Moving for the label's next position and repaints.
 * Main reads the text, motion and boost from the app settings. Any key or mouse press closes the
 * form.
 */
namespace ScreenSaver
{
	using System;
	using System.Configuration;
	using System.Drawing;
	using System.Windows.Forms;
	using GDIInterop;
	
	public class ScreenSaver : Form
	{
		private SimpleGDILabel label;
		private Moving moving;
		private Timer timer;
		
		#region Methods
		
		public ScreenSaver (string text, MotionType motion, int boost)
		{
			Rectangle bounds = GetBounds();
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;
			Bounds = bounds;
			BackColor = Color.Black;
			DoubleBuffered = true;
			label = new SimpleGDILabel(this);
			label.Text = text;
			// The size must be set before the location, because centring uses label.Width.
			label.Size = new Size(label.PreferredWidth, label.PreferredHeight);
			// With a 1920-wide screen and a 200-wide label, X = (1920-200)/2 = 860.
			label.Location = new Point((bounds.Width-label.Width)/2, (bounds.Height-label.Height)/2);
			// Moving gets the start point and both sizes, so it can keep the label's positions
			// relative to the screen area.
			moving = new Moving(label.Location, boost, motion, bounds.Size, label.Size);
			timer = new Timer();
			timer.Interval = 20;
			// Each tick moves the label and calls Invalidate, so OnPaint redraws it at its new
			// place.
			timer.Tick += delegate
			{
				label.Location = moving.MoveIt();
				Invalidate();
			};
			timer.Start();
		}
		
		public static Rectangle GetBounds()
		{
			return Screen.PrimaryScreen.Bounds;
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			// The HDC locks the Graphics, so it is released as soon as the label has drawn.
			nint hdc = e.Graphics.GetHdc();
			label.Draw(hdc);
			e.Graphics.ReleaseHdc(hdc);
		}
		
		protected override void OnKeyDown(KeyEventArgs e)
		{
			Close();
		}
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			Close();
		}
		
		// Windows starts a screen saver with /s to show it, /p to preview it and /c for its
		// settings. Only showing it is done here.
		[STAThread]
		static void Main(string[] args)
		{
			// ToLower also accepts "/S". Any other first argument ends the program without a form.
			if (args.Length > 0 && args[0].ToLower() != "/s")
			{
				return;
			}
			// A missing or malformed Motion or Boost setting makes Enum.Parse or int.Parse throw
			// before the form exists.
			Application.Run(new ScreenSaver(
				ConfigurationManager.AppSettings["Text"],
				(MotionType)Enum.Parse(typeof(MotionType), ConfigurationManager.AppSettings["Motion"]),
				int.Parse(ConfigurationManager.AppSettings["Boost"])));
		}
		
		#endregion Methods
	}
}
