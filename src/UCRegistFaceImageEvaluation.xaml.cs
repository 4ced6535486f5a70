/*
 * Shows a face image for registration with left-eye, right-eye and mouse markers on a canvas over
 * it, which the user may drag. The caller sets uri or imgSrc, may preset eye or EyesPoint, and
 * then calls initializeWindow, which attaches drag behaviours and loads m_Bmp. WindowLoaded then
 * places markers from registered coordinates, from EyesPoint or from the native detector in
 * PointDetect, and disposes m_Bmp. The shared RegEye holds positions in image pixels; SetEyeMark
 * scales them to canvas units and keeps scaleX and scaleY, which okButton_Click uses to map
 * dragged markers back.
 */
using System;
using System.Net;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Runtime.InteropServices;
using System.Windows.Interactivity;
using Microsoft.Expression.Interactivity.Layout;

namespace PersonRegist
{
    /// <summary>
    /// UCRegistFaceImageEvaluation.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRegistFaceImageEvaluation : Window
    {
        /// <summary>目と口の座標を修正できるかのフラグ</summary>
        public bool bEyeMove = true;
        /// <summary>Bitmap</summary>
        private System.Drawing.Bitmap m_Bmp;
        /// <summary>目と口の座標クラス</summary>
        public RegEye eye;
        /// <summary>画面の比率をガイドライン描写用変数</summary>
        private double scaleX;
        /// <summary>画面の比率をガイドライン描写用変数</summary>
        private double scaleY;
        /// <summary>登録画像Source</summary>
        public System.Windows.Media.ImageSource imgSrc { get; set; }
        /// <summary>登録画像URI</summary>
        public string uri { get; set; }
        /// <summary>ビヘイビア用変数</summary>
        private MouseDragElementBehavior leftBehavior;
        /// <summary>ビヘイビア用変数</summary>
        private MouseDragElementBehavior rightBehavior;
        /// <summary>ビヘイビア用変数</summary>
        private MouseDragElementBehavior mouseBehavior;
        /// <summary>
        /// Optional preset eye positions as strings in the order right X, right Y, left X, left Y,
        /// which is the reverse of the detector's left-first order; when set it needs at least four
        /// entries.
        /// </summary>
        public String[] EyesPoint { get; set; }


        /// <summary>
        /// Native detector that fills an int buffer with point coordinates and returns a status
        /// code, which PointDetect interprets.
        /// </summary>
        [DllImport("Lib_PointDetect.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetEyesPointDetect(System.IntPtr pImg, int iImgWidth, int iImgHeight, System.IntPtr pPoint);
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCRegistFaceImageEvaluation()
        {
            try
            {
                this.eye = new RegEye();
                this.InitializeComponent();
                // Starting empty lets initializeWindow fall back to imgSrc unless the caller
                // supplies a URI, which takes priority when both are set.
                uri = "";

                /** 目と口の位置修正のフラグ */
                int flg = CommonUtil.GetAsInt("EyeMove");
                // An EyeMove value of 0 turns marker dragging off, so no behaviours are attached
                // and okButton_Click keeps the coordinates it already has; any other value leaves
                // dragging on.
                if (flg == 0)
                {
                    bEyeMove = false;
                }
                else
                {
                    bEyeMove = true;
                }
            }
            catch (Exception ex)
            {
                // Constructor errors are reported through ExceptionAfterProc and not rethrown.
                ExceptionAfterProc.AfterProc(ex);
            }
        }
        /// <summary>
        /// 画像をセットする
        /// </summary>
        /// <returns></returns>
        public bool initializeWindow()
        {
            // This method always returns false. Failures reach the caller as a
            // FaceMatchingException instead.
            if (bEyeMove)
            {
                // The three behaviours exist only when bEyeMove is true here;
                // ConstrainToParentBounds keeps each marker inside its parent, and okButton_Click
                // reads their X and Y later.
                this.leftBehavior = new MouseDragElementBehavior();
                this.leftBehavior.ConstrainToParentBounds = true;
                Interaction.GetBehaviors(leftEllipse).Add(this.leftBehavior);

                this.rightBehavior = new MouseDragElementBehavior();
                this.rightBehavior.ConstrainToParentBounds = true;
                Interaction.GetBehaviors(rightEllipse).Add(this.rightBehavior);

                this.mouseBehavior = new MouseDragElementBehavior();
                this.mouseBehavior.ConstrainToParentBounds = true;
                Interaction.GetBehaviors(mouseEllipse).Add(this.mouseBehavior);
            }
            // With neither source set nothing is loaded and m_Bmp stays unset, yet WindowLoaded
            // reads it, so one source must be given before the window loads.
            if (imgSrc != null || uri != "")
            {
                try
                {
                    // The wait cursor is cleared on both the success and the failure path below.
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    if (uri != "")
                    {
                        // GDI+ bitmaps built from a stream need that stream for as long as they
                        // are in use, so m_Bmp is a copy that stays valid after the stream closes.
                        using (WebClient wc = new WebClient())
                        using (Stream stream = wc.OpenRead(uri))
                        using (System.Drawing.Bitmap loaded = new System.Drawing.Bitmap(stream))
                        {
                            m_Bmp = new System.Drawing.Bitmap(loaded);
                        }
                        // The preview is built from the same copy the detector later reads, so the
                        // canvas and the detected points refer to the same pixels.
                        previewImage.Source = ToBitmapSource(m_Bmp);
                    }
                    else
                    {
                        this.previewImage.Source = imgSrc;
                        // The WPF source is re-encoded into a GDI+ bitmap so that PointDetect and
                        // SetEyeMark have a System.Drawing image to work on.
                        this.m_Bmp = (System.Drawing.Bitmap)ImageWpfToGDI(this.imgSrc);
                    }
                    System.Windows.Input.Mouse.OverrideCursor = null;
                }
                catch (Exception ex)
                {
                    System.Windows.Input.Mouse.OverrideCursor = null;
                    System.Diagnostics.Trace.WriteLine("initializeWindow Exception");
                    // Load failures reach the caller wrapped in FaceMatchingException.
                    throw new FaceMatchingException(ex);
                }
            }
            return false;
        }
        /// <summary>
        /// ウインドウロード中のイベント
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント</param>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Already registered coordinates are only drawn; no detection runs.
            if (this.eye.bRegistered)
            {
                SetEyeMark(m_Bmp);
            }
            else
            {
                int iLeftX;
                int iLeftY;
                int iRightX;
                int iRightY;

                // 目のパラメータが文字列でわたったかどうか
                if (EyesPoint != null && int.TryParse(EyesPoint[0], out iRightX)  &&
                    int.TryParse(EyesPoint[1], out iRightY)  &&
                    int.TryParse(EyesPoint[2], out iLeftX) &&
                    int.TryParse(EyesPoint[3], out iLeftY) )
                {
                    this.eye.rightX = iRightX;
                    this.eye.rightY = iRightY;
                    this.eye.leftX  = iLeftX;
                    this.eye.leftY  = iLeftY;

                    // The mouse marker is drawn from whatever mouseX and mouseY eye already holds,
                    // since EyesPoint carries only eye positions.
                    SetEyeMark(m_Bmp);
                    this.eye.bEyeRegist = true;
                }
                else
                {
                    // PointDetect returns false only on native status 2, so a failed detection
                    // still leaves bEyeRegist true.
                    this.eye.bEyeRegist = PointDetect(m_Bmp);
                }                
            }

            // All marker placement is done by here, and later code uses only scaleX and scaleY, so
            // the bitmap is released.
            m_Bmp.Dispose();
        }
        /// <summary>
        /// 目と口の検知し、場所をセットする
        /// </summary>
        /// <param name="bmp">登録用の画像</param>
        /// <returns>bool</returns>
        private bool PointDetect(System.Drawing.Bitmap bmp)
        {
            // The detector is given an 8-bit grey image, built as an indexed bitmap whose palette
            // maps index i to grey (i, i, i), so each byte is its own brightness.
            System.Drawing.Bitmap GlayImg = new System.Drawing.Bitmap(bmp.Width, bmp.Height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            System.Drawing.Imaging.ColorPalette palet = GlayImg.Palette;
            for (int i = 0; i < 256; i++)
            {
                palet.Entries[i] = System.Drawing.Color.FromArgb(255, i, i, i);
            }
            GlayImg.Palette = palet;
            // Rows in the locked buffer are Stride bytes apart, and Stride can exceed Width
            // because of row padding, so pixel (x, y) is at y * Stride + x.
            System.Drawing.Imaging.BitmapData bmpData = GlayImg.LockBits(
                new System.Drawing.Rectangle(0, 0, GlayImg.Width, GlayImg.Height),
                System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            byte[] bmpBytes = new byte[bmpData.Height * bmpData.Stride];
            System.Runtime.InteropServices.Marshal.Copy(bmpData.Scan0, bmpBytes, 0, bmpBytes.Length);
            int y, x;
            for (y = 0; y < bmp.Height; y++)
            {
                for (x = 0; x < bmp.Width; x++)
                {
                    System.Drawing.Color sColor = bmp.GetPixel(x, y);
                    // Luminance with the BT.601 weights; for example, pure red (255, 0, 0) gives
                    // 76.245, stored as 76.
                    double lum = sColor.R * 0.299 + sColor.G * 0.587 + sColor.B * 0.114;
                    bmpBytes[y * bmpData.Stride + x] = (byte)lum;
                }
            }
            // The grey bytes are written back and the bitmap unlocked; a further copy of the same
            // bytes goes to unmanaged memory for the native call.
            System.Runtime.InteropServices.Marshal.Copy(bmpBytes, 0, bmpData.Scan0, bmpBytes.Length);
            GlayImg.UnlockBits(bmpData);
            // Room for 30 ints; only entries 0 to 3 (left X, left Y, right X, right Y) and 26 to
            // 27 (mouseX, mouseY) are read.
            int[] Point = new int[30];
            int iRet = 0;
            int iImgSize = bmpBytes.Length;
            int iImgHeight = GlayImg.Height;
            int iImgWidth = GlayImg.Width;

            // Both unmanaged buffers are freed on the normal path and in the catch block.
            IntPtr ptrImg = System.Runtime.InteropServices.Marshal.AllocHGlobal(iImgSize);
            System.Runtime.InteropServices.Marshal.Copy(bmpBytes, 0, ptrImg, bmpBytes.Length);
            IntPtr ptrPoint = System.Runtime.InteropServices.Marshal.AllocHGlobal(Point.Length * sizeof(int));

            try
            {
                CommonUtil.Log("Ctrl_FMPanel", CommonUtil.Level.Debug, "UCRegistFaceImageEvaluation.PointDetect() source width = " + bmp.Width + ", height = " + bmp.Height
                    + "/ GlayImg Width = " + GlayImg.Width + ", height = " + GlayImg.Height);

                iRet = GetEyesPointDetect(ptrImg, iImgHeight, iImgWidth, ptrPoint);

                bool bMemRetVal = true;

                // Status 0 means points were found, 2 is handled as a memory error, and any other
                // value as no detection.
                if (iRet == 0)
                {
                    System.Runtime.InteropServices.Marshal.Copy(ptrPoint, Point, 0, Point.Length);
                    this.eye.leftX = Point[0];
                    this.eye.leftY = Point[1];
                    this.eye.rightX = Point[2];
                    this.eye.rightY = Point[3];
                    this.eye.mouseX = Point[26];
                    this.eye.mouseY = Point[27];

                    // Markers are drawn before the distance check, so they appear even when the
                    // eyes are judged too close.
                    SetEyeMark(bmp);

                    // These canvas positions are only logged.
                    double dLeftX = Point[0] * (imageCanvas.Width / bmp.Width);
                    double dLeftY = Point[1] * (imageCanvas.Height / bmp.Height);
                    double dRightX = Point[2] * (imageCanvas.Width / bmp.Width);
                    double dRightY = Point[3] * (imageCanvas.Height / bmp.Height);

                    // 眼間をチェック
                    CommonUtil.Log("Ctrl_FMPanel", CommonUtil.Level.Debug,
                        "UCRegistFaceImageEvaluation.PointDetect() "
                        + "LeftEyePos = (" + Point[0] + ", " + Point[1] + "), RightEyePos = (" + Point[2] + ", " + Point[3] + "), "
                        + "left = (" + dLeftX + ", " + dLeftY + "), right = (" + dRightX + ", " + dRightY + ")");

                    // Eye distance in image pixels; for example, eyes at (100, 120) and (160, 120)
                    // give 60, so an EyesDistance setting of 70 shows the warning.
                    double x2 = Math.Pow((Point[0] - Point[2]), 2);
                    double y2 = Math.Pow((Point[1] - Point[3]), 2);

                    // 目の距離
                    double dDist = Math.Sqrt(x2 + y2);
                    int iEyeDist = CommonUtil.GetAsInt("EyesDistance");

                    CommonUtil.Log("Ctrl_FMPanel", CommonUtil.Level.Debug,
                           "UCRegistFaceImageEvaluation.PointDetect() "
                        + "EyesDistance = " + iEyeDist + ", "
                        + "DetectDistance = " + dDist);
                    // A short distance only sets a message and does not change the return value.
                    if (dDist < iEyeDist)
                    {
                        textBlock3.Text = Properties.Resources.STR_EVALUATION_MESSAGE1;
                    }
                }
                else if (iRet == 2)
                {
                    System.Diagnostics.Trace.WriteLine("PointDetect mem");
                    // This is the only case that returns false.
                    bMemRetVal = false;
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("PointDetect False");
                    // Markers keep their positions from the layout, and the method still returns
                    // true.
                    textBlock3.Text = Properties.Resources.STR_EVALUATION_MESSAGE2;
                }
                GlayImg.Dispose();
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrImg);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrPoint);

                return bMemRetVal;
            }
            catch (Exception ex)
            {
                // On error the same resources are freed before the exception is wrapped in
                // FaceMatchingException.
                GlayImg.Dispose();
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrImg);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrPoint);
                System.Diagnostics.Trace.WriteLine("PointDetect Exception");
                throw new FaceMatchingException(ex);
            }
        }
        /// <summary>
        /// BitmapをBitmapSourceにキャスティングする
        /// </summary>
        /// <param name="source">Bitmap</param>
        /// <returns>BitmapSource</returns>
        private System.Windows.Media.Imaging.BitmapSource ToBitmapSource(System.Drawing.Bitmap source)
        {
            // GetHbitmap creates a GDI handle, which the finally block deletes whether or not the
            // conversion succeeds.
            var hBitmap = source.GetHbitmap();

            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("ToBitmapSource");
                throw new FaceMatchingException(ex);
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }
        /// <summary>
        /// BitmapSourceからImageにキャスティングする
        /// </summary>
        /// <param name="image">BitmapSource</param>
        /// <returns>Image</returns>
        private System.Drawing.Image ImageWpfToGDI(System.Windows.Media.ImageSource image)
        {
            try
            {
                // The image is round-tripped through BMP bytes in memory; the stream is not
                // disposed, so the returned image can keep reading from it.
                MemoryStream stream = new MemoryStream();
                BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                // A source that is not a BitmapSource becomes null here, and the resulting error
                // is wrapped in FaceMatchingException.
                encoder.Frames.Add(BitmapFrame.Create(image as BitmapSource));
                encoder.Save(stream);
                stream.Flush();

                return System.Drawing.Image.FromStream(stream);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("ImageWpfToGDI");
                throw new FaceMatchingException(ex);
            }
        }
        /// <summary>
        /// Frees the HBITMAP that ToBitmapSource obtains from GetHbitmap.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// 目の場所を設定する
        /// </summary>
        /// <param name="bmp">画像Bitmap</param>
        private void SetEyeMark(System.Drawing.Bitmap bmp)
        {
            // Example: a 300-unit-wide canvas over a 600-pixel-wide image gives scaleX 0.5, so an
            // eye at x 240 sits at 120. The marker's left edge is set to 120 minus half its width,
            // which centres it on the point.
            scaleX = imageCanvas.Width / bmp.Width;
            scaleY = imageCanvas.Height / bmp.Height;
            double dLeftX = eye.leftX * scaleX;
            double dLeftY = eye.leftY * scaleY;
            double dRightX = eye.rightX * scaleX;
            double dRightY = eye.rightY * scaleY;
            double dMouseX = eye.mouseX * scaleX;
            double dMouseY = eye.mouseY * scaleY;

            // Eye positions are clamped to the canvas; mouse coordinates are not.
            if (dLeftX < 0)
                dLeftX = 0;
            else if (dLeftX > imageCanvas.Width)
                dLeftX = imageCanvas.Width;

            if (dLeftY < 0)
                dLeftY = 0;
            else if (dLeftY > imageCanvas.Height)
                dLeftY = imageCanvas.Height;

            if (dRightX < 0)
                dRightX = 0;
            else if (dRightX > imageCanvas.Width)
                dRightX = imageCanvas.Width;

            if (dRightY < 0)
                dRightY = 0;
            else if (dRightY > imageCanvas.Height)
                dRightY = imageCanvas.Height;

            // One red brush is shared by both eye markers.
            var brush = new System.Windows.Media.SolidColorBrush();
            brush.Color = System.Windows.Media.Color.FromArgb(255, 255, 0, 0);

            // 左目
            Canvas.SetLeft(leftEllipse, dLeftX - leftEllipse.Width / 2.0);
            Canvas.SetTop(leftEllipse, dLeftY - leftEllipse.Height / 2.0);

            leftEllipse.Fill = brush;
            leftEllipse.StrokeThickness = 1;
            leftEllipse.Stroke = Brushes.Black;

            // 右目
            Canvas.SetLeft(rightEllipse, dRightX - rightEllipse.Width / 2.0);
            Canvas.SetTop(rightEllipse, dRightY - rightEllipse.Height / 2.0);

            rightEllipse.Fill = brush;
            rightEllipse.StrokeThickness = 1;
            rightEllipse.Stroke = Brushes.Black;

            // A MouseDisp value of 0 hides the mouse marker; otherwise it is placed and drawn in
            // cyan.
            if (CommonUtil.GetAsInt("MouseDisp") == 0)
            {
                mouseEllipse.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                var mouseBrush = new System.Windows.Media.SolidColorBrush();
                mouseBrush.Color = System.Windows.Media.Color.FromArgb(255, 0, 255, 255);

                // 口
                Canvas.SetLeft(mouseEllipse, dMouseX - mouseEllipse.Width / 2.0);
                Canvas.SetTop(mouseEllipse, dMouseY - mouseEllipse.Height / 2.0);

                mouseEllipse.Fill = mouseBrush;
                mouseEllipse.StrokeThickness = 1;
                mouseEllipse.Stroke = Brushes.Black;
            }
        }
        /// <summary>
        /// OKボタンを押すと目の場所を保存する
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント</param>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Behaviour positions are read only when dragging was enabled, since the behaviours
            // exist only then.
            if (bEyeMove)
            {
                double offsetX;
                double offsetY;
                double clipX;
                double clipY;
                double posX;
                double posY;

                // Behaviour X and Y are measured from further out than the canvas, so the canvas
                // margin, and vertically the height of grRow1, are subtracted; half the marker
                // size is then added back to get its centre.
                offsetX = imageCanvas.Margin.Left;
                offsetY = this.grRow1.Height.Value + imageCanvas.Margin.Top;

                // A NaN position leaves that coordinate as it was. Example: X 110, offsetX 10,
                // width 20 and scaleX 0.5 give clipX 110 and an image x of 220; the int cast
                // truncates.
                if (!double.IsNaN(this.leftBehavior.X))
                {
                    clipX = this.leftBehavior.X - offsetX + leftEllipse.Width / 2;
                    posX = clipX / scaleX;
                    this.eye.leftX = (int)posX;
                }
                if (!double.IsNaN(this.leftBehavior.Y))
                {
                    clipY = this.leftBehavior.Y - offsetY + leftEllipse.Height / 2;
                    posY = clipY / scaleY;
                    this.eye.leftY = (int)posY;
                }
                if (!double.IsNaN(this.rightBehavior.X))
                {
                    clipX = this.rightBehavior.X - offsetX + rightEllipse.Width / 2;
                    posX = clipX / scaleX;
                    this.eye.rightX = (int)posX;
                }
                if (!double.IsNaN(this.rightBehavior.Y))
                {
                    clipY = this.rightBehavior.Y - offsetY + rightEllipse.Height / 2;
                    posY = clipY / scaleY;
                    this.eye.rightY = (int)posY;
                }
                if (!double.IsNaN(this.mouseBehavior.X))
                {
                    clipX = this.mouseBehavior.X - offsetX + mouseEllipse.Width / 2;
                    posX = clipX / scaleX;
                    this.eye.mouseX = (int)posX;
                }
                if (!double.IsNaN(this.mouseBehavior.Y))
                {
                    clipY = this.mouseBehavior.Y - offsetY + mouseEllipse.Height / 2;
                    posY = clipY / scaleY;
                    this.eye.mouseY = (int)posY;
                }
            }
            // OK marks the positions both usable and registered, so a later window given this eye
            // draws them without running detection.
            this.eye.bEyeRegist = true;
            this.eye.bRegistered = true;
            this.Close();
        }
        /// <summary>
        /// キャンセルボタンを押すと目の場所を保存しないで顔画像の登録する
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント</param>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel discards any drags and leaves bRegistered as it was, but still marks the
            // current coordinates usable.
            this.eye.bEyeRegist = true;
            this.Close();
        }
    }
}
