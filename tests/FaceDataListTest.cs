/*
 * Checks how FaceDataList turns detector rectangles into square face boxes and caps how many it
 * keeps.
 */
using Xunit;

namespace PersonRegist.Tests
{
    public class FaceDataListTest
    {
        private static Lib_CFaceDetect.DetectResult_ex Result(int x, int y, int w, int h)
        {
            return new Lib_CFaceDetect.DetectResult_ex { rect = new[] { x, y, w, h } };
        }

        [Fact]
        public void RectanglesBecomeCentredSquaresOnTheShorterSide()
        {
            Lib_CFaceDetect.DetectResult_ex[] results =
            {
                Result(10, 20, 40, 60),
                Result(10, 20, 60, 40),
                Result(10, 20, 50, 50),
                Result(0, 0, 1, 1),
            };

            // With a limit of 3, the fourth rectangle is expected to be dropped.
            FaceDataList list = new FaceDataList(results, 3);

            Assert.Equal(3, list.Count);
            // A 40 by 60 rectangle shrinks to its shorter side of 40, which moves y down by (60 -
            // 40) / 2 = 10 to 30; a 60 by 40 rectangle moves x instead, to 20.
            Assert.Equal(new[] { 10, 30, 40, 40 }, new[] { list[0].X, list[0].Y, list[0].W, list[0].H });
            Assert.Equal(new[] { 20, 20, 40, 40 }, new[] { list[1].X, list[1].Y, list[1].W, list[1].H });
            Assert.Equal(new[] { 10, 20, 50, 50 }, new[] { list[2].X, list[2].Y, list[2].W, list[2].H });
        }
    }
}
