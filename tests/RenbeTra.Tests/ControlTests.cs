using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RenbeTra.SmartFieldPackEditor;
using RenbeTra.SmartFieldPackEditor.DateTimePack;
using RenbeTra.SmartFieldPackEditor.Duration;
using RenbeTra.SmartFieldPackEditor.IpAddressPack;
using RenbeTra.SmartFieldPackEditor.LatitudeLongitude;
using Xunit;
using DateTimePicker = RenbeTra.SmartFieldPackEditor.DateTimePack.DateTimePicker;
using MonthCalendar = RenbeTra.SmartFieldPackEditor.DateTimePack.MonthCalendar;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenbeTra.Tests
{
    public class ControlTests
    {
        public ControlTests()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }

        private static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
                .Invoke(control, new object[] { e });
        }

        private static void Type(Control control, string text)
        {
            foreach (char c in text)
                Raise(control, "OnKeyPress", new KeyPressEventArgs(c));
        }

        private static void Key(Control control, Keys key)
        {
            Raise(control, "OnKeyDown", new KeyEventArgs(key));
        }

        private static DateTimePicker IsoPicker()
        {
            return new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd", AcceptsDeleteKey = true };
        }

        [Fact]
        public void DatePickerBuiltLikeTheIndexingPanelTakesAndClearsADate()
        {
            using (var picker = new DateTimePicker
            {
                Name = "DateOfBirth", Value = null, NullString = "__/__/____", AcceptsDeleteKey = true, AcceptsBackSpaceKey = true,
                HighlightPackWhenDroppedDown = true, JumpToNextFieldOnEdition = true, Format = DateTimePickerFormat.Short,
                MaxDate = new DateTime(9998, 12, 31), MinDate = new DateTime(1900, 01, 01), Height = 26
            })
            {
                Assert.Null(picker.Value);
                Assert.Equal("", Convert.ToString(picker.Value));

                picker.Text = "3/15/2024";
                Assert.Equal(new DateTime(2024, 3, 15), picker.Value);
                Assert.Equal("3/15/2024", picker.Text);

                picker.Text = string.Empty;
                Assert.Null(picker.Value);

                picker.Format = DateTimePickerFormat.Custom;
                picker.CustomFormat = "g";
                picker.Value = new DateTime(2024, 3, 15, 14, 5, 0);
                Assert.Equal(new DateTime(2024, 3, 15, 14, 5, 0), DateTime.Parse(picker.Text));
            }
        }

        [Fact]
        public void TypedDigitsFillTheFieldsAndKeysStepAndClear()
        {
            using (var picker = IsoPicker())
            {
                picker.JumpToNextFieldOnEdition = true;
                picker.Value = new DateTime(2020, 1, 1);
                int changes = 0;
                picker.ValueChanged += (s, e) => changes++;

                picker.SelectFirstEditableField();
                Type(picker, "20240315");
                Assert.Equal(new DateTime(2024, 3, 15), picker.Value);
                Assert.Equal("2024-03-15", picker.Text);
                Assert.Equal(3, changes);

                Key(picker, Keys.Up);
                Assert.Equal(new DateTime(2024, 3, 16), picker.Value);

                Key(picker, Keys.Delete);
                Assert.Null(picker.Value);
                Assert.Equal("", picker.Text);

                // Typing into the empty picker brings back the last date and types into its first field.
                Type(picker, "2023");
                Assert.Equal(new DateTime(2023, 3, 16), picker.Value);
            }
        }

        [Fact]
        public void ATypedSeparatorMovesToTheNextField()
        {
            using (var picker = IsoPicker())
            {
                picker.Value = new DateTime(2020, 1, 1);
                picker.SelectFirstEditableField();
                Type(picker, "2021-2-9");
                Key(picker, Keys.Left);
                Assert.Equal(new DateTime(2021, 2, 9), picker.Value);
            }
        }

        [Fact]
        public void DatesStayWithinMinAndMax()
        {
            using (var picker = IsoPicker())
            {
                picker.MinDate = new DateTime(2000, 1, 1);
                picker.MaxDate = new DateTime(2030, 12, 31);
                picker.Value = new DateTime(2010, 6, 15);
                picker.SelectFirstEditableField();

                Type(picker, "1990");
                Assert.Equal(new DateTime(2000, 1, 1), picker.Value);
                Type(picker, "2099");
                Assert.Equal(new DateTime(2030, 12, 31), picker.Value);

                // A value set out of range is ignored; a raised minimum pulls the value up.
                picker.Value = new DateTime(2040, 1, 1);
                Assert.Equal(new DateTime(2030, 12, 31), picker.Value);
                picker.Value = new DateTime(2010, 1, 1);
                picker.MinDate = new DateTime(2020, 1, 1);
                Assert.Equal(new DateTime(2020, 1, 1), picker.Value);

                // February has no 31st: the day is kept within the month.
                picker.Value = new DateTime(2021, 1, 31);
                picker.SelectFirstEditableField();
                Key(picker, Keys.Right);
                Type(picker, "02");
                Assert.Equal(new DateTime(2021, 2, 28), picker.Value);
            }
        }

        [Fact]
        public void TheDropDownCalendarSetsTheClickedDay()
        {
            using (var form = new Form())
            using (var picker = IsoPicker())
            {
                form.Controls.Add(picker);
                form.Show();
                picker.Value = new DateTime(2024, 3, 15);
                MonthCalendar calendar = null;
                bool closed = false;
                picker.DropDown += (s, e) => calendar = (MonthCalendar)e.DropDownContainer.DropDownContent;
                picker.CloseUp += (s, e) => closed = true;

                Key(picker, Keys.F4);
                Assert.True(picker.IsDroppedDown);
                Assert.Equal(new DateTime(2024, 3, 15), calendar.Value);

                Point day = Point.Empty;
                for (int y = 0; y < calendar.Height && day.IsEmpty; y++)
                    for (int x = 0; x < calendar.Width && day.IsEmpty; x++)
                    {
                        MonthCalendar.HitTestInfo hit = calendar.HitTest(new Point(x, y));
                        if (hit.Hitarea == MonthCalendar.HitArea.DayNumber && hit.Date == new DateTime(2024, 3, 20))
                            day = new Point(x, y);
                    }
                Raise(calendar, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, day.X, day.Y, 0));
                Raise(calendar, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, day.X, day.Y, 0));

                Assert.Equal(new DateTime(2024, 3, 20), picker.Value);
                Assert.True(closed);
                Assert.False(picker.IsDroppedDown);
            }
        }

        private static Point Find(MonthCalendar calendar, MonthCalendar.HitArea area)
        {
            for (int y = 0; y < calendar.Height; y++)
                for (int x = 0; x < calendar.Width; x++)
                    if (calendar.HitTest(new Point(x, y)).Hitarea == area)
                        return new Point(x, y);
            return Point.Empty;
        }

        [Fact]
        public void TheTodayButtonSetsThePickerToToday()
        {
            using (var form = new Form())
            using (var picker = IsoPicker())
            {
                form.Controls.Add(picker);
                form.Show();
                picker.ShowCalendarTodayButton = true;
                picker.Value = new DateTime(2024, 3, 15);
                MonthCalendarDropDown calendar = null;
                picker.DropDown += (s, e) => calendar = (MonthCalendarDropDown)e.DropDownContainer.DropDownContent;

                Key(picker, Keys.F4);
                calendar.AutoUpdateDateTimePicker = false;
                Point today = Find(calendar, MonthCalendar.HitArea.TodayButton);
                Raise(calendar, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, today.X, today.Y, 0));
                Raise(calendar, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, today.X, today.Y, 0));

                Assert.Equal(DateTime.Today, picker.Value);
                Assert.False(picker.IsDroppedDown);
            }
        }

        [Fact]
        public void F4OnAnOpenDropDownKeepsItOpenOnce()
        {
            using (var form = new Form())
            using (var picker = IsoPicker())
            {
                form.Controls.Add(picker);
                form.Show();
                picker.Value = new DateTime(2024, 3, 15);
                MonthCalendar calendar = null;
                int closed = 0;
                picker.DropDown += (s, e) => calendar = (MonthCalendar)e.DropDownContainer.DropDownContent;
                picker.CloseUp += (s, e) => closed++;

                Key(picker, Keys.F4);
                Key(picker, Keys.F4);
                Assert.True(picker.IsDroppedDown);

                Raise(calendar, "OnKeyDown", new KeyEventArgs(Keys.Escape));
                Assert.Equal(1, closed);
                Assert.False(picker.IsDroppedDown);
                Assert.Equal(new DateTime(2024, 3, 15), picker.Value);
            }
        }

        [Fact]
        public void TheLicenceProviderRefusesEveryRequest()
        {
            Assert.False(LicenseManager.IsValid(typeof(DateTimePicker)));
            Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(IpAddressEditor)));
        }

        [Fact]
        public void AnIpAddressIsTypedFieldByField()
        {
            using (var editor = new IpAddressEditor())
            {
                editor.SelectFirstEditableField();
                Type(editor, "192.168.1.10");
                Key(editor, Keys.Left);

                byte a, b, c, d;
                editor.GetAddress(out a, out b, out c, out d);
                Assert.Equal(new byte[] { 192, 168, 1, 10 }, new[] { a, b, c, d });
                Assert.Equal(0xC0A8010Au, editor.GetAddress());
                Assert.Equal("192.168.1.10", editor.Text);

                editor.Text = "10.0.0.1";
                Assert.Equal((object)0x0A000001u, editor.Value);
            }
        }

        [Fact]
        public void AnIpAddressTextOfNullOrWithAnOctetAbove255IsNoAddress()
        {
            using (var editor = new IpAddressEditor())
            {
                editor.Text = "10.0.0.1";
                editor.Text = null;
                Assert.Null(editor.Value);

                editor.Text = "192.168.1.10";
                Assert.Equal((object)0xC0A8010Au, editor.Value);

                editor.Text = "10.0.0.256";
                Assert.Null(editor.Value);
            }
        }

        [Fact]
        public void TimeSpansAreParsedAndFormatted()
        {
            var converter = new SfpeTimeSpanConverter();
            Assert.Equal(new TimeSpan(1, 2, 3, 4), converter.ConvertFrom("1.02:03:04"));
            Assert.Equal("00:10:00", converter.ConvertTo(TimeSpan.FromMinutes(10), typeof(string)));
            Assert.Equal("", converter.ConvertTo(TimeSpan.MaxValue, typeof(string)));
            var column = new TimeSpanEditorColumn();
            column.MaxDuration = (TimeSpan)converter.ConvertFrom("");
            Assert.Equal(TimeSpan.MaxValue, column.MaxDuration);

            var pack = new TimeSpanFieldPack("H:mm:ss.fff", TimeSpan.Zero, TimeSpan.FromHours(100));
            Assert.Equal(new TimeSpan(0, 25, 30, 15, 250), pack.Parse("25:30:15.250"));
            Assert.Equal(TimeSpan.FromHours(100), pack.Parse("130:00:00.000"));
            Assert.Throws<FormatException>(() => pack.Parse("25-30"));
            pack.Value = new TimeSpan(0, 25, 3, 7, 50);
            Assert.Equal("25:03:07.050", pack.Text);
        }

        [Fact]
        public void TimeSpanFormatsWithoutADayFieldTakeAMaximumAndParseOnlyDigits()
        {
            var frames = new TimeSpanFieldPack("v25", TimeSpan.Zero, TimeSpan.FromHours(1));
            Assert.Equal(TimeSpan.FromTicks(4800000), frames.Parse("12"));
            var minutes = new TimeSpanFieldPack("mm:ss", TimeSpan.Zero, TimeSpan.MaxValue);
            minutes.Value = new TimeSpan(1, 2, 3);
            Assert.Equal(new TimeSpan(1, 2, 3), minutes.Parse(minutes.Text));
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            var ntsc = new TimeSpanFieldPack("ss:V29.97", TimeSpan.Zero, TimeSpan.FromHours(1));
            ntsc.Value = TimeSpan.FromSeconds(1.5);
            Assert.Equal("0001:15", ntsc.Text);

            var pack = new TimeSpanFieldPack("H:mm:ss.fff", TimeSpan.Zero, TimeSpan.FromHours(100));
            Assert.Throws<FormatException>(() => pack.Parse("25:30:15.x250"));
        }

        private class DerivedTimeSpanCell : TimeSpanEditorCell
        {
        }

        [Fact]
        public void TheTimeSpanColumnTakesADerivedCellTemplateOnly()
        {
            var column = new TimeSpanEditorColumn();
            column.CellTemplate = new DerivedTimeSpanCell();
            Assert.IsType<DerivedTimeSpanCell>(column.CellTemplate);
            Assert.Throws<InvalidCastException>(() => column.CellTemplate = new DataGridViewTextBoxCell());
        }

        [Fact]
        public void TheTimeSpanColumnShowsAndEditsItsCellsInTheStyleFormat()
        {
            using (var form = new Form())
            using (var grid = new DataGridView())
            {
                var column = new TimeSpanEditorColumn { MaxDuration = TimeSpan.FromHours(48) };
                column.DefaultCellStyle.Format = "H:mm:ss";
                grid.Columns.Add(column);
                grid.Rows.Add(new TimeSpan(1, 2, 30, 15));
                form.Controls.Add(grid);
                form.Show();
                Assert.Equal("26:30:15", grid.Rows[0].Cells[0].FormattedValue);

                grid.CurrentCell = grid.Rows[0].Cells[0];
                Assert.True(grid.BeginEdit(true));
                var editor = (DataGridViewTimeSpanEditor)grid.EditingControl;
                Type(editor, "30");
                Assert.True(grid.EndEdit());
                Assert.Equal(new TimeSpan(1, 6, 30, 15), grid.Rows[0].Cells[0].Value);
            }
        }

        [Fact]
        public void AnEmptyUnboundTimeSpanCellOpensAnEmptyEditor()
        {
            using (var form = new Form())
            using (var grid = new DataGridView())
            {
                grid.Columns.Add(new TimeSpanEditorColumn());
                grid.Rows.Add();
                form.Controls.Add(grid);
                form.Show();
                Assert.Null(grid.Rows[0].Cells[0].Value);

                grid.CurrentCell = grid.Rows[0].Cells[0];
                Assert.True(grid.BeginEdit(true));
                Assert.Null(((DataGridViewTimeSpanEditor)grid.EditingControl).Value);
            }
        }

        [Fact]
        public void APackTakesItsSettingsBeforeItIsAddedAndTabCanBeTurnedOff()
        {
            var first = new TimeSpanFieldPack("H:mm", TimeSpan.Zero, TimeSpan.FromHours(24));
            first.ForeColor = Color.Red;
            first.BackColor = Color.White;
            first.Font = SystemFonts.DefaultFont;
            first.Anchored = true;
            first.Anchored = false;
            first.Tabable = false;
            first.Value = TimeSpan.FromHours(1);
            Assert.Equal(Color.Red, first.ForeColor);
            Assert.False(first.Anchored);
            Assert.False(first.Tabable);

            using (var editor = new FieldPackEditor())
            {
                editor.AddFieldPack(first);
                editor.AddFieldPack(new TimeSpanFieldPack("H:mm", TimeSpan.Zero, TimeSpan.FromHours(24)) { Value = TimeSpan.FromHours(2) });
                editor.SelectFirstEditableField();
                Assert.Same(first, editor.SelectedField.OwnerFieldPack);
                Key(editor, Keys.Tab);
                Assert.Same(first, editor.SelectedField.OwnerFieldPack);
            }
        }

        [Fact]
        public void ALongitudeIsEnteredAndReadBack()
        {
            using (var editor = new LatLongEditor())
            {
                editor.SelectFirstEditableField();
                Key(editor, Keys.Right);
                Type(editor, "12");
                Key(editor, Keys.Right);
                Type(editor, "30");
                Key(editor, Keys.Right);
                Type(editor, "15");
                Key(editor, Keys.Left);
                Key(editor, Keys.Left);
                Key(editor, Keys.Left);
                Assert.Equal(12m + 30m / 60m + 15m / 3600m, (decimal)editor.Value, 20);

                Type(editor, "w");
                Assert.Equal(-(12m + 30m / 60m + 15m / 3600m), (decimal)editor.Value, 20);
                Assert.Equal("W12°30'15\"", editor.Text);

                editor.Value = 200m;
                Assert.Equal(180m, (decimal)editor.Value);
            }
        }
    }
}
