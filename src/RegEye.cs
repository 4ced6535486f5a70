namespace PersonRegist
{
    /// <summary>
    /// 目と口の座標クラス（登録画像のピクセル）
    /// </summary>
    public class RegEye
    {
        /// <summary>左目のX座標</summary>
        public int leftX;
        /// <summary>左目のY座標</summary>
        public int leftY;
        /// <summary>右目のX座標</summary>
        public int rightX;
        /// <summary>右目のY座標</summary>
        public int rightY;
        /// <summary>口のX座標</summary>
        public int mouseX;
        /// <summary>口のY座標</summary>
        public int mouseY;
        /// <summary>目の位置を登録するか</summary>
        public bool bEyeRegist;
        /// <summary>OKで確定した座標があるか</summary>
        public bool bRegistered;
    }
}
