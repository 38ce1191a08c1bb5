using System;
using System.Drawing;
using System.Windows.Forms;

namespace Contacts
{
    /// <summary>
    /// Picks the reserved send time. OK returns it in ReserveTime, Abort cancels the reservation and
    /// Cancel leaves it as it was.
    /// </summary>
    public class ReserveDateForm : Form
    {
        public DateTime ReserveTime;
        private readonly DateTimePicker datePicker = new DateTimePicker();
        private readonly DateTimePicker timePicker = new DateTimePicker();

        public ReserveDateForm()
        {
            Text = "예약 시간";
            Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 110);

            Label dateLabel = new Label { Text = "날짜", Location = new Point(15, 19), AutoSize = true };
            datePicker.Format = DateTimePickerFormat.Custom;
            datePicker.CustomFormat = "yyyy-MM-dd (ddd)";
            datePicker.SetBounds(70, 15, 215, 21);
            Label timeLabel = new Label { Text = "시간", Location = new Point(15, 49), AutoSize = true };
            timePicker.Format = DateTimePickerFormat.Custom;
            timePicker.CustomFormat = "HH시 mm분";
            timePicker.ShowUpDown = true;
            timePicker.SetBounds(70, 45, 215, 21);

            Button okButton = new Button { Text = "확인", DialogResult = DialogResult.OK, Bounds = new Rectangle(15, 78, 85, 25) };
            okButton.Click += delegate { ReserveTime = datePicker.Value.Date + new TimeSpan(timePicker.Value.Hour, timePicker.Value.Minute, 0); };
            Button abortButton = new Button { Text = "예약취소", DialogResult = DialogResult.Abort, Bounds = new Rectangle(107, 78, 85, 25) };
            Button cancelButton = new Button { Text = "취소", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(200, 78, 85, 25) };
            Controls.AddRange(new Control[] { dateLabel, datePicker, timeLabel, timePicker, okButton, abortButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// DateTime.MinValue (no reservation yet) presets the current time.
        /// </summary>
        public void SetTime(DateTime current)
        {
            if (current == DateTime.MinValue)
            {
                current = DateTime.Now;
            }
            datePicker.Value = current.Date;
            timePicker.Value = current;
        }
    }
}
