/*
 * Turns native face-detection results into FaceData boxes. It reads each of the first facenum
 * results as x, y, w, h and trims the longer side, so each box becomes a square centred on the
 * original box.
 */
using System.Collections.Generic;

namespace PersonRegist
{
    internal class FaceDataList : List<FaceData>
    {
        private FaceDataList()
        {
        }
        /// <summary>
        /// 検出結果からFaceDataのリストを作成する。
        /// </summary>
        /// <param name="detResults">DetectResult_ex[]</param>
        /// <param name="facenum">int</param>
        public FaceDataList(Lib_CFaceDetect.DetectResult_ex[] detResults, int facenum)
        {
            // facenum, not detResults.Length, bounds the loop, so it must not exceed the array
            // length.
            for (int cnt = 0; cnt < facenum; cnt++)
            {
                int x = detResults[cnt].rect[0];
                int y = detResults[cnt].rect[1];
                int w = detResults[cnt].rect[2];
                int h = detResults[cnt].rect[3];
                // 枠長方形のリサイズ(短いほうに合わせる)
                if (h > w)
                {
                    int mv = h - w;
                    // Example: w=100, h=140 gives mv=40, so y moves down 20 and h becomes 100; an
                    // odd mv such as 41 still shifts by 20.
                    y = y + mv / 2;
                    h = w;
                }
                else if (w > h)
                {
                    int mv = w - h;
                    x = x + mv / 2;
                    w = h;
                }
                this.Add(new FaceData(x, y, w, h));
            }
        }
    }
}
