/*
 * Stand-in for Windows' Gdi32.dll on hosts that have none (Linux and Mono). It holds only the GDI
 * calls that GDIInterop makes, and does their work with libgdiplus, which Mono's System.Drawing has
 * loaded already. Under Mono a Graphics' HDC is the GDI+ graphics itself (GdipGetDC), and a
 * Font's HFONT is the GDI+ font (Font.ToHfont). Build: gcc -shared -fPIC -o libGdi32.so gdi32.c -l:libgdiplus.so.0
 */
#include <math.h>
#include <pthread.h>
#include <stdlib.h>

typedef struct
{
	float X, Y, Width, Height;
} RectF;

int GdipGetDC(void *graphics, void **hdc);
int GdipReleaseDC(void *graphics, void *hdc);
int GdipCreateSolidFill(unsigned int argb, void **brush);
int GdipDeleteBrush(void *brush);
int GdipFillRectangle(void *graphics, void *brush, float x, float y, float width, float height);
int GdipStringFormatGetGenericTypographic(void **format);
int GdipDrawString(void *graphics, const unsigned short *text, int length, void *font,
                   const RectF *layout, void *format, void *brush);
int GdipMeasureString(void *graphics, const unsigned short *text, int length, void *font,
                      const RectF *layout, void *format, RectF *box, int *fitted, int *lines);

#define OPAQUE 2

/* What has been selected into or set on a device context. */
struct DC
{
	void *hdc;
	void *font;
	int textColor;
	int bkColor;
	int bkMode;
};

static struct DC dcs[16];
static int nextDC;
static void *format;

static struct DC *State(void *hdc)
{
	struct DC *dc;
	int i;
	for (i = 0; i < 16; i++)
	{
		if (dcs[i].hdc == hdc)
		{
			return &dcs[i];
		}
	}
	/* A new DC takes the oldest slot, with Windows' defaults: black text on white, opaque. */
	dc = &dcs[nextDC++ % 16];
	dc->hdc = hdc;
	dc->font = NULL;
	dc->textColor = 0;
	dc->bkColor = 0xFFFFFF;
	dc->bkMode = OPAQUE;
	return dc;
}

/* A COLORREF is 0x00BBGGRR; GDI+ takes an opaque 0xAARRGGBB. */
static void *SolidBrush(int color)
{
	void *brush = NULL;
	GdipCreateSolidFill(0xFF000000u | (color & 0xFF) << 16 | (color & 0xFF00) | (color >> 16 & 0xFF), &brush);
	return brush;
}

static unsigned short *Widen(const char *text, int length)
{
	unsigned short *wide = malloc((length + 1) * sizeof(unsigned short));
	int i;
	for (i = 0; i < length; i++)
	{
		wide[i] = (unsigned char)text[i];
	}
	wide[length] = 0;
	return wide;
}

/* Typographic layout adds no padding, so the text starts at x as TextOut's does. */
static void *Format(void)
{
	if (format == NULL)
	{
		GdipStringFormatGetGenericTypographic(&format);
	}
	return format;
}

/* GDI+ refuses to draw on a graphics whose DC is out, so the DC is handed back around the work. */
static int Release(void *hdc)
{
	return GdipReleaseDC(hdc, hdc) == 0;
}

static void Retake(void *hdc, int held)
{
	if (held)
	{
		GdipGetDC(hdc, &hdc);
	}
}

/* Sets a mode or colour of a DC and returns the one it had. */
static int Swap(int *field, int value)
{
	int old = *field;
	*field = value;
	return old;
}

/*
 * A pen or a brush is a handle that holds its colour. The ones made are kept in a list, so that
 * DeleteObject frees those alone: a font is the GDI+ font of its Font, which frees it. A label's
 * finalizer deletes too, so the list is locked.
 */
struct Brush
{
	struct Brush *next;
	int color;
};

static struct Brush *brushes;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

void *CreateSolidBrush(int color)
{
	struct Brush *brush = malloc(sizeof(struct Brush));
	brush->color = color;
	pthread_mutex_lock(&lock);
	brush->next = brushes;
	brushes = brush;
	pthread_mutex_unlock(&lock);
	return brush;
}

int DeleteObject(void *obj)
{
	struct Brush **at = &brushes;
	struct Brush *found;
	pthread_mutex_lock(&lock);
	while (*at != NULL && *at != obj)
	{
		at = &(*at)->next;
	}
	found = *at;
	if (found != NULL)
	{
		*at = found->next;
		free(found);
	}
	pthread_mutex_unlock(&lock);
	return found != NULL;
}

void *CreatePen(int style, int width, int color)
{
	return CreateSolidBrush(color);
}

void *SelectObject(void *hdc, void *obj)
{
	struct DC *dc = State(hdc);
	void *old = dc->font;
	dc->font = obj;
	return old;
}

int SetBkMode(void *hdc, int mode)
{
	return Swap(&State(hdc)->bkMode, mode);
}

int SetTextColor(void *hdc, int color)
{
	return Swap(&State(hdc)->textColor, color);
}

int SetBkColor(void *hdc, int color)
{
	return Swap(&State(hdc)->bkColor, color);
}

int GetTextExtentPoint32(void *hdc, const char *text, int length, int *size)
{
	struct DC *dc = State(hdc);
	unsigned short *wide = Widen(text, length);
	RectF at = { 0, 0, 0, 0 };
	RectF box = { 0, 0, 0, 0 };
	int held = Release(hdc);
	int status = GdipMeasureString(hdc, wide, length, dc->font, &at, Format(), &box, NULL, NULL);
	Retake(hdc, held);
	free(wide);
	size[0] = (int)ceilf(box.Width);
	size[1] = (int)ceilf(box.Height);
	return status == 0;
}

int TextOut(void *hdc, int x, int y, const char *text, int length)
{
	struct DC *dc = State(hdc);
	unsigned short *wide = Widen(text, length);
	RectF at = { x, y, 0, 0 };
	RectF box;
	void *brush;
	int status;
	int held = Release(hdc);
	if (dc->bkMode == OPAQUE)
	{
		GdipMeasureString(hdc, wide, length, dc->font, &at, Format(), &box, NULL, NULL);
		brush = SolidBrush(dc->bkColor);
		GdipFillRectangle(hdc, brush, box.X, box.Y, box.Width, box.Height);
		GdipDeleteBrush(brush);
	}
	brush = SolidBrush(dc->textColor);
	status = GdipDrawString(hdc, wide, length, dc->font, &at, Format(), brush);
	GdipDeleteBrush(brush);
	Retake(hdc, held);
	free(wide);
	return status == 0;
}
