#nullable enable

using System.Globalization;

namespace ZaldeRen;

/// <summary>
/// One sticker size and where its labels sit on an A4 sheet; Capacity is the labels per sheet.
/// </summary>
public sealed class LabelFormat
{
    /// <summary>
    /// The A4 sheet of 70 × 36 mm labels, 3 across and 8 down: 3 × 70 mm fills the 210 mm width
    /// and 8 × 36 mm leaves 4.5 mm at the top and bottom of the 297 mm height.
    /// </summary>
    public static readonly LabelFormat[] Standard =
    {
        new LabelFormat { WidthMm = 70, HeightMm = 36, LeftMm = 0, TopMm = 4.5, GapMm = 0, Columns = 3, Capacity = 24 }
    };
    public double WidthMm { get; set; }
    public double HeightMm { get; set; }
    public double LeftMm { get; set; }
    public double TopMm { get; set; }
    public double GapMm { get; set; }
    public int Columns { get; set; }
    public int Capacity { get; set; }
    public override string ToString() =>
        string.Format(CultureInfo.CurrentCulture, "{0} × {1} mm · A4 {2} × {3}", WidthMm, HeightMm, Columns, Capacity / Columns);
}

/// <summary>
/// The details chosen for a sticker; the job number is always on it.
/// </summary>
public sealed class LabelFields
{
    public bool Client { get; set; }
    public bool Date { get; set; }
    public bool Company { get; set; }
    public bool Phone { get; set; }
    public bool Machine { get; set; }
    public bool Serial { get; set; }
}
