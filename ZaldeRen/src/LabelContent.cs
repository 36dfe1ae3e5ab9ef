/*
 * Turns a machine record into label text and a QR module grid, then draws that grid once as a
 * frozen vector image. Create checks the work number and collects the chosen fields as "title:
 * value" lines. It encodes a payload made of a fixed header line, the cleaned work number and
 * those lines. QrImage later draws Matrix and caches the result.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QRCoder;

namespace ZaldeRen;

public sealed class LabelContent
{
    public string Payload = "";
    public string Details = "";
    public string TrNo = "";
    public List<System.Collections.BitArray> Matrix = null!;
    private System.Windows.Media.DrawingImage? cachedQr;
    /// <summary>
    /// Trims the text and collapses every whitespace run, newlines included, into one space, so a
    /// field value cannot break the one-field-per-line payload; null becomes an empty string.
    /// </summary>
    private static string Clean(string? text) =>
        Regex.Replace((text ?? "").Trim(), @"\s+", " ");
    public static LabelContent Create(Machine machine, LabelFields fields)
    {
        if (string.IsNullOrWhiteSpace(machine.TrNo)) throw new InvalidOperationException(L.T("Masinal puudub töönumber."));

        var details = new List<string>();
        // Cleans the value first and skips the field when nothing is left, so empty fields add no
        // line at all.
        Action<string, string> line = (title, value) =>
        {
            value = Clean(value);
            if (value.Length > 0) details.Add(L.T(title) + ": " + value);
        };

        if (fields.Client) line("Klient", machine.Client);
        if (fields.Date) line("Sisse", machine.DateIn);
        if (fields.Company) line("Firma nimi", machine.Company);
        if (fields.Phone) line("Telefon", machine.Phone);
        // An empty manufacturer would leave a leading space before the model; the inner Clean
        // removes it, e.g. "" and "X5" give "X5".
        if (fields.Machine) line("Masin", Clean(machine.Manufacturer + " " + machine.Model));
        if (fields.Serial)
        {
            line("VIN", machine.SerialNo);
            line("Registrinumber", machine.Registration);
        }

        var trNo = Clean(machine.TrNo);
        // With work number "123" and no detail lines, the payload is just the header line and
        // "123", with no trailing newline.
        var payload = "TelriVel\n" + trNo + (details.Count > 0 ? "\n" + string.Join("\n", details) : "");
        using var generator = new QRCodeGenerator();
        // Uses error correction level Q and forced UTF-8 with an ECI marker and no byte-order
        // mark, so non-ASCII letters survive. A payload too long for any QR version throws
        // DataTooLongException, which the print window catches.
        using var data = generator.CreateQrCode(payload, QRCodeGenerator.ECCLevel.Q, true, false, QRCodeGenerator.EciMode.Utf8);
        return new LabelContent
        {
            TrNo = trNo,
            Payload = payload,
            Details = string.Join("\n", details),
            Matrix = data.ModuleMatrix.Select(x => new System.Collections.BitArray(x)).ToList()
        };
    }

    public System.Windows.Media.DrawingImage QrImage()
    {
        // The first rendering is reused on every later call, even if Matrix is reassigned
        // afterwards.
        if (cachedQr != null) return cachedQr;
        var group = new System.Windows.Media.DrawingGroup();
        var count = Matrix.Count;
        // White background of count by count units, one unit per module; the caller's Image scales
        // it to the physical size.
        group.Children.Add(new System.Windows.Media.GeometryDrawing(
            System.Windows.Media.Brushes.White, null,
            new System.Windows.Media.RectangleGeometry(new System.Windows.Rect(0, 0, count, count))));

        var geometry = new System.Windows.Media.GeometryGroup();
        // One 1×1 rectangle per dark module, placed at x = column and y = row.
        for (int row = 0; row < count; row++)
            for (int col = 0; col < count; col++)
                if (Matrix[row][col])
                    geometry.Children.Add(new System.Windows.Media.RectangleGeometry(new System.Windows.Rect(col, row, 1, 1)));
        // Freezing makes the geometry, drawing and image immutable, so WPF need not track changes
        // and one instance can be shared by every label that uses this content.
        geometry.Freeze();
        group.Children.Add(new System.Windows.Media.GeometryDrawing(System.Windows.Media.Brushes.Black, null, geometry));
        group.Freeze();
        var image = new System.Windows.Media.DrawingImage(group);
        image.Freeze();
        cachedQr = image;
        return image;
    }
}
