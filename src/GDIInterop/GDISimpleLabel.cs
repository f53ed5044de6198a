/*
 * Wraps a handful of Win32 GDI and user32 calls and uses them in a lightweight label that draws
 * text straight onto a device context instead of being a WinForms control. The label keeps native
 * handles (font, pen, brush) in sync with its managed properties: each setter that changes a
 * colour or font deletes the old handle and creates a new one, and the finalizer deletes whatever
 * is left. Text size is measured through the HDC of a Graphics created from the owning form, while
 * drawing goes to whatever DC the caller passes to Draw. The font must be set before Offset,
 * because Offset converts to pixels using the font height.
 */
namespace GDIInterop
{
	#region Using Directives

	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Drawing.Drawing2D;
	using System.Runtime.InteropServices;
	
	#endregion

	#region Enumerations
	
	public enum BackgroundMode
	{
		Transparent = 1,
		Opaque = 2,

	}
	public enum BrushStyles
	{
		Solid,
		NullHollow,
		Hatched,
		Pattern,
		Indexed,
		DibPattern,
		DibPatternPt,
		Pattern8x8,
		DibPattern8x8,
		MonoPattern,
	}
	public enum HatchStyles
	{
		Horizontal,
		Vertical,
		FDiagonal,
		BDiagonal,
		Cross,
		DiagCross,
	}
	public enum PenStyle
	{
		Solid = 0,
		Dash = 1,
		Dot = 2,
		DashDot = 3,
		DashDotDot = 4,
		Null = 5,
		InsideFrame = 6,
	}
	public enum RasterOp
	{
		Black = 1,
		NotMergePen = 2,
		MaskNotPen = 3,
		NotCopyPen = 4,
		MaskPenNot = 5,
		Not = 6,
		XorPen = 7,
		NotMaskPen = 8,
		MaskPen = 9,
		NotXorPen = 10,
		Nop = 11,
		MergeNotPen = 12,
		CopyPen = 13,
		MergePenNot = 14,
		MergePen = 15,
		White = 16,
		/// <summary>
		/// Values 1 to 16 are binary raster codes for SetROP2; the larger values below are ternary
		/// raster operations passed as BitBlt's dwRop.
		/// </summary>
		SrcCopy = 0x00CC0020,
		SrcPaint = 0x00EE0086,
		SrcAnd = 0x008800C6,
		SrcInvert = 0x00660046,
		SrcErase = 0x00440328,
		NotSrcCopy = 0x00330008,
		NotSrcErase = 0x001100A6,
		MergeCopy = 0x00C000CA,
		MergePaint = 0x00BB0226,
		PatCopy = 0x00F00021,
		PatPaint = 0x00FB0A09,
		PatInvert = 0x005A0049,
		Dstinvert = 0x00550009,
		Blackness = 0x00000042,
		Whiteness = 0x00FF0062,
	}
	public enum StockObjects
	{
		WhiteBrush = 0,
		LtGrayBrush = 1,
		GrayBrush = 2, 
		DkGrayBrush = 3, 
		BlackBrush = 4, 
		NullHollowBrush = 5, 
		WhitePen = 6, 
		BlackPen = 7, 
		NullPen = 8, 
		OEMFixedFont = 10,
		ANSIFixedFont = 11,
		ANSIVarFont = 12,
		SystemFont = 13,
		DeviceDefaultFont = 14,
		DefaultPalette = 15,
		SystemFixedFont = 16,

	}
	#endregion
		
	#region Structs
	 
	/// <summary>
	/// Explicit 4-byte offsets give the same layout as a Win32 RECT of four 32-bit integers, so it
	/// can be passed by ref to FillRect and FrameRect.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct GDIRect
	{
		[FieldOffset(0)] public int left;
		[FieldOffset(4)] public int top;
		[FieldOffset(8)] public int right;
		[FieldOffset(12)] public int bottom;
	}
	[StructLayout(LayoutKind.Explicit)]
	public struct GDISize
	{
		[FieldOffset(0)] public int Width;
		[FieldOffset(4)] public int Height;
	}
	#endregion Structs
	#region Wrapped GDI Functions
	
	public class GDI
	{
	/// <summary>
	/// Index and flag for GetWindowLong and SetWindowLong when reading or changing a window's
	/// extended style.
	/// </summary>
	public const int GWL_EXSTYLE = -20;
	public const int WS_EX_TRANSPARENT = 0x20;
		[DllImport("user32.dll")]
		public static extern int GetWindowLong( nint hWnd, int nIndex );

		[DllImport("user32.dll")]
		public static extern int SetWindowLong( nint hWnd, int nIndex, int dwNewLong );
		
		[DllImport("Gdi32.dll")]
		public static extern nint CreatePen(int fnPenStyle,int width,int color);

		[DllImport("Gdi32.dll")]
		public static extern nint CreateSolidBrush(int color);

		[DllImport("Gdi32.dll")]
		public static extern bool
			GetTextExtentPoint32(nint hdc, string lpString, 
			                     int cbString,ref GDISize lpSize);
		
		[DllImport("Gdi32.dll")]
		public static extern bool BitBlt(nint hdcDest, int nXDest, int nYDest, int nWidth, 
		                                 int nHeight, nint hdcSrc , int nXSrc, int nYSrc, 
		                                 RasterOp dwRop);
		[DllImport("Gdi32.dll")]
		public static extern int SetROP2(nint hdc, int rop); 

		[DllImport("Gdi32.dll")]
		public static extern int MoveToEx(nint hdc, int x, int y, nint lppoint);

		[DllImport("Gdi32.dll")]
		public static extern bool Rectangle(nint hdc, int nLeftRect, 
		                                    int nTopRect, int nRightRect,
		                                    int nBottomRect) ;

		[DllImport("Gdi32.dll")]
		 public static extern int TextOut(nint hdc, int nXStart, int nYStart, 
		                                  string text, int Length);
		
		[DllImport("Gdi32.dll")]
		public static extern int LineTo(nint hdc, int X, int Y);
		
		[DllImport("Gdi32.dll")]
		public static extern int SetBkMode(nint hdc, BackgroundMode iBkMode);

		[DllImport("Gdi32.dll")]
		 public static extern int SetTextColor(nint hdc, int color); 

		[DllImport("Gdi32.dll")]
		public static extern int SetBkColor(nint hdc, int color); 

		[DllImport("Gdi32.dll")]
	  	public static extern nint SelectObject(nint hdc, nint obj);

		[DllImport("Gdi32.dll")]
		public static extern  nint GetStockObject(StockObjects fnObject);

		[DllImport("Gdi32.dll")]
		public static extern bool DeleteObject(nint hObject);
	
		[DllImport("Gdi32.dll")]
		public static extern nint CreateCompatibleDC(nint hdc);
		
		[DllImport("Gdi32.dll")]
		public static extern nint CreateCompatibleBitmap(nint hdc, int nWidth, 
		                                                 int nHeight);
		
		[DllImport("Gdi32.dll")]
		public static extern int FillRect(nint hDC, ref GDIRect lprc, nint hbr);

		[DllImport("Gdi32.dll")]
		public static extern int FrameRect(nint hDC, ref GDIRect lprc, nint hbr);
		
		
		[DllImport("Gdi32.dll")]
		public static extern bool DeleteDC(nint hdc);

		#endregion Wrapped GDI Functions
		
		public GDI ()
		{
		}
		/// <summary>
		/// Packs the channels into a GDI COLORREF laid out as 0x00BBGGRR, so red lands in the low
		/// byte: RGB(255,0,0) is 255 and RGB(0,0,255) is 255*65536 = 16711680.
		/// </summary>
		public static int RGB(int R,int G, int B)
		{
			return R + 256*(G + 256*B);
		}

		/// <summary>
		/// Alpha is dropped, because a COLORREF has no alpha channel.
		/// </summary>
		public static int FromColor(Color color)
		{
			return RGB(color.R,color.G,color.B);
		}
		
		/// <summary>
		/// Copies the edges one by one; Right and Bottom keep Rectangle's meaning of the first
		/// coordinate past the rectangle.
		/// </summary>
		public static GDIRect ToRect( Rectangle rectangle )
		{
			GDIRect rect;
			rect.left = rectangle.Left;
			rect.right = rectangle.Right;
			rect.bottom = rectangle.Bottom;
			rect.top = rectangle.Top;
			return rect;
		}

	}
	public class SimpleGDILabel
	{
		
		public System.Drawing.Color foreColor;
		public System.Drawing.Color backColor;
		private System.Drawing.Color shadow = Color.FromArgb(200,0,0,0);
		public System.Drawing.Color Shadow
		{
			set
			{
				shadow =  value;
			}
			get
			{
				return shadow;
			}
		}		
		private System.Drawing.Point location;
		public System.Drawing.Point Location
		{
			set
			{
				location =  value;
				Rectangle = new Rectangle(location,size);
			}
			get
			{
				return location;
			}
		}
		private System.Drawing.Rectangle Rectangle;
		public System.Drawing.Size size;
		public System.Drawing.Size Size
		{
			get { return size; }
			set
			{
				size = value; 
				Rectangle = new Rectangle(location,size);
			}
		}
		public string Text; 
		
		public System.Drawing.ContentAlignment TextAlign;
		private System.Drawing.Font font;
		public System.Drawing.Font Font
		{
			get
			{
				return font;
			}
			set
			{
				font =  value;
				// Converts the Offset setting into pixels relative to the font height: with offset
				// 30 and a font 20 px high, 30*20/400 = 1.5, truncated to 1.
				PixelOffset = (int)(offset*font.GetHeight()/400f);
				GDI.DeleteObject(hfnt);
				// The old GDI font handle is deleted before the new one is created, so each label
				// owns one font handle at a time.
				hfnt = font.ToHfont();
			}
		}
		public bool Visible;
		public int Height
		{
			get
			{
				return size.Height;
			}
			set
			{
				Size = new Size(size.Width,value);
			}
		}
		public int Width
		{
			get
			{
				return size.Width;
			}
			set
			{
				Size = new Size(value,size.Height);
			}
		}
		public int PreferredHeight
		{
			get
			{
				// Adds the shadow's pixel offset only when DropShadow is set, so the reported
				// height leaves room for the shadow.
				int shadowOffset = 0;
				if ( DropShadow )
				{
				   	shadowOffset = PixelOffset;
				}
				GDISize textSize = new GDISize();
				// The form's HDC is borrowed only for the measurement: the label's font is
				// selected, the text is measured, the previous font is restored and the HDC is
				// released before the Graphics can be used again.
				nint hdc = Graphics.GetHdc();
				nint old = GDI.SelectObject(hdc,this.hfnt);
				GDI.GetTextExtentPoint32(hdc,Text,Text.Length,ref textSize);
				GDI.SelectObject(hdc,old);
				Graphics.ReleaseHdc(hdc);
				// The extra 1 pixel is added to the measured height; for example, 18 px of text
				// with a 1 px shadow gives 20.
				return textSize.Height+shadowOffset+1;
			}
		}
		public int PreferredWidth
		{
			get
			{
				// Without a Graphics there is no DC to measure with, so the width is reported as
				// 0, which Draw then treats as a zero-width text.
				if (Graphics != null)
				{
					int shadowOffset = 0;
					if ( DropShadow )
					{
						shadowOffset = PixelOffset;
					}
					GDISize textSize = new GDISize();
					nint hdc = Graphics.GetHdc();
					nint old = GDI.SelectObject(hdc,this.hfnt);
					GDI.GetTextExtentPoint32(hdc,Text,Text.Length,ref textSize);
					GDI.SelectObject(hdc,old);
					Graphics.ReleaseHdc(hdc);
					// For example, text 80 px wide with DropShadow and PixelOffset 1 gives 82.
					return textSize.Width+shadowOffset+1;
				}
				else
				{
					return 0;
				}
			}
		}
		public bool DropShadow;
		private int offset;
		private int PixelOffset;
		/// <summary>
		/// The setter reads the current font's height, so a font must already be assigned; the
		/// constructor therefore writes the offset field directly before Font is set.
		/// </summary>
		public int Offset
		{
			set
			{
				offset = value;
				PixelOffset = (int)(offset*font.GetHeight()/400f);
			}
			get
			{
				return offset;
			}
		}
		public Graphics Graphics;
		private nint hfnt;
		private int TextColor;
		private int BgColor;
		
		private nint hPen;
		private nint hBrush;
		
	    public SimpleGDILabel (Form form)
		{
	   		ForeColor = Color.Blue;
			BackColor = Color.Black;
	   		Location = new Point(0,0);
	   		// Written to the field rather than through Offset because no font exists yet; the Font
	   		// setter two lines below then turns this value into PixelOffset.
	   		offset = 30;  
	   		Size = new Size(50,200);
	   		Font = new Font("Arial",12);
	   		Text = "SimpleLabel";
	   		Visible = true;
		 	// This Graphics serves only for measuring text in PreferredWidth and PreferredHeight;
		 	// drawing uses the DC given to Draw.
		 	Graphics = form.CreateGraphics(); 
		 	Graphics.SmoothingMode = SmoothingMode.AntiAlias;
		}
		~SimpleGDILabel()
		{
			GDI.DeleteObject(hfnt);
			GDI.DeleteObject(hPen);
			GDI.DeleteObject(hBrush);
		}
		public System.Drawing.Color BackColor
		{
		    get
			{
		   		return backColor;
	   		}
		    set
			{
		   		backColor = value;
		   		BgColor = GDI.FromColor(backColor);
				// Every assignment of BackColor replaces the pen and brush with new ones from the colour.
				GDI.DeleteObject(hPen);
				GDI.DeleteObject(hBrush);
				hPen = GDI.CreatePen((int)PenStyle.Solid,1,GDI.FromColor(backColor));
				hBrush = GDI.CreateSolidBrush(GDI.FromColor(backColor));
			}
		}
		public System.Drawing.Color ForeColor
		{
		    get
			{
		   		return foreColor;
	   		}
		    set
			{
		   		foreColor = value;
		   		TextColor =  GDI.FromColor(foreColor);
			}
		}
		
		public void Draw(nint DC)
		{
			if (Visible)
			{
				nint oldFont;
				int XAdjust = 0;
				switch (TextAlign)
				{
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.TopCenter:
			 		case ContentAlignment.BottomCenter:
						// Only the horizontal part of TextAlign is applied, and only for the three
						// centre alignments: a 200 px wide label with 80 px of text starts drawing
						// 60 px right of Location.X. Every other alignment draws at Location.X,
						// and y is always Location.Y.
						XAdjust = (size.Width-PreferredWidth)/2;
						break;
					default:
						break;
				}
				// The label's font is selected into the caller's DC and the previous font is put
				// back after drawing, so the DC is left as it was received apart from the text and
				// background colours.
				oldFont = GDI.SelectObject(DC,this.hfnt);
				// Opaque mode makes TextOut fill each character cell with BgColor, so the text
				// covers whatever was drawn underneath.
				GDI.SetBkMode(DC,BackgroundMode.Opaque);
				GDI.SetTextColor(DC,TextColor);
				GDI.SetBkColor(DC,BgColor);
				GDI.TextOut(DC,Location.X+XAdjust, Location.Y, Text, Text.Length);
				GDI.SelectObject(DC,oldFont);	
			}	
		}
	}
}
