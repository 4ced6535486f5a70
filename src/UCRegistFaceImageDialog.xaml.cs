/*
 * Yes/no window that closes on either button and leaves the choice in iBtnVal for the caller to
 * read afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PersonRegist
{
    /// <summary>
    /// UCRegistFaceImageDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class UCRegistFaceImageDialog : Window
    {
        /// <summary>
        /// 0 means yes and 1 means no; since 0 is also the default, closing without a button reads
        /// the same as yes.
        /// </summary>
        public int iBtnVal { get; set; }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCRegistFaceImageDialog()
        {
            InitializeComponent();
        }

        private void yesButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.iBtnVal = 0;
                this.Close();
            }
            catch (Exception ex)
            {
                // Errors are passed to ExceptionAfterProc and the click is marked handled so it
                // goes no further.
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }

        private void noButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.iBtnVal = 1;
                this.Close();
            }
            catch (Exception ex)
            {
                ExceptionAfterProc.AfterProc(ex);
                e.Handled = true;
            }
        }
    }
}
