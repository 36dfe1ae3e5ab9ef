/*
 * Builds lookup keys for clients, machines and parts, and shows them in read-only grids and small
 * selection windows. ClientKey and MachineKey turn records into prefixed keys. Fits compares a
 * part's stored machine keys with MachineKey, and ClientPanel groups machines by ClientKey. Debts
 * joins the stored debtors with unpaid archived jobs. Table and Column build the grids used by
 * History and ClientPanel. RequiredPartsWindow lets the user pick part ids for one machine and can
 * create a new part already linked to that machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZaldeRen {
    public static class Records {
        public static string Key(string s) { return DebtorCheck.CompanyKey(s); }
        /// <summary>
        /// Picks the first non-empty identity in the order phone, company, client name, record id.
        /// The one-letter prefix keeps the kinds apart, so a phone key and a company key with the
        /// same text never share a group. Example: no phone but company "X" gives "C:" plus the
        /// company key.
        /// </summary>
        public static string ClientKey(Machine m) {
            var phone = DebtorCheck.PhoneKey(m.Phone);
            if (phone.Length > 0) return "P:" + phone;
            if (Key(m.Company).Length > 0) return "C:" + Key(m.Company);
            if (Key(m.Client).Length > 0) return "N:" + Key(m.Client);
            return "I:" + m.Id;
        }
        /// <summary>
        /// Uses the serial-number key when there is one, otherwise the record id. Parts store these
        /// strings in CompatibleMachines, so the format must stay stable.
        /// </summary>
        public static string MachineKey(Machine m) { return Key(m.SerialNo).Length > 0 ? "S:" + Key(m.SerialNo) : "I:" + m.Id; }
        /// <summary>
        /// A null CompatibleMachines list counts as empty, so that part fits nothing.
        /// </summary>
        public static bool Fits(Part p, Machine m) { return (p.CompatibleMachines ?? new List<string>()).Contains(MachineKey(m)); }
        /// <summary>
        /// Returns a new list, so the added job entries never reach Store.Data.Debtors. A job
        /// counts as a debt only when it is not deleted, is archived, is unpaid and has FinalPrice
        /// above zero. Its id gets a "job:" prefix so it stays apart from stored debtor ids.
        /// </summary>
        public static List<Debtor> Debts() {
            var list = new List<Debtor>(Store.Data.Debtors);
            list.AddRange(Store.Data.Machines.Where(m => !m.Deleted && m.Archived && !m.Paid && m.FinalPrice > 0).Select(m => new Debtor {
                Id = "job:" + m.Id, Client = m.Client, Phone = m.Phone, Company = m.Company, Kind = "Võlg tasumata", AddedAt = m.DateOut, Notes = m.TrNo + " — " + Ui.Money(m.FinalPrice) }));
            return list;
        }
        public static DataGrid Table() { return new DataGrid { IsReadOnly = true, AutoGenerateColumns = false, CanUserAddRows = false, SelectionMode = DataGridSelectionMode.Single, MinHeight = 150 }; }
        /// <summary>
        /// The header is translated, but the binding path is used exactly as given, so it must
        /// match a property name on the row objects.
        /// </summary>
        public static void Column(DataGrid g, string title, string field) { g.Columns.Add(new DataGridTextColumn { Header = L.T(title), Binding = new Binding(field), MinWidth = 100, Width = new DataGridLength(1, DataGridLengthUnitType.Star) }); }
        public static void History(Window owner, IEnumerable<Machine> machines, string title = null) {
            var grid = Table();
            // Each binding path is the header with spaces removed, e.g. "Tehtud töö" becomes
            // "Tehtudtöö". The anonymous type below must use exactly these property names.
            foreach (var h in new[] { "TR", "Klient", "Masin", "Seerianumber", "Sisse", "Välja", "Viga", "Tehtud töö", "Varuosad", "Märkused", "Hind", "Makstud" }) Column(grid, h, h.Replace(" ", ""));
            // Archived jobs show the final price and a paid flag. Open jobs show the estimate and
            // leave the paid column blank.
            grid.ItemsSource = machines.OrderByDescending(m => m.TrNo).Select(m => new { TR = m.TrNo, Klient = m.Client, Masin = m.Manufacturer + " " + m.Model, Seerianumber = m.SerialNo, Sisse = m.DateIn, Välja = m.DateOut, Viga = m.Fault, Tehtudtöö = m.DoneWork, Varuosad = string.Join("; ", m.UsedParts.Select(p => p.Name + " × " + p.Quantity)), Märkused = m.Notes, Hind = Ui.Money(m.Archived ? m.FinalPrice : m.TotalEstimate), Makstud = m.Archived ? L.T(m.Paid ? "Jah" : "Ei") : "" }).ToList();
            // Modal, so this call returns only after the history window closes.
            new Window { Title = title ?? L.T("Hooldusajalugu"), Width = 1250, Height = 650, Content = grid, Owner = owner, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
        }
        public static FrameworkElement ClientPanel(Window owner) {
            var root = new DockPanel { Margin = new Thickness(14) };
            var search = Ui.Box(); search.ToolTip = L.T("Otsi:"); DockPanel.SetDock(search, Dock.Top); root.Children.Add(search);
            var show = Ui.Button("Kliendi ajalugu", true); DockPanel.SetDock(show, Dock.Bottom); root.Children.Add(show);
            var grid = Table(); root.Children.Add(grid);
            foreach (var p in new[] { Tuple.Create("Klient", "Client"), Tuple.Create("Telefon", "Phone"), Tuple.Create("Firma nimi", "Company"), Tuple.Create("Töid", "Jobs"), Tuple.Create("Tasumata", "Debt") }) Column(grid, p.Item1, p.Item2);
            // The groups are built once, when the panel is created. Refresh only filters and sorts
            // this fixed snapshot.
            var groups = Store.Data.Machines.Where(m => !m.Deleted).GroupBy(ClientKey).ToDictionary(g => g.Key, g => g.ToList());
            Action refresh = delegate {
                // Name, phone and company come from the last machine in each group, in Store
                // order. Debt adds FinalPrice over the group's archived, unpaid jobs.
                grid.ItemsSource = groups.Select(g => new ClientRow { Id = g.Key, Client = g.Value.Last().Client, Phone = g.Value.Last().Phone, Company = g.Value.Last().Company, Jobs = g.Value.Count, Debt = Ui.Money(g.Value.Where(m => m.Archived && !m.Paid).Sum(m => m.FinalPrice)) })
                .Where(r => (r.Client + " " + r.Phone + " " + r.Company).IndexOf(search.Text, StringComparison.OrdinalIgnoreCase) >= 0).OrderBy(r => r.Client).ToList(); };
            // row.Id is the group key, so the history shows every job that ClientKey put into this
            // group.
            Action details = delegate { var row = grid.SelectedItem as ClientRow; if (row != null) History(owner, groups[row.Id]); };
            show.Click += delegate { details(); }; grid.MouseDoubleClick += delegate { details(); }; search.TextChanged += delegate { refresh(); }; refresh();
            return root;
        }
        /// <summary>
        /// These property names are the binding paths given to Column in ClientPanel.
        /// </summary>
        public class ClientRow { public string Id { get; set; } public string Client { get; set; } public string Phone { get; set; } public string Company { get; set; } public int Jobs { get; set; } public string Debt { get; set; } }
    }
    public class RequiredPartsWindow : Window {
        /// <summary>
        /// Holds part ids. It starts as a copy of the caller's list, so the caller reads the result
        /// here after a true DialogResult.
        /// </summary>
        public List<string> Selected;
        public RequiredPartsWindow(Machine machine, List<string> current) {
            Selected = new List<string>(current ?? new List<string>()); Title = L.T("Vajalikud varuosad"); Width = 780; Height = 620; WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var root = new DockPanel { Margin = new Thickness(16) }; Content = root;
            var top = new StackPanel(); DockPanel.SetDock(top, Dock.Top); root.Children.Add(top);
            var search = Ui.Box(); search.ToolTip = L.T("Otsi:"); Ui.FormRow(top, "Otsi:", search);
            var only = new CheckBox { Content = L.T("Ainult sobivad varuosad"), Margin = new Thickness(0, 8, 0, 8) }; top.Children.Add(only);
            var add = Ui.Button("+ Uus varuosa", false); top.Children.Add(add);
            var save = Ui.Button("Salvesta", true); DockPanel.SetDock(save, Dock.Bottom); root.Children.Add(save);
            var list = new StackPanel(); root.Children.Add(new ScrollViewer { Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            // Rebuilds every checkbox from Selected each time, so ticks survive a new search or
            // filter change. Fitting parts sort first and get a check-mark prefix.
            Action refresh = delegate {
                list.Children.Clear();
                foreach (var p in Store.Data.Parts.Where(p => !p.Deleted && (!only.IsChecked.GetValueOrDefault() || Records.Fits(p, machine)) && (p.Name + " " + p.PartNo + " " + p.Fits).IndexOf(search.Text, StringComparison.OrdinalIgnoreCase) >= 0).OrderByDescending(p => Records.Fits(p, machine)).ThenBy(p => p.Name)) {
                    // id is copied into a local so each checkbox handler adds or removes its own
                    // part.
                    var id = p.Id; var box = new CheckBox { Content = (Records.Fits(p, machine) ? "✓ " : "") + p.Name + " | " + p.PartNo + L.F(" | laos {0}", p.Stock), IsChecked = Selected.Contains(id), Margin = new Thickness(4, 8, 4, 8) };
                    box.Checked += delegate { if (!Selected.Contains(id)) Selected.Add(id); }; box.Unchecked += delegate { Selected.Remove(id); }; list.Children.Add(box);
                } };
            search.TextChanged += delegate { refresh(); }; only.Click += delegate { refresh(); };
            add.Click += delegate {
                // The new part starts with stock 1 and is already linked to this machine. It is
                // stored, saved and selected only when the editor returns true.
                var part = new Part { Stock = 1 }; part.CompatibleMachines.Add(Records.MachineKey(machine));
                var edit = new PartEditWindow(part) { Owner = this };
                if (edit.ShowDialog() == true) { Store.Data.Parts.Add(part); Store.Save(); Selected.Add(part.Id); refresh(); } };
            // Setting DialogResult closes the window. This works only when it was opened with
            // ShowDialog.
            save.Click += delegate { DialogResult = true; }; refresh();
        }
    }
}
