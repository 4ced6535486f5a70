/*
 * Checks CommonUtil against the test project's configuration, which must hold EyesDistance as 60
 * and exactly Category1 to Category4, the first being 社員.
 */
using System;
using System.IO;
using Xunit;

namespace PersonRegist.Tests
{
    public class CommonUtilTest
    {
        [Fact]
        public void GetAsIntReadsTheSettingAndGivesZeroForAMissingOne()
        {
            Assert.Equal(60, CommonUtil.GetAsInt("EyesDistance"));
            Assert.Equal(0, CommonUtil.GetAsInt("NoSuchSetting"));
        }

        [Fact]
        public void CategoryListHoldsTheNumberedCategoriesOnly()
        {
            // SortedList returns its keys in ascending order, so this also checks their order.
            Assert.Equal(new[] { 1, 2, 3, 4 }, CommonUtil.CategoryList.Keys);
            Assert.Equal("社員", CommonUtil.CategoryList[1]);
        }

        [Fact]
        public void LogAppendsALineToTheNamedFile()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommonUtilTest.log");
            // Starting with no file makes the line count depend only on the two calls below.
            File.Delete(path);

            CommonUtil.Log("CommonUtilTest", CommonUtil.Level.Debug, "first");
            CommonUtil.Log("CommonUtilTest", CommonUtil.Level.Debug, "second");

            string[] lines = File.ReadAllLines(path);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("[Debug] second", lines[1]);
        }
    }
}
