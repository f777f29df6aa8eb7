/*
 * A 360×30 row control that lays a size label, a 0–100 progress bar and a button side by side. Its
 * three properties read and write those children directly, so the shown text and value are the
 * item's only state.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RaldaBex.Source.MyControl
{
    /// <summary>
    /// 下载列表中的一项：已下载/总大小、进度条和状态按钮
    /// </summary>
    public class DownBoxItemNow : UserControl
    {
        private Label sizeLabel = new Label();
        private ProgressBar progressBar = new ProgressBar();
        private Button downBtn = new Button();

        public DownBoxItemNow()
        {
            this.Size = new Size(360, 30);
            sizeLabel.SetBounds(0, 5, 110, 20);
            progressBar.SetBounds(115, 5, 160, 20);
            progressBar.Minimum = 0;
            progressBar.Maximum = 100;
            downBtn.SetBounds(280, 3, 75, 24);
            this.Controls.Add(sizeLabel);
            this.Controls.Add(progressBar);
            this.Controls.Add(downBtn);
        }

        //已下载/总大小，如 "1.50M/3.00M"
        public string DownSize
        {
            get { return sizeLabel.Text; }
            set { sizeLabel.Text = value; }
        }

        //进度 0-100
        public int DownProgressBar
        {
            get { return progressBar.Value; }
            // A value outside 0–100 makes ProgressBar throw, so callers must clamp a computed
            // percent before setting it.
            set { progressBar.Value = value; }
        }

        //按钮文字，如 "暂停"、"完成"
        public string DownBtnText
        {
            get { return downBtn.Text; }
            set { downBtn.Text = value; }
        }
    }
}
