/*
 * A borderless countdown window. The constructor turns a TimerOptions into a start time, colors, a
 * font and a size, and a one-second timer then counts down, stopping at 00:00 and turning the
 * label red.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PresentationChanger
{
    public partial class fTimer : Form
    {
        DateTime dt = default(DateTime);

        public fTimer(PCLib.TimerOptions opts)
        {
            InitializeComponent();

            // A missing seconds part, or text that TryParse rejects, counts as 0, so 10 means ten
            // minutes and 10:30 means ten and a half.
            string[] parts = opts.Value.Split(':');
            int mins;
            int secs;
            Int32.TryParse(parts[0], out mins);
            Int32.TryParse(parts.Length > 1 ? parts[1] : "0", out secs);
            dt = default(DateTime).AddMinutes(mins).AddSeconds(secs);
            timer1.Enabled = true;
            lblTimer.Text = opts.Value;

            this.lblTimer.ForeColor = opts.ForeColor;
            this.BackColor = opts.BackColor;

            FontStyle fs = FontStyle.Regular;
            if (opts.Font.Bold) fs = FontStyle.Bold;
            if (opts.Font.Italic) fs = fs | FontStyle.Italic;
            if (opts.Font.Underline) fs = fs | FontStyle.Underline;
            lblTimer.Font = new Font(opts.Font.FontFamily, (float)opts.Font.FontSize, fs);
            this.Opacity = opts.Opacity;
            using (Graphics g = this.CreateGraphics())
                this.Size = new Size((int)(g.MeasureString("00:00", lblTimer.Font).Width + 14), lblTimer.Font.Height + 20);


            
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            dt = dt.Subtract(new TimeSpan(0,0,1));
            // Minutes come from the total minutes rather than the clock's minute field, so a start
            // value of 75:00 shows 74:59 after one tick, not 14:59.
            lblTimer.Text = ((int)(dt - default(DateTime)).TotalMinutes).ToString("00") + dt.ToString(":ss");

            // Stopping depends on the text shown, so the countdown halts exactly when the label
            // reads 00:00.
            if (lblTimer.Text == "00:00")
            {
                timer1.Enabled = false;
            };

            if (!timer1.Enabled)
            {
                lblTimer.BackColor = Color.Red;
                this.Opacity = 0.8;
            }
        }
    }
}
