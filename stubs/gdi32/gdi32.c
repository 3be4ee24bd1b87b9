/*
 * STAND-IN for the Windows text calls of gdi32.dll that the manager's HTML label (LinkText,
 * StrMeasure) makes; Windows' GDI is a renderer that is not rebuilt. Under Mono an HDC from
 * Graphics.GetHdc is libgdiplus' own graphics object, so this stand-in measures and draws the
 * text with libgdiplus: CreateFontIndirectW makes a GDI+ font, SelectObject and SetTextColor
 * remember the font and colour of a context, GetCharABCWidthsFloatW measures one character and
 * ExtTextOutW draws a string at a point. Background calls are accepted and change nothing.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;
typedef void *GpGraphics, *GpFont, *GpFontFamily, *GpBrush, *GpStringFormat, *GpImage;
typedef struct { float X, Y, Width, Height; } RectF;

extern int GdipCreateFontFamilyFromName(const WCHAR *name, void *collection, GpFontFamily **family);
extern int GdipGetGenericFontFamilySansSerif(GpFontFamily **family);
extern int GdipCreateFont(const GpFontFamily *family, float size, int style, int unit, GpFont **font);
extern int GdipDeleteFont(GpFont *font);
extern int GdipCreateSolidFill(uint32_t argb, GpBrush **brush);
extern int GdipDeleteBrush(GpBrush *brush);
extern int GdipStringFormatGetGenericTypographic(GpStringFormat **format);
extern int GdipCloneStringFormat(const GpStringFormat *format, GpStringFormat **clone);
extern int GdipSetStringFormatFlags(GpStringFormat *format, int flags);
extern int GdipDrawString(GpGraphics *g, const WCHAR *s, int length, const GpFont *font, const RectF *rect, const GpStringFormat *format, const GpBrush *brush);
extern int GdipMeasureString(GpGraphics *g, const WCHAR *s, int length, const GpFont *font, const RectF *rect, const GpStringFormat *format, RectF *box, int *fitted, int *lines);
extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, GpImage **bitmap);
extern int GdipGetImageGraphicsContext(GpImage *image, GpGraphics **g);
extern int GdipSetTextRenderingHint(GpGraphics *g, int hint);
extern int GdipGetDC(GpGraphics *g, void **hdc);
extern int GdipReleaseDC(GpGraphics *g, void *hdc);

#define UNIT_PIXEL 2
#define PIXEL_FORMAT_32BPP_ARGB 0x26200A
#define MEASURE_TRAILING_SPACES 0x800
#define TEXT_ANTIALIAS 4
#define CONTEXTS 64

typedef struct {
	int32_t lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
	uint8_t lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
	WCHAR lfFaceName[32];
} LOGFONTW;

typedef struct { float abcfA, abcfB, abcfC; } ABCFLOAT;

static struct { void *hdc; GpFont *font; uint32_t color; } contexts[CONTEXTS];
static int next_context;
static GpStringFormat *format;
static GpGraphics *measure;

static int context(void *hdc)
{
	for (int i = 0; i < CONTEXTS; i++)
		if (contexts[i].hdc == hdc)
			return i;
	int i = next_context++ % CONTEXTS;
	contexts[i].hdc = hdc;
	contexts[i].font = NULL;
	contexts[i].color = 0;
	return i;
}

static void init(void)
{
	if (format)
		return;
	GpStringFormat *typographic;
	GpImage *bitmap;
	GdipStringFormatGetGenericTypographic(&typographic);
	GdipCloneStringFormat(typographic, &format);
	GdipSetStringFormatFlags(format, MEASURE_TRAILING_SPACES);
	GdipCreateBitmapFromScan0(1, 1, 0, PIXEL_FORMAT_32BPP_ARGB, NULL, &bitmap);
	GdipGetImageGraphicsContext(bitmap, &measure);
	GdipSetTextRenderingHint(measure, TEXT_ANTIALIAS);
}

void *CreateFontIndirectW(const LOGFONTW *lf)
{
	GpFontFamily *family = NULL;
	GpFont *font = NULL;
	int style = (lf->lfWeight >= 700 ? 1 : 0) | (lf->lfItalic ? 2 : 0) | (lf->lfUnderline ? 4 : 0) | (lf->lfStrikeOut ? 8 : 0);
	float size = (float)(lf->lfHeight < 0 ? -lf->lfHeight : lf->lfHeight);
	if (GdipCreateFontFamilyFromName(lf->lfFaceName, NULL, &family) != 0)
		GdipGetGenericFontFamilySansSerif(&family);
	GdipCreateFont(family, size > 0 ? size : 11, style, UNIT_PIXEL, &font);
	return font;
}

void *SelectObject(void *hdc, void *object)
{
	int i = context(hdc);
	void *previous = contexts[i].font;
	contexts[i].font = object;
	return previous;
}

int DeleteObject(void *object)
{
	for (int i = 0; i < CONTEXTS; i++)
		if (contexts[i].font == object)
			contexts[i].font = NULL;
	return object && GdipDeleteFont(object) == 0;
}

int SetBkMode(void *hdc, int mode) { return 1; }
int SetBkColor(void *hdc, int color) { return 0xFFFFFF; }

/* COLORREF is 0x00BBGGRR; GDI+ wants 0xAARRGGBB. */
uint32_t SetTextColor(void *hdc, uint32_t colorref)
{
	int i = context(hdc);
	uint32_t previous = contexts[i].color;
	contexts[i].color = colorref;
	return previous;
}

int GetCharABCWidthsFloatW(void *hdc, uint32_t first, uint32_t last, ABCFLOAT *widths)
{
	GpFont *font = contexts[context(hdc)].font;
	RectF layout = { 0, 0, 10000, 10000 }, box = { 0, 0, 0, 0 };
	init();
	for (uint32_t c = first; c <= last; c++, widths++) {
		WCHAR ch = (WCHAR)c;
		box.Width = 0;
		if (font)
			GdipMeasureString(measure, &ch, 1, font, &layout, format, &box, NULL, NULL);
		widths->abcfA = widths->abcfC = 0;
		widths->abcfB = box.Width;
	}
	return 1;
}

/* The context is busy while its HDC is out, so it is released for the drawing and taken back. */
int ExtTextOutW(void *hdc, int x, int y, unsigned options, const void *rect, const WCHAR *text, int count, const int *dx)
{
	int i = context(hdc);
	GpBrush *brush = NULL;
	void *again = NULL;
	RectF at = { (float)x, (float)y, 0, 0 };
	uint32_t c = contexts[i].color;
	if (!contexts[i].font)
		return 0;
	init();
	GdipReleaseDC(hdc, hdc);
	GdipCreateSolidFill(0xFF000000u | ((c & 0xFF) << 16) | (c & 0xFF00) | ((c >> 16) & 0xFF), &brush);
	GdipSetTextRenderingHint(hdc, TEXT_ANTIALIAS);
	int status = GdipDrawString(hdc, text, count, contexts[i].font, &at, format, brush);
	GdipDeleteBrush(brush);
	GdipGetDC(hdc, &again);
	return status == 0;
}
