/*
 * Reports an exception twice: its full text, including the stack trace, goes to PersonRegist.log
 * at Error level, and only its message appears in an error message box.
 */
using System;
using System.Windows;

namespace PersonRegist
{
    /// <summary>
    /// 例外の後処理
    /// </summary>
    public static class ExceptionAfterProc
    {
        /// <summary>
        /// 例外をログに書き、ユーザーに知らせる
        /// </summary>
        /// <param name="ex">例外</param>
        public static void AfterProc(Exception ex)
        {
            CommonUtil.Log("PersonRegist", CommonUtil.Level.Error, ex.ToString());
            MessageBox.Show(ex.Message, "PersonRegist", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
