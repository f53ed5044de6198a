namespace ScreenSaver.Tests
{
	using System;
	using System.Drawing;
	
	public static class Pixels
	{
		// The smallest rectangle that holds every pixel of the given colour, or an empty one. The
		// tolerance lets anti-aliased edges count, but not a colour with red and blue swapped.
		public static Rectangle Find(Bitmap bitmap, Color color)
		{
			Rectangle found = Rectangle.Empty;
			for (int x = 0; x < bitmap.Width; x++)
			{
				for (int y = 0; y < bitmap.Height; y++)
				{
					Color pixel = bitmap.GetPixel(x, y);
					if (Math.Abs(pixel.R-color.R) < 64 && Math.Abs(pixel.G-color.G) < 64 && Math.Abs(pixel.B-color.B) < 64)
					{
						Rectangle one = new Rectangle(x, y, 1, 1);
						found = found.IsEmpty ? one : Rectangle.Union(found, one);
					}
				}
			}
			return found;
		}
	}
}
