/*
 * Stand-in for the native eye and mouth detector Lib_PointDetect.dll, which can't be had.
 * It finds no real face: it takes the darkest pixel of each region where an eye or the mouth
 * would lie in a frontal face image.
 */
#ifdef _WIN32
#define POINTDETECT_API __declspec(dllexport)
#else
#define POINTDETECT_API __attribute__((visibility("default")))
#define __cdecl
#endif

/* Writes the x, y of the darkest pixel in [x0, x1) x [y0, y1) to point; the first one found,
 * row by row, wins a tie. */
static void darkest(const unsigned char *img, int stride, int x0, int y0, int x1, int y1, int *point)
{
    int best = 256;
    int x, y;
    point[0] = x0;
    point[1] = y0;
    for (y = y0; y < y1; y++)
    {
        for (x = x0; x < x1; x++)
        {
            if (img[y * stride + x] < best)
            {
                best = img[y * stride + x];
                point[0] = x;
                point[1] = y;
            }
        }
    }
}

/*
 * pImg: 8-bit grey, each row padded to a multiple of 4 bytes. pPoint: 30 ints, [0],[1] and
 * [2],[3] the eyes in the upper-left and upper-right quarters, [26],[27] the mouth.
 * Returns 0 when points were found, 1 when the image is blank, 2 on bad arguments.
 */
POINTDETECT_API int __cdecl GetEyesPointDetect(const unsigned char *pImg, int iImgHeight, int iImgWidth, int *pPoint)
{
    int stride = (iImgWidth + 3) / 4 * 4;
    int blank = 1;
    int i, x, y;
    if (pImg == 0 || pPoint == 0 || iImgHeight <= 0 || iImgWidth <= 0)
    {
        return 2;
    }
    for (y = 0; y < iImgHeight && blank; y++)
    {
        for (x = 0; x < iImgWidth; x++)
        {
            if (pImg[y * stride + x] != pImg[0])
            {
                blank = 0;
                break;
            }
        }
    }
    if (blank)
    {
        return 1;
    }
    for (i = 0; i < 30; i++)
    {
        pPoint[i] = 0;
    }
    darkest(pImg, stride, 0, 0, iImgWidth / 2, iImgHeight / 2, pPoint);
    darkest(pImg, stride, iImgWidth / 2, 0, iImgWidth, iImgHeight / 2, pPoint + 2);
    darkest(pImg, stride, iImgWidth / 3, iImgHeight / 2, iImgWidth * 2 / 3, iImgHeight, pPoint + 26);
    return 0;
}
