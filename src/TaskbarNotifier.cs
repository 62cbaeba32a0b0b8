/*
 * Shows a borderless, topmost popup at the right edge of the primary screen's working area,
 * without taking focus. It rises from the bottom, stays, then sinks and closes itself. Callers set
 * the skin and size with SetBackgroundBitmap, place the close button with SetCloseBitmap, set the
 * label areas, and then call Show with the three phase durations. Show starts a stopwatch and a 15
 * ms timer. On each tick the visible part of the height is worked out from elapsed time, so late
 * ticks do not stretch the animation.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace SoundControl
{
    /// <summary>
    /// 带皮肤的状态栏通知窗口：从屏幕右下角滑入，停留后滑出并关闭
    /// </summary>
    class TaskbarNotifier : Form
    {
        private Label lblTitle = new Label();
        private Label lblContent = new Label();
        private Button btnClose = new Button();
        private Timer timer = new Timer();
        private Stopwatch watch = new Stopwatch();
        /// <summary>
        /// Durations in milliseconds of the slide-in, stay and slide-out phases; Show sets them and
        /// each tick reads them.
        /// </summary>
        private int showTime, stayTime, hideTime;

        public TaskbarNotifier()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            // Transparent backgrounds let the skin image show through behind the labels and the
            // button.
            lblTitle.BackColor = lblContent.BackColor = btnClose.BackColor = Color.Transparent;
            lblTitle.Font = new Font(Font, FontStyle.Bold);
            btnClose.FlatStyle = FlatStyle.Flat;
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.TabStop = false;
            btnClose.Click += delegate { Close(); };
            Controls.Add(btnClose);
            Controls.Add(lblTitle);
            Controls.Add(lblContent);
            timer.Interval = 15;
            timer.Tick += timer_Tick;
            // The timer is disposed on close, so no later tick acts on the closed form.
            FormClosed += delegate { timer.Dispose(); };
        }

        /// <summary>
        /// 标题的显示区域
        /// </summary>
        public Rectangle TitleRectangle
        {
            get { return lblTitle.Bounds; }
            set { lblTitle.Bounds = value; }
        }

        /// <summary>
        /// 内容的显示区域
        /// </summary>
        public Rectangle ContentRectangle
        {
            get { return lblContent.Bounds; }
            set { lblContent.Bounds = value; }
        }

        //显示时不抢占焦点
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>
        /// 设置背景图片，窗口大小随之改变，透明色的像素不显示
        /// </summary>
        public void SetBackgroundBitmap(Image image, Color transparencyColor)
        {
            BackgroundImage = image;
            TransparencyKey = transparencyColor;
            // Show reads Width and Height to place and move the window, and both come from the
            // image set here.
            ClientSize = image.Size;
        }

        /// <summary>
        /// 设置关闭按钮的图片和位置，透明色的像素不显示
        /// </summary>
        public void SetCloseBitmap(Image image, Color transparencyColor, Point position)
        {
            // A copy is made, so MakeTransparent changes the copy and not the image passed in.
            Bitmap bmp = new Bitmap(image);
            bmp.MakeTransparent(transparencyColor);
            btnClose.Image = bmp;
            btnClose.Bounds = new Rectangle(position, bmp.Size);
        }

        /// <summary>
        /// 在屏幕右下角显示通知
        /// </summary>
        /// <param name="title">通知标题</param>
        /// <param name="content">通知内容</param>
        /// <param name="timeToShow">滑入时间(毫秒)</param>
        /// <param name="timeToStay">停留时间(毫秒)</param>
        /// <param name="timeToHide">滑出时间(毫秒)</param>
        public void Show(string title, string content, int timeToShow, int timeToStay, int timeToHide)
        {
            Text = lblTitle.Text = title;
            lblContent.Text = content;
            showTime = timeToShow;
            stayTime = timeToStay;
            hideTime = timeToHide;
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // The window starts with its top edge on the working-area bottom, fully hidden and
            // aligned to the right edge.
            Location = new Point(area.Right - Width, area.Bottom);
            Show();
            watch.Start();
            timer.Start();
        }

        //按经过的时间滑入、停留、滑出，结束后关闭
        private void timer_Tick(object sender, EventArgs e)
        {
            long t = watch.ElapsedMilliseconds;
            double shown = 1;
            // Example with show 500, stay 3000, hide 500: at t=250 shown is 0.5, from 500 to 3500
            // it stays 1, at 3750 it is 0.5, and at 4000 the form closes. A zero showTime never
            // enters this branch, and a zero hideTime closes before the division below.
            if (t < showTime)
            {
                shown = (double)t / showTime;
            }
            else if (t >= showTime + stayTime + hideTime)
            {
                Close();
                return;
            }
            else if (t > showTime + stayTime)
            {
                shown = 1 - (double)(t - showTime - stayTime) / hideTime;
            }
            // Top is set so that shown times Height pixels stand above the working-area bottom.
            Top = Screen.PrimaryScreen.WorkingArea.Bottom - (int)(Height * shown);
        }
    }
}
