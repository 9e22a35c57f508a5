/* Stand-in for Gdi32.dll, with only CreateRoundRectRgn (SplashForm). Under Mono an HRGN is a
   libgdiplus GpRegion* (Region.FromHrgn clones it), so the rounded rectangle is built on
   libgdiplus's flat API: the four corner arcs, joined by the edges, turned into a region. */
#include <stddef.h>

typedef struct GpPath GpPath;
typedef struct GpRegion GpRegion;

int GdipCreatePath(int fillMode, GpPath **path);
int GdipAddPathArcI(GpPath *path, int x, int y, int width, int height, float startAngle, float sweepAngle);
int GdipClosePathFigure(GpPath *path);
int GdipCreateRegionPath(GpPath *path, GpRegion **region);
int GdipDeletePath(GpPath *path);

void *CreateRoundRectRgn(int left, int top, int right, int bottom, int ellipseWidth, int ellipseHeight)
{
    GpPath *path = NULL;
    GpRegion *region = NULL;
    int w = ellipseWidth < right - left ? ellipseWidth : right - left;
    int h = ellipseHeight < bottom - top ? ellipseHeight : bottom - top;

    if (GdipCreatePath(0, &path) != 0)
        return NULL;
    GdipAddPathArcI(path, left, top, w, h, 180, 90);
    GdipAddPathArcI(path, right - w, top, w, h, 270, 90);
    GdipAddPathArcI(path, right - w, bottom - h, w, h, 0, 90);
    GdipAddPathArcI(path, left, bottom - h, w, h, 90, 90);
    GdipClosePathFigure(path);
    GdipCreateRegionPath(path, &region);
    GdipDeletePath(path);
    return region;
}
