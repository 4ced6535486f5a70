/*
 * Runs the program from its startup event. It takes an image path and optional eye coordinates
 * from the command line and shows the face image evaluation dialog. When the RegEye that dialog
 * yields asks for eye registration, it shows a confirmation dialog and logs whether the image was
 * registered. Any exception goes to ExceptionAfterProc, and the application shuts down on every
 * path.
 */
using System;
using System.Linq;
using System.Windows;

namespace PersonRegist
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 起動：PersonRegist.exe IMAGE [RIGHT_X RIGHT_Y LEFT_X LEFT_Y]
        /// 顔画像の確認画面、続いて登録の確認画面を開き、結果をログに書く
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント</param>
        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            try
            {
                if (e.Args.Length == 0)
                {
                    MessageBox.Show("PersonRegist.exe IMAGE [RIGHT_X RIGHT_Y LEFT_X LEFT_Y]", "PersonRegist");
                    return;
                }
                UCRegistFaceImageEvaluation evaluation = new UCRegistFaceImageEvaluation();
                evaluation.uri = e.Args[0];
                // Coordinates are used only with five or more arguments, and then every argument
                // after the image path is passed on, so "a.jpg 1 2 3 4" gives {"1","2","3","4"};
                // two to four arguments leave EyesPoint unset.
                if (e.Args.Length >= 5)
                {
                    evaluation.EyesPoint = e.Args.Skip(1).ToArray();
                }
                evaluation.initializeWindow();
                evaluation.ShowDialog();

                RegEye eye = evaluation.eye;
                if (eye.bEyeRegist)
                {
                    UCRegistFaceImageDialog dialog = new UCRegistFaceImageDialog();
                    dialog.ShowDialog();
                    if (dialog.iBtnVal == 0)
                    {
                        CommonUtil.Log("PersonRegist", CommonUtil.Level.Info, "registered " + e.Args[0]
                            + ": left eye = (" + eye.leftX + ", " + eye.leftY + "), right eye = (" + eye.rightX + ", " + eye.rightY
                            + "), mouth = (" + eye.mouseX + ", " + eye.mouseY + ")");
                    }
                    else
                    {
                        CommonUtil.Log("PersonRegist", CommonUtil.Level.Info, "not registered " + e.Args[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
            }
            finally
            {
                // This also runs after the usage message's early return.
                this.Shutdown();
            }
        }
    }
}
