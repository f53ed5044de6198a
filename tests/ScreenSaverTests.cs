// The forms and the labels share one X connection, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ScreenSaver.Tests
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Xunit;
	
	public class ScreenSaverTests
	{
		[Fact]
		public void ShowsTheTextAtTheCentreAfterATick()
		{
			using (ScreenSaver saver = new ScreenSaver("Centre", MotionType.Center, 10))
			{
				saver.Show();
				DateTime end = DateTime.Now.AddMilliseconds(300);
				while (DateTime.Now < end)
				{
					Application.DoEvents();
				}
				Rectangle bounds = ScreenSaver.GetBounds();
				using (Bitmap shot = new Bitmap(bounds.Width, bounds.Height))
				{
					saver.DrawToBitmap(shot, new Rectangle(Point.Empty, shot.Size));
					// The label's ForeColor is blue unless it is set.
					Rectangle text = Pixels.Find(shot, Color.Blue);
					Rectangle centre = new Rectangle(bounds.Width/2-60, bounds.Height/2-20, 120, 40);
					Assert.True(text.Width > 20, "text drawn: " + text);
					Assert.True(centre.Contains(text), text + " lies around the centre");
				}
			}
		}
	}
}
