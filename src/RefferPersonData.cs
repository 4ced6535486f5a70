/*
 * Holds one registered person's record as settable properties, filled either one by one after the
 * empty constructor or all at once by the full constructor. The full constructor stores its
 * arguments as given, except the category: that arrives as a numeric code and is turned into its
 * display text by searching CommonUtil.CategoryList.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace PersonRegist
{
    /// <summary>
    /// 個人情報クラス
    /// </summary>
    public sealed class RefferPersonData
    {
        /// <summary>
        /// DBのuser_idカラム
        /// </summary>
        public string user_id
        {
            get;
            set;
        }

        /// <summary>
        /// 登録メンバー欄に表示する顔画像
        /// </summary>
        public BitmapImage faceImage
        {
            get;
            set;
        }

        /// <summary>
        /// faceImageのURI
        /// </summary>
        public string faceImageUri
        {
            get;
            set;
        }

        /// <summary>
        /// 登録日時（問い合わせ画面表示用）
        /// </summary>
        public string registTime
        {
            get;
            set;
        }

        /// <summary>
        /// 登録日時（クラスのコンストラクタ用）
        /// </summary>
        public DateTime registDateTime
        {
            get;
            set;
        }

        /// <summary>
        /// 氏名
        /// </summary>
        public string name
        {
            get;
            set;
        }

        /// <summary>
        /// 年齢
        /// </summary>
        public string age
        {
            get;
            set;
        }

        /// <summary>
        /// 年齢の判定結果
        /// </summary>
        public string _age
        {
            get;
            set;
        }

        /// <summary>
        /// 性別
        /// </summary>
        public string gender
        {
            get;
            set;
        }

        /// <summary>
        /// 性別の判定結果
        /// </summary>
        public string _gender
        {
            get;
            set;
        }

        /// <summary>
        /// 備考
        /// </summary>
        public string remarks
        {
            get;
            set;
        }

        /// <summary>
        /// カテゴリ
        /// </summary>
        public string category
        {
            get;
            set;
        }

        /// <summary>
        /// 照合結果表示用
        /// </summary>
        public string Matching
        {
            get;
            set;
        }

        /// <summary>
        /// 照合時の値を120%した値
        /// </summary>
        public string sensitivity
        {
            get;
            set;
        }

        /// <summary>
        /// Leaves every property at its default (null for the strings and images, DateTime.MinValue
        /// for registDateTime) so callers can set them afterwards.
        /// </summary>
        public RefferPersonData()
        {
        }

        /// <summary>
        /// Only category_num is transformed; every other argument, null included, is stored
        /// unchanged in the property of the same name.
        /// </summary>
        public RefferPersonData(string user_id, BitmapImage faceImage, string faceImageUri, string registTime, DateTime registDateTime, string name, string age, string _age, string gender, string _gender, string remarks, string category_num, string sensitivity)
        {
            this.user_id = user_id;
            this.faceImage = faceImage;
            this.faceImageUri = faceImageUri;
            this.registTime = registTime;
            this.registDateTime = registDateTime;
            this.name = name;
            this.age = age;
            this._age = _age;
            this.gender = gender;
            this._gender = _gender;
            this.remarks = remarks;

            this.sensitivity = sensitivity;

            int num;
            // The parse result is ignored, so null, empty or non-numeric input leaves num at 0 and
            // is looked up as category 0; for example "abc" behaves like "0".
            int.TryParse(category_num, out num);
            // Makes category an empty string rather than null when no entry's key matches num.
            category = "";    // 初期化
            // Scans the entries in list order, and the break keeps the first entry whose key
            // matches; for example, with "3" the text paired with key 3 becomes category.
            foreach ( KeyValuePair<int, string> item in CommonUtil.CategoryList)
            {
                if ( item.Key == num)
                {
                    this.category = item.Value;
                    break;
                }
            }
        }
    }
}
