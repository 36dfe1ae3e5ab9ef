/*
 * Plain settable property bags that the main window fills and its grids display. Apart from
 * thumbnails and brushes every value is a string, so dates, prices and stock counts arrive already
 * formatted by whoever builds a row, and any ordering done on them here would be textual.
 */
using System.Windows.Media;

namespace ZaldeRen
{
    /// <summary>
    /// Display copies for the main window's grids; the property names are what its XAML binds.
    /// </summary>
    public class MachineRow
    {
        /// <summary>
        /// The Id string is the row's only link back to the record it was built from.
        /// </summary>
        public string Id { get; set; }
        public string TrNo { get; set; }
        public string DateIn { get; set; }
        public string Client { get; set; }
        public string Phone { get; set; }
        public string Machine { get; set; }
        public ImageSource Thumbnail { get; set; }
        public string PictureTitle { get; set; }
        public string SerialNo { get; set; }
        public string Registration { get; set; }
        public string Status { get; set; }
        public string Fault { get; set; }
        public string DoneWork { get; set; }
        public string Price { get; set; }
        /// <summary>
        /// Status colours travel with the row, so they are chosen when the row is filled, together
        /// with the Status text.
        /// </summary>
        public Brush StatusBackground { get; set; }
        public Brush StatusForeground { get; set; }
    }

    /// <summary>
    /// Compared with MachineRow it drops Phone, DateIn and the status colours, and adds DateOut,
    /// Paid, PaymentMethod and a PaidForeground colour.
    /// </summary>
    public class OutRow
    {
        public string Id { get; set; }
        public string TrNo { get; set; }
        public string DateOut { get; set; }
        public string Client { get; set; }
        public string Machine { get; set; }
        public ImageSource Thumbnail { get; set; }
        public string PictureTitle { get; set; }
        public string SerialNo { get; set; }
        public string Registration { get; set; }
        public string Price { get; set; }
        public string Paid { get; set; }
        public string PaymentMethod { get; set; }
        public string Fault { get; set; }
        public string DoneWork { get; set; }
        public Brush PaidForeground { get; set; }
    }

    public class PartRow
    {
        public string Id { get; set; }
        public ImageSource ImageSource { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string Manufacturer { get; set; }
        public string Location { get; set; }
        public string Supplier { get; set; }
        public string PartNo { get; set; }
        public string Fits { get; set; }
        /// <summary>
        /// Stock, MinStock and the prices are text here, so a low-stock comparison has to be made
        /// on the numbers before the row is built.
        /// </summary>
        public string Stock { get; set; }
        public string PurchasePrice { get; set; }
        public string SellPrice { get; set; }
        public string MinStock { get; set; }
        public string OrderState { get; set; }
        public Brush OrderForeground { get; set; }
    }

    public class SearchRow
    {
        public string Type { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Item { get; set; }
        public string Info { get; set; }
        public string State { get; set; }
    }
}
