/*
 * Checks SimpleGDILabel by drawing it into a Bitmap's HDC and finding its ForeColor pixels, by
 * reading its private GDI handles through reflection, and by comparing preferred sizes. Each test
 * builds the label on a Form it disposes.
 */
namespace ScreenSaver.Tests
{
	using System.Drawing;
	using System.Reflection;
	using System.Windows.Forms;
	using GDIInterop;
	using Xunit;
	
	public class LabelTests
	{
		private static SimpleGDILabel MakeLabel(Form form)
		{
			SimpleGDILabel label = new SimpleGDILabel(form);
			label.ForeColor = Color.Red;
			label.Text = "Label";
			label.Location = new Point(50, 40);
			// Size comes last, so the preferred size measures the final text and font.
			label.Size = new Size(label.PreferredWidth, label.PreferredHeight);
			return label;
		}
		
		// Where the ForeColor lands when the label draws into a Bitmap's HDC.
		private static Rectangle Drawn(SimpleGDILabel label)
		{
			using (Bitmap bitmap = new Bitmap(400, 150))
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				nint hdc = graphics.GetHdc();
				label.Draw(hdc);
				// The HDC is released before Find, so the GDI drawing is written to the bitmap
				// before its pixels are read.
				graphics.ReleaseHdc(hdc);
				return Pixels.Find(bitmap, label.ForeColor);
			}
		}
		
		[Fact]
		public void DrawsInsideItsRectangleOnlyWhenVisible()
		{
			using (Form form = new Form())
			{
				SimpleGDILabel label = MakeLabel(form);
				Rectangle text = Drawn(label);
				Assert.True(text.Width > 10, "text drawn: " + text);
				// Containment shows the text stays inside the label's own rectangle.
				Assert.True(new Rectangle(label.Location, label.Size).Contains(text), text + " inside the label");
				label.Visible = false;
				// An empty rectangle means no ForeColor pixel was found.
				Assert.True(Drawn(label).IsEmpty);
			}
		}
		
		[Fact]
		public void CentredTextStartsHalfTheSpareWidthRight()
		{
			using (Form form = new Form())
			{
				SimpleGDILabel label = MakeLabel(form);
				int left = Drawn(label).Left;
				// The extra 100 pixels are spare width. Centring puts half of it, 50, left of the
				// text, so a left edge at 52 becomes 102.
				label.Width = label.PreferredWidth+100;
				label.TextAlign = ContentAlignment.MiddleCenter;
				Assert.Equal(left+50, Drawn(label).Left);
			}
		}
		
		private static nint Handle(SimpleGDILabel label, string name)
		{
			// The name must match the private field exactly, or GetField returns null and GetValue
			// throws.
			return (nint)typeof(SimpleGDILabel).GetField(name, BindingFlags.NonPublic|BindingFlags.Instance).GetValue(label);
		}
		
		// The new handles may take the old ones' values, so they are deleted first.
		[Fact]
		public void NewBackColorDeletesTheOldPenAndBrush()
		{
			using (Form form = new Form())
			{
				SimpleGDILabel label = new SimpleGDILabel(form);
				nint pen = Handle(label, "hPen");
				nint brush = Handle(label, "hBrush");
				label.BackColor = Color.White;
				// DeleteObject succeeds on the live handles, but fails on the old ones, which
				// shows they were already deleted.
				Assert.True(GDI.DeleteObject(Handle(label, "hPen")));
				Assert.True(GDI.DeleteObject(Handle(label, "hBrush")));
				Assert.False(GDI.DeleteObject(pen));
				Assert.False(GDI.DeleteObject(brush));
			}
		}
		
		[Fact]
		public void PreferredSizeGrowsByTheShadowAndNeedsAGraphics()
		{
			using (Form form = new Form())
			{
				SimpleGDILabel label = MakeLabel(form);
				// The large Offset checks that the shadow's extra size follows the font height,
				// not this value.
				label.Offset = 400;
				int width = label.PreferredWidth;
				int height = label.PreferredHeight;
				label.DropShadow = true;
				// GetHeight is truncated to whole pixels, as the label's size is.
				int pixelOffset = (int)(label.Font.GetHeight());
				Assert.True(pixelOffset > 0);
				Assert.Equal(width+pixelOffset, label.PreferredWidth);
				Assert.Equal(height+pixelOffset, label.PreferredHeight);
				// Without a Graphics, nothing can be measured, so the preferred width is 0.
				label.Graphics = null;
				Assert.Equal(0, label.PreferredWidth);
			}
		}
	}
}
