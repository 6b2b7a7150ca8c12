// Part of the stand-in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): the input controls:
// RadTextBox (a TextBox), RadNumericTextBox (a text box that keeps a numeric Value), the date and
// time pickers (HTML date/time inputs keeping SelectedDate) and RadLabel.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>A TextBox (TextMode SingleLine, MultiLine or Password) with the Rad extras the
    /// markup may set.</summary>
    public class RadTextBox : TextBox
    {
        public string Skin
        {
            get { return (string)ViewState["Skin"] ?? string.Empty; }
            set { ViewState["Skin"] = value; }
        }
        /// <summary>Shown as the input's placeholder.</summary>
        public string EmptyMessage { get; set; }
        /// <summary>Accepted from markup and ignored.</summary>
        public string RenderMode { get; set; }
        public bool EnableEmbeddedSkins { get; set; } = true;
        public bool SelectionOnFocus { get; set; }

        protected virtual string BaseCssClass => "riTextBox";

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(EmptyMessage)) writer.AddAttribute("placeholder", EmptyMessage);
            RenderUtil.AddAttributesWithClass(this, BaseCssClass, () => base.AddAttributesToRender(writer));
        }
    }

    public enum NumericType { Number, Currency, Percent }

    /// <summary>RadNumericTextBox.NumberFormat (e.g. NumberFormat-DecimalDigits="0").</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class NumberFormatSettings
    {
        /// <summary>When set (0 or more), values are rounded to this many decimals.</summary>
        public int DecimalDigits { get; set; } = -1;
        /// <summary>Accepted from markup and ignored.</summary>
        public string GroupSeparator { get; set; }
        public string DecimalSeparator { get; set; }
        public bool AllowRounding { get; set; } = true;
        public bool KeepNotRoundedValue { get; set; }
    }

    /// <summary>A text box for numbers. Value is the number (null when empty); Text is the number
    /// written with the invariant culture. Posted text is read with the invariant culture (then the
    /// current one); text that is not a number reads as empty.</summary>
    public class RadNumericTextBox : RadTextBox
    {
        public RadNumericTextBox() { TextMode = TextBoxMode.SingleLine; }

        [PersistenceMode(PersistenceMode.Attribute), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NumberFormatSettings NumberFormat { get; } = new NumberFormatSettings();
        public double MinValue { get; set; } = double.NegativeInfinity;
        public double MaxValue { get; set; } = double.PositiveInfinity;
        public NumericType Type { get; set; }
        /// <summary>Accepted from markup and ignored.</summary>
        public bool ShowSpinButtons { get; set; }

        protected override string BaseCssClass => "riTextBox riNumeric";

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = Normalize(value); }
        }

        public double? Value
        {
            get
            {
                if (double.TryParse(base.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d;
                return null;
            }
            set { base.Text = value.HasValue ? Normalize(value.Value.ToString("R", CultureInfo.InvariantCulture)) : string.Empty; }
        }

        private string Normalize(string s)
        {
            s = (s ?? string.Empty).Trim();
            if (s.Length == 0) return string.Empty;
            if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)
                && !double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out d))
                return string.Empty;
            if (d < MinValue) d = MinValue;
            if (d > MaxValue) d = MaxValue;
            if (NumberFormat.DecimalDigits >= 0 && NumberFormat.AllowRounding) d = Math.Round(d, Math.Min(15, NumberFormat.DecimalDigits));
            return d.ToString("R", CultureInfo.InvariantCulture);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute("inputmode", NumberFormat.DecimalDigits == 0 ? "numeric" : "decimal");
            base.AddAttributesToRender(writer);
        }
    }

    /// <summary>The pickers' common part: an HTML input of a date/time type that keeps SelectedDate
    /// (null when empty) in view state.</summary>
    [ValidationProperty("SelectedDate")]
    public abstract class RadPickerBase : RadWebControl, IPostBackDataHandler
    {
        private readonly string inputType;
        private readonly string format;

        protected RadPickerBase(string inputType, string format) : base(HtmlTextWriterTag.Input)
        {
            this.inputType = inputType;
            this.format = format;
        }

        public DateTime? SelectedDate
        {
            get { return (DateTime?)ViewState["SelectedDate"]; }
            set { ViewState["SelectedDate"] = value; }
        }

        public DateTime MinDate
        {
            get { return (DateTime?)ViewState["MinDate"] ?? new DateTime(1980, 1, 1); }
            set { ViewState["MinDate"] = value; }
        }

        public DateTime MaxDate
        {
            get { return (DateTime?)ViewState["MaxDate"] ?? new DateTime(2099, 12, 31); }
            set { ViewState["MaxDate"] = value; }
        }

        public bool AutoPostBack { get; set; }

        protected override string BaseCssClass => "RadPicker";

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, inputType);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (SelectedDate.HasValue) writer.AddAttribute(HtmlTextWriterAttribute.Value, SelectedDate.Value.ToString(format, CultureInfo.InvariantCulture));
            if (inputType != "time")
            {
                writer.AddAttribute("min", MinDate.ToString(format, CultureInfo.InvariantCulture));
                writer.AddAttribute("max", MaxDate.ToString(format, CultureInfo.InvariantCulture));
            }
            if (AutoPostBack && Page != null && IsEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, string.Empty), true);
            base.AddAttributesToRender(writer);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (!IsEnabled) return false;
            string posted = (postCollection[postDataKey] ?? string.Empty).Trim();
            DateTime? old = SelectedDate;
            if (posted.Length == 0) SelectedDate = null;
            else if (DateTime.TryParseExact(posted, new[] { format, format + ":ss", "yyyy-MM-dd", "HH:mm", "HH:mm:ss", "yyyy-MM-ddTHH:mm", "yyyy-MM-ddTHH:mm:ss" },
                         CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out DateTime d))
                SelectedDate = Combine(d, old);
            return false;
        }

        /// <summary>Turns the parsed input into the selected date (the time picker keeps the date part
        /// of the previous selection).</summary>
        protected virtual DateTime Combine(DateTime parsed, DateTime? previous) => parsed;

        public void RaisePostDataChangedEvent() { }
    }

    /// <summary>A date picker: &lt;input type="date"&gt;; SelectedDate has no time part.</summary>
    public class RadDatePicker : RadPickerBase
    {
        public RadDatePicker() : base("date", "yyyy-MM-dd") { }
        protected override DateTime Combine(DateTime parsed, DateTime? previous) => parsed.Date;
    }

    /// <summary>A time picker: &lt;input type="time"&gt;; the date part of SelectedDate is kept from the
    /// previous value (today when there was none).</summary>
    public class RadTimePicker : RadPickerBase
    {
        public RadTimePicker() : base("time", "HH:mm") { }
        protected override DateTime Combine(DateTime parsed, DateTime? previous) =>
            (previous?.Date ?? DateTime.Today) + parsed.TimeOfDay;
    }

    /// <summary>A date and time picker: &lt;input type="datetime-local"&gt;.</summary>
    public class RadDateTimePicker : RadPickerBase
    {
        public RadDateTimePicker() : base("datetime-local", "yyyy-MM-ddTHH:mm") { }
    }

    /// <summary>A Label (a span) with a Skin.</summary>
    public class RadLabel : System.Web.UI.WebControls.Label
    {
        public string Skin { get; set; }
        public string RenderMode { get; set; }
    }
}
