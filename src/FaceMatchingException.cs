using System;

namespace PersonRegist
{
    /// <summary>
    /// 顔画像の処理で起きた例外を包む例外
    /// </summary>
    public class FaceMatchingException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inner">元の例外</param>
        public FaceMatchingException(Exception inner)
            : base(inner.Message, inner)
        {
        }
    }
}
