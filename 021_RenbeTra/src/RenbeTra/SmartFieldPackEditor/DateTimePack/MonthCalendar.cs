using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace RenbeTra.SmartFieldPackEditor.DateTimePack
{
    /// <summary>
    /// A one-month calendar: a title with the month and year between previous/next arrows, the day names, six
    /// weeks of day numbers, and optional Today and Clear buttons. A click on a day selects it; the arrows (and
    /// PageUp/PageDown) move the month and the selected date with it; the arrow keys move the selected date. Its
    /// Value is a DateTime or null, kept within MinDate and MaxDate.
    /// </summary>
    [ToolboxItem(false)]
    public class MonthCalendar : Control
    {
        /// <summary>Part of the calendar under a point.</summary>
        public enum HitArea
        {
            Nowhere,
            PrevMonthButton,
            NextMonthButton,
            DayNumber,
            TodayButton,
            ClearButton
        }

        /// <summary>Part of the calendar under a point, and the date of the day number there.</summary>
        public class HitTestInfo
        {
            private readonly HitArea m_hitArea;
            private readonly DateTime m_date;

            public HitTestInfo(HitArea hitArea, DateTime date)
            {
                m_hitArea = hitArea;
                m_date = date;
            }

            public HitArea Hitarea
            {
                get { return m_hitArea; }
            }

            public DateTime Date
            {
                get { return m_date; }
            }
        }

        public delegate void ValueChangingEventHandler(object sender, ValueChangingEventArgs e);

        private object m_value;
        private DateTime m_month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        private DateTime m_minDate = DateTime.MinValue;
        private DateTime m_maxDate = DateTime.MaxValue;
        private BorderStyle m_borderStyle = BorderStyle.FixedSingle;
        private Color m_titleBackColor = SystemColors.ActiveCaption;
        private Color m_titleForeColor = SystemColors.ActiveCaptionText;
        private Color m_trailingForeColor = SystemColors.GrayText;
        private Color m_dayNamesForeColor = SystemColors.WindowText;
        private Color m_selectedDateBackColor = SystemColors.Highlight;
        private Color m_selectedDateForeColor = SystemColors.HighlightText;
        private Color m_todayRectColor = Color.Red;
        private CultureInfo m_cultureInfo = CultureInfo.CurrentCulture;
        private string m_todayLabel = "Today";
        private string m_clearLabel = "Clear";
        private bool m_showTodayButton;
        private bool m_showClearButton;
        private CustomDrawManager m_drawManager;
        private Size m_cellSize;
        private HitTestInfo m_mouseClickArea = new HitTestInfo(HitArea.Nowhere, DateTime.MinValue);

        public event ValueChangingEventHandler ValueChanging;

        public event EventHandler ValueChanged;

        public MonthCalendar()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            m_drawManager = new CustomDrawManager(this);
            UpdateSize();
        }

        #region Properties

        /// <summary>Gets or sets the selected date (a DateTime), or null for none.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Value
        {
            get { return m_value; }
            set
            {
                object newValue = null;
                if (value is DateTime)
                {
                    DateTime date = (DateTime)value;
                    if (date < m_minDate)
                        date = m_minDate;
                    else if (date > m_maxDate)
                        date = m_maxDate;
                    newValue = date;
                }
                if (Equals(newValue, m_value))
                    return;

                ValueChangingEventArgs e = new ValueChangingEventArgs(newValue);
                OnValueChanging(this, e);
                if (e.Cancel)
                    return;

                m_value = newValue;
                if (newValue != null)
                    m_month = FirstOfMonth((DateTime)newValue);
                Invalidate();
                OnValueChanged();
            }
        }

        public DateTime MinDate
        {
            get { return m_minDate; }
            set { m_minDate = value; }
        }

        public DateTime MaxDate
        {
            get { return m_maxDate; }
            set { m_maxDate = value; }
        }

        /// <summary>Gets whether the calendar is shown in a drop-down.</summary>
        [Browsable(false)]
        public virtual bool IsDroppedDown
        {
            get { return false; }
        }

        /// <summary>Gets the part of the calendar where the mouse button was last pressed.</summary>
        [Browsable(false)]
        public HitTestInfo MouseClickArea
        {
            get { return m_mouseClickArea; }
        }

        public BorderStyle BorderStyle
        {
            get { return m_borderStyle; }
            set
            {
                m_borderStyle = value;
                UpdateSize();
            }
        }

        public Color TitleBackColor
        {
            get { return m_titleBackColor; }
            set { m_titleBackColor = value; Invalidate(); }
        }

        public Color TitleForeColor
        {
            get { return m_titleForeColor; }
            set { m_titleForeColor = value; Invalidate(); }
        }

        public Color TrailingForeColor
        {
            get { return m_trailingForeColor; }
            set { m_trailingForeColor = value; Invalidate(); }
        }

        public Color DayNamesForeColor
        {
            get { return m_dayNamesForeColor; }
            set { m_dayNamesForeColor = value; Invalidate(); }
        }

        public Color SelectedDateBackColor
        {
            get { return m_selectedDateBackColor; }
            set { m_selectedDateBackColor = value; Invalidate(); }
        }

        public Color SelectedDateForeColor
        {
            get { return m_selectedDateForeColor; }
            set { m_selectedDateForeColor = value; Invalidate(); }
        }

        public Color TodayRectColor
        {
            get { return m_todayRectColor; }
            set { m_todayRectColor = value; Invalidate(); }
        }

        /// <summary>Gets or sets the culture giving the month and day names and the first day of the week.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CultureInfo CultureInfo
        {
            get { return m_cultureInfo; }
            set
            {
                m_cultureInfo = value ?? CultureInfo.CurrentCulture;
                UpdateSize();
            }
        }

        public string TodayLabel
        {
            get { return m_todayLabel; }
            set { m_todayLabel = value; Invalidate(); }
        }

        public string ClearLabel
        {
            get { return m_clearLabel; }
            set { m_clearLabel = value; Invalidate(); }
        }

        public bool ShowTodayButton
        {
            get { return m_showTodayButton; }
            set
            {
                m_showTodayButton = value;
                UpdateSize();
            }
        }

        public bool ShowClearButton
        {
            get { return m_showClearButton; }
            set
            {
                m_showClearButton = value;
                UpdateSize();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CustomDrawManager DrawManager
        {
            get { return m_drawManager; }
            set
            {
                m_drawManager = value;
                m_drawManager.Owner = this;
                Invalidate();
            }
        }

        #endregion Properties

        #region Notifications

        /// <summary>Called before the value changes; raises ValueChanging, whose handlers may cancel the change.</summary>
        protected virtual void OnValueChanging(object sender, ValueChangingEventArgs e)
        {
            if (ValueChanging != null)
                ValueChanging(sender, e);
        }

        protected virtual void OnValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        /// <summary>The Today button selects today (keeping the time of the selected date).</summary>
        protected virtual void OnTodayButtonClicked()
        {
            Value = DateTime.Today + (m_value == null ? TimeSpan.Zero : ((DateTime)m_value).TimeOfDay);
        }

        /// <summary>The Clear button selects no date.</summary>
        protected virtual void OnClearButtonClicked()
        {
            Value = null;
        }

        #endregion Notifications

        #region Layout

        private static DateTime FirstOfMonth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>Size of a day cell, measured by UpdateSize.</summary>
        private Size CellSize
        {
            get { return m_cellSize; }
        }

        private int BorderWidth
        {
            get { return m_borderStyle == BorderStyle.None ? 0 : 1; }
        }

        private int TitleHeight
        {
            get { return Font.Height + 8; }
        }

        private int ButtonsHeight
        {
            get { return (m_showTodayButton || m_showClearButton) ? Font.Height + 10 : 0; }
        }

        /// <summary>The calendar takes the size its font, culture and buttons need.</summary>
        private void UpdateSize()
        {
            int width = TextRenderer.MeasureText("00", Font).Width;
            foreach (string name in m_cultureInfo.DateTimeFormat.ShortestDayNames)
                width = Math.Max(width, TextRenderer.MeasureText(name, Font).Width);
            m_cellSize = new Size(width + 6, Font.Height + 4);
            Size cell = m_cellSize;
            int border = BorderWidth;
            Size = new Size(7 * cell.Width + 2 * border, TitleHeight + 7 * cell.Height + 2 + ButtonsHeight + 2 * border);
            Invalidate();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateSize();
        }

        /// <summary>Date shown in a cell of the grid (0 to 41), or null outside the supported dates.</summary>
        private DateTime? GetCellDate(int cell)
        {
            int shift = ((int)m_month.DayOfWeek - (int)m_cultureInfo.DateTimeFormat.FirstDayOfWeek + 7) % 7;
            long ticks = m_month.Ticks + (cell - shift) * TimeSpan.TicksPerDay;
            if (ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
                return null;
            return new DateTime(ticks);
        }

        private Rectangle GetCellRect(int cell)
        {
            Size size = CellSize;
            int border = BorderWidth;
            return new Rectangle(border + (cell % 7) * size.Width, border + TitleHeight + size.Height + 2 + (cell / 7) * size.Height,
                size.Width, size.Height);
        }

        private Rectangle GetArrowRect(bool next)
        {
            int border = BorderWidth;
            int height = TitleHeight;
            return new Rectangle(next ? Width - border - height : border, border, height, height);
        }

        private Rectangle GetButtonRect(bool today)
        {
            int border = BorderWidth;
            int width = (Width - 2 * border) / ((m_showTodayButton && m_showClearButton) ? 2 : 1);
            int left = (today || !m_showTodayButton) ? border : border + width;
            return new Rectangle(left + 3, Height - border - ButtonsHeight + 3, width - 6, ButtonsHeight - 6);
        }

        /// <summary>The part of the calendar at a point.</summary>
        public HitTestInfo HitTest(Point point)
        {
            if (GetArrowRect(false).Contains(point))
                return new HitTestInfo(HitArea.PrevMonthButton, DateTime.MinValue);
            if (GetArrowRect(true).Contains(point))
                return new HitTestInfo(HitArea.NextMonthButton, DateTime.MinValue);
            if (m_showTodayButton && GetButtonRect(true).Contains(point))
                return new HitTestInfo(HitArea.TodayButton, DateTime.MinValue);
            if (m_showClearButton && GetButtonRect(false).Contains(point))
                return new HitTestInfo(HitArea.ClearButton, DateTime.MinValue);
            for (int cell = 0; cell < 42; cell++)
            {
                DateTime? date = GetCellDate(cell);
                if (date.HasValue && GetCellRect(cell).Contains(point) && date.Value >= m_minDate.Date && date.Value <= m_maxDate)
                    return new HitTestInfo(HitArea.DayNumber, date.Value);
            }
            return new HitTestInfo(HitArea.Nowhere, DateTime.MinValue);
        }

        #endregion Layout

        #region Painting

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            DateTimeFormatInfo info = m_cultureInfo.DateTimeFormat;
            int border = BorderWidth;

            using (Brush brush = new SolidBrush(DrawManager.GetEditorBackColor()))
                graphics.FillRectangle(brush, ClientRectangle);

            Rectangle title = new Rectangle(border, border, Width - 2 * border, TitleHeight);
            using (Brush brush = new SolidBrush(m_titleBackColor))
                graphics.FillRectangle(brush, title);
            TextRenderer.DrawText(graphics, info.GetMonthName(m_month.Month) + " " + m_month.Year.ToString(m_cultureInfo), Font, title,
                m_titleForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            DrawArrow(graphics, GetArrowRect(false), false);
            DrawArrow(graphics, GetArrowRect(true), true);

            Size cell = CellSize;
            for (int day = 0; day < 7; day++)
            {
                Rectangle rect = new Rectangle(border + day * cell.Width, border + TitleHeight, cell.Width, cell.Height);
                TextRenderer.DrawText(graphics, info.ShortestDayNames[((int)info.FirstDayOfWeek + day) % 7], Font, rect,
                    m_dayNamesForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            }
            int lineY = border + TitleHeight + cell.Height;
            using (Pen pen = new Pen(m_trailingForeColor))
                graphics.DrawLine(pen, border + 2, lineY, Width - border - 3, lineY);

            for (int index = 0; index < 42; index++)
            {
                DateTime? date = GetCellDate(index);
                if (!date.HasValue)
                    continue;
                Rectangle rect = GetCellRect(index);
                Color color = (date.Value.Month == m_month.Month && date.Value >= m_minDate.Date && date.Value <= m_maxDate)
                    ? ForeColor : m_trailingForeColor;
                if (m_value != null && ((DateTime)m_value).Date == date.Value)
                {
                    using (Brush brush = new SolidBrush(m_selectedDateBackColor))
                        graphics.FillRectangle(brush, rect);
                    color = m_selectedDateForeColor;
                }
                if (date.Value == DateTime.Today)
                {
                    using (Pen pen = new Pen(m_todayRectColor))
                        graphics.DrawRectangle(pen, rect.Left, rect.Top, rect.Width - 1, rect.Height - 1);
                }
                TextRenderer.DrawText(graphics, date.Value.Day.ToString(m_cultureInfo), Font, rect, color,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            }

            if (m_showTodayButton)
                DrawButton(graphics, GetButtonRect(true), m_todayLabel);
            if (m_showClearButton)
                DrawButton(graphics, GetButtonRect(false), m_clearLabel);

            if (m_borderStyle == BorderStyle.Fixed3D)
                ControlPaint.DrawBorder3D(graphics, ClientRectangle, Border3DStyle.Sunken);
            else if (m_borderStyle == BorderStyle.FixedSingle)
                ControlPaint.DrawBorder(graphics, ClientRectangle, SystemColors.WindowFrame, ButtonBorderStyle.Solid);

            base.OnPaint(e);
        }

        private void DrawArrow(Graphics graphics, Rectangle rect, bool next)
        {
            int cx = rect.Left + rect.Width / 2;
            int cy = rect.Top + rect.Height / 2;
            int size = Math.Max(3, rect.Height / 5);
            Point[] points = next
                ? new Point[] { new Point(cx - size / 2, cy - size), new Point(cx + size / 2 + 1, cy), new Point(cx - size / 2, cy + size) }
                : new Point[] { new Point(cx + size / 2, cy - size), new Point(cx - size / 2 - 1, cy), new Point(cx + size / 2, cy + size) };
            using (Brush brush = new SolidBrush(m_titleForeColor))
                graphics.FillPolygon(brush, points);
        }

        private void DrawButton(Graphics graphics, Rectangle rect, string label)
        {
            ControlPaint.DrawButton(graphics, rect, ButtonState.Normal);
            TextRenderer.DrawText(graphics, label, Font, rect, SystemColors.ControlText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }

        #endregion Painting

        #region Mouse and keyboard

        /// <summary>Shows another month; a selected date moves by the same number of months.</summary>
        private void MoveMonth(int months)
        {
            DateTime month = m_month;
            try
            {
                month = m_month.AddMonths(months);
            }
            catch (ArgumentOutOfRangeException)
            {
                return;
            }
            if (month > m_maxDate || month.AddMonths(1) <= m_minDate)
                return;
            m_month = month;
            if (m_value != null)
                Value = ((DateTime)m_value).AddMonths(months);
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            m_mouseClickArea = HitTest(e.Location);
            if (e.Button == MouseButtons.Left)
            {
                switch (m_mouseClickArea.Hitarea)
                {
                    case HitArea.PrevMonthButton:
                        MoveMonth(-1);
                        break;
                    case HitArea.NextMonthButton:
                        MoveMonth(1);
                        break;
                    case HitArea.DayNumber:
                        Value = m_mouseClickArea.Date + (m_value == null ? TimeSpan.Zero : ((DateTime)m_value).TimeOfDay);
                        break;
                    case HitArea.TodayButton:
                        OnTodayButtonClicked();
                        break;
                    case HitArea.ClearButton:
                        OnClearButtonClicked();
                        break;
                }
            }
            base.OnMouseDown(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.PageUp:
                case Keys.PageDown:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            m_mouseClickArea = new HitTestInfo(HitArea.Nowhere, DateTime.MinValue);
            DateTime date = m_value == null ? DateTime.Today : (DateTime)m_value;
            int days = 0;
            switch (e.KeyCode)
            {
                case Keys.Left:
                    days = -1;
                    break;
                case Keys.Right:
                    days = 1;
                    break;
                case Keys.Up:
                    days = -7;
                    break;
                case Keys.Down:
                    days = 7;
                    break;
                case Keys.PageUp:
                    MoveMonth(-1);
                    break;
                case Keys.PageDown:
                    MoveMonth(1);
                    break;
            }
            if (days != 0)
            {
                try
                {
                    Value = date.AddDays(days);
                }
                catch (ArgumentOutOfRangeException)
                {
                }
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        #endregion Mouse and keyboard
    }
}
