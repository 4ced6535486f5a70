/*
 * Reads values from the application's appSettings and appends timestamped lines to log files in
 * the program's folder. The category list is built from the settings on first access and kept in a
 * static field, so every later read returns that same list.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace PersonRegist
{
    /// <summary>
    /// 設定とログの共通処理
    /// </summary>
    public static class CommonUtil
    {
        /// <summary>ログのレベル</summary>
        public enum Level
        {
            Debug,
            Info,
            Error
        }

        /// <summary>カテゴリ番号とカテゴリ名</summary>
        private static SortedList<int, string> categoryList;

        /// <summary>
        /// 設定値を数値で返す。無いか数値でなければ0
        /// </summary>
        /// <param name="key">appSettingsのキー</param>
        /// <returns>int</returns>
        public static int GetAsInt(string key)
        {
            int value;
            // A missing key gives null and a non-number fails to parse; both leave value at 0, so
            // "60" gives 60 and "abc" gives 0.
            int.TryParse(ConfigurationManager.AppSettings[key], out value);
            return value;
        }

        /// <summary>
        /// プログラムのフォルダの「name.log」に1行追記する
        /// </summary>
        /// <param name="name">ログ名</param>
        /// <param name="level">レベル</param>
        /// <param name="message">メッセージ</param>
        public static void Log(string name, Level level, string message)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".log");
            // Each call opens the file, appends one line and closes it, creating the file if
            // needed.
            File.AppendAllText(path, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine);
        }

        /// <summary>
        /// カテゴリ一覧：appSettingsの「Category番号」から一度だけ作る
        /// </summary>
        public static SortedList<int, string> CategoryList
        {
            get
            {
                if (categoryList == null)
                {
                    categoryList = new SortedList<int, string>();
                    foreach (string key in ConfigurationManager.AppSettings.AllKeys)
                    {
                        int num;
                        // The text after "Category" must parse as an int, so "Category3" maps to 3
                        // while "Category" or "CategoryName" is skipped; the indexer lets a later
                        // duplicate such as "Category03" overwrite "Category3".
                        if (key.StartsWith("Category", StringComparison.Ordinal) && int.TryParse(key.Substring("Category".Length), out num))
                        {
                            categoryList[num] = ConfigurationManager.AppSettings[key];
                        }
                    }
                }
                return categoryList;
            }
        }
    }
}
