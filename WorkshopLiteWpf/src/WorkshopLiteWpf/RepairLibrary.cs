/*
 * Provides a searchable library of repair guides and a dialog for creating or editing one.
 * RepairLibrary lists the guides in Store.Data.RepairGuides, filters them with Matches on every
 * keystroke, and shows the selected guide's text and photo thumbnails. The edit button or a
 * double-click opens RepairGuideEditor, which works on copies, replaces the guide in the shared
 * list only on save and undoes that change if Store.Save throws. After a successful dialog the
 * library clears the search and reselects the saved guide by its id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace WorkshopLiteWpf {
[Serializable]
public class RepairGuide
{
    /// <summary>
    /// Each instance gets a new 32-digit hex GUID; a deserializer that sets Id overwrites it, and
    /// edits keep the existing Id so reselection by id works.
    /// </summary>
    public string Id=Guid.NewGuid().ToString("N"), Title="", Model="", Fault="", Instructions="", Updated="";
    public List<MachinePhoto> Photos=new List<MachinePhoto>();
    /// <summary>
    /// XmlSerializer puts XML elements with no matching member here and writes them back on save;
    /// SaveGuide carries this array over to the replacement guide so they survive editing.
    /// </summary>
    [XmlAnyElement] public System.Xml.XmlElement[] AdditionalData;
    /// <summary>
    /// A ListBox shows items through ToString, so each entry shows the title and, when non-blank,
    /// the model on a second line.
    /// </summary>
    public override string ToString() { return Title + (string.IsNullOrWhiteSpace(Model) ? "" : "\n" + Model); }
}
public class RepairLibrary : Grid {
    readonly TextBox search = Ui.Box();
    readonly ListBox list = new ListBox { Margin = new System.Windows.Thickness(0,10,14,0) };
    readonly TextBlock detail = new TextBlock { TextWrapping=TextWrapping.Wrap, FontSize=15 };
    readonly WrapPanel photos = new WrapPanel();
    public RepairLibrary() {
        Margin = new Thickness(16); RowDefinitions.Add(new RowDefinition { Height=GridLength.Auto });
        RowDefinitions.Add(new RowDefinition());
        DockPanel bar = new DockPanel { LastChildFill=true };
        Button add = Ui.Button("Lisa remondijuhis", true), edit = Ui.Button("Muuda juhist", false);
        // Right-docked children stack from the right edge in insertion order, so add is rightmost
        // with edit to its left; the search box, added last, fills the remaining width.
        DockPanel.SetDock(add, Dock.Right); DockPanel.SetDock(edit, Dock.Right); bar.Children.Add(add); bar.Children.Add(edit);
        var label = new TextBlock { Text=L.T("Otsi:")+" ", VerticalAlignment=VerticalAlignment.Center, Margin=new Thickness(0,0,8,0) };
        DockPanel.SetDock(label, Dock.Left); bar.Children.Add(label);
        search.ToolTip = L.T("Otsi mudeli, vea või juhise teksti järgi"); bar.Children.Add(search); Children.Add(bar);
        Grid split = new Grid(); split.ColumnDefinitions.Add(new ColumnDefinition { Width=new GridLength(320) });
        split.ColumnDefinitions.Add(new ColumnDefinition()); Grid.SetRow(split, 1); Children.Add(split);
        split.Children.Add(list);
        StackPanel right = new StackPanel { Margin=new Thickness(12) };
        right.Children.Add(detail); right.Children.Add(photos);
        ScrollViewer scroll = new ScrollViewer { Content=right, VerticalScrollBarVisibility=ScrollBarVisibility.Auto };
        Grid.SetColumn(scroll, 1); split.Children.Add(scroll);
        add.Click += (_, __) => Edit(null); edit.Click += (_, __) => { if (list.SelectedItem is RepairGuide g) Edit(g); };
        list.MouseDoubleClick += (_, __) => { if (list.SelectedItem is RepairGuide g) Edit(g); };
        list.SelectionChanged += (_, __) => ShowGuide(); search.TextChanged += (_, __) => Refresh();
        Refresh();
    }
    /// <summary>
    /// Every space-separated query word must occur, ignoring case, somewhere in the joined fields.
    /// For example "pump leak" matches a guide with "Pump" in the title and "leak" in the fault. A
    /// null or blank query gives no words, and All over an empty sequence is true, so every guide
    /// matches.
    /// </summary>
    public static bool Matches(RepairGuide guide, string query) {
        var text = "" + guide.Title + " " + guide.Model + " " + guide.Fault + " " + guide.Instructions;
        return (query ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .All(word => text.IndexOf(word, StringComparison.CurrentCultureIgnoreCase) >= 0);
    }
    /// <summary>
    /// Shows the filtered guides sorted by title and selects the one with the given id; with no id
    /// or no match, the first visible guide is selected.
    /// </summary>
    void Refresh(string selected = null) {
        list.ItemsSource = Store.Data.RepairGuides.Where(g => Matches(g, search.Text)).OrderBy(g => g.Title).ToList();
        list.SelectedItem = Store.Data.RepairGuides.FirstOrDefault(g => g.Id == selected);
        if (list.SelectedItem == null && list.Items.Count > 0) list.SelectedIndex = 0;
        ShowGuide();
    }
    void ShowGuide() {
        photos.Children.Clear();
        if (!(list.SelectedItem is RepairGuide g)) { detail.Text = L.T("Sinu remondijuhiste kogu. Lisa esimene juhis või muuda otsingut."); return; }
        detail.Text = g.Title + "\n" + g.Model + "\n\n" + L.T("Vea kirjeldus") + "\n" + g.Fault + "\n\n" + L.T("Remondijuhis") + "\n" + g.Instructions + "\n\n" + L.T("Muudetud") + ": " + g.Updated;
        // A guide with a null photo list is shown as having none; each thumbnail's handler
        // captures its own photo.
        foreach (var item in g.Photos ?? new List<MachinePhoto>()) {
            var copy = item;
            var image = new Image { Source=Store.LoadMachineBitmap(item,500), Width=230, Height=170, Stretch=System.Windows.Media.Stretch.Uniform, Margin=new Thickness(5), ToolTip=L.T("Ava suurelt") };
            image.MouseLeftButtonUp += (_, __) => ShowPhoto(Window.GetWindow(this), copy); photos.Children.Add(image);
        }
    }
    /// <summary>
    /// Shared with the editor: loads the photo with size argument 2200 instead of the thumbnail
    /// values and shows it in a modal window, or a message when loading returns null.
    /// </summary>
    public static void ShowPhoto(Window owner, MachinePhoto photo) {
        var bitmap = Store.LoadMachineBitmap(photo, 2200);
        if (bitmap == null) { MessageBox.Show(owner, L.T("Pilti ei saa avada.")); return; }
        new Window { Owner=owner, Title=L.T("Pilt"), Width=1000, Height=760, WindowStartupLocation=WindowStartupLocation.CenterOwner,
            Content=new Image { Source=bitmap, Stretch=System.Windows.Media.Stretch.Uniform } }.ShowDialog();
    }
    void Edit(RepairGuide guide) {
        var editor = new RepairGuideEditor(guide) { Owner=Window.GetWindow(this) };
        // Clearing the search makes every guide visible again; the clear itself fires one Refresh,
        // and the second call selects the saved guide by SavedId.
        if (editor.ShowDialog() == true) { search.Clear(); Refresh(editor.SavedId); }
    }
}

public class RepairGuideEditor : Window {
    readonly TextBox title=Ui.Box(), model=Ui.Box(), fault=Ui.Area(), instructions=Ui.Area();
    readonly WrapPanel gallery=new WrapPanel();
    /// <summary>
    /// Working copy of the photo list; additions and removals stay here until SaveGuide copies it
    /// into a new guide.
    /// </summary>
    readonly List<MachinePhoto> images;
    /// <summary>
    /// Files imported during this dialog, deleted on close unless the guide was saved.
    /// </summary>
    readonly List<string> imported=new List<string>();
    /// <summary>
    /// dirty drives the close prompt; committed is set by a successful save and suppresses both the
    /// prompt and the cleanup of imported files.
    /// </summary>
    readonly RepairGuide original; bool dirty, committed; public string SavedId;
    public RepairGuideEditor(RepairGuide guide) {
        original=guide; images=guide==null?new List<MachinePhoto>():new List<MachinePhoto>(guide.Photos??new List<MachinePhoto>());
        Title=L.T(guide==null?"Lisa remondijuhis":"Muuda juhist"); Width=870; Height=850; MinWidth=560; MinHeight=450;
        WindowStartupLocation=WindowStartupLocation.CenterOwner; Background=Ui.Bg;
        DockPanel root=new DockPanel { Margin=new Thickness(20) }; Content=root;
        StackPanel actions=new StackPanel { Orientation=Orientation.Horizontal, HorizontalAlignment=System.Windows.HorizontalAlignment.Right, Margin=new Thickness(0,14,0,0) };
        Button save=Ui.Button("Salvesta",true), close=Ui.Button("Loobu",false); actions.Children.Add(close); actions.Children.Add(save);
        DockPanel.SetDock(actions, Dock.Bottom); root.Children.Add(actions);
        StackPanel stack=new StackPanel(); root.Children.Add(new ScrollViewer { Content=stack, VerticalScrollBarVisibility=ScrollBarVisibility.Auto });
        title.Text=guide==null?"":guide.Title; model.Text=guide==null?"":guide.Model; fault.Text=guide==null?"":guide.Fault;
        instructions.Text=guide==null?"":guide.Instructions; instructions.Height=230; instructions.AcceptsReturn=true; instructions.VerticalScrollBarVisibility=ScrollBarVisibility.Auto;
        Ui.FormRow(stack,"Juhise pealkiri",title); Ui.FormRow(stack,"Tootja / mudel / märksõnad",model);
        Ui.FormRow(stack,"Vea kirjeldus",fault); Ui.FormRow(stack,"Remondijuhis",instructions);
        var addPhotos=Ui.Button("Lisa pildid",false); stack.Children.Add(addPhotos); stack.Children.Add(gallery);
        foreach (var box in new[]{title,model,fault,instructions}) box.TextChanged += (_, __) => dirty=true;
        addPhotos.Click+=(_,__)=>AddPhotos(); close.Click+=(_,__)=>Close(); save.Click+=(_,__)=>SaveGuide();
        // Any answer other than Yes cancels the close and keeps the dialog open.
        Closing += (sender, e) => { if (dirty && !committed && MessageBox.Show(this,L.T("Jätta muudatused salvestamata?"),Title,MessageBoxButton.YesNo,MessageBoxImage.Question)!=MessageBoxResult.Yes) e.Cancel=true; };
        // An IOException while deleting leaves that file in place without stopping the close.
        Closed += (_, __) => { if (!committed) foreach (var f in imported) try { File.Delete(SafeStorage.ImagePath(Store.MachineImageDir,f)); } catch (IOException) { } };
        RefreshPhotos();
    }
    /// <summary>
    /// Each selected file is imported on its own; a failure shows that file's name and error while
    /// the rest continue. A successful import is recorded in imported at once so a cancelled dialog
    /// can delete it.
    /// </summary>
    void AddPhotos() {
        OpenFileDialog dialog=new OpenFileDialog{Filter="Pildid|*.jpg;*.jpeg;*.png;*.bmp;*.gif",Multiselect=true};
        if (dialog.ShowDialog(this)!=true) return;
        foreach (string path in dialog.FileNames) try {
            Store.EnsureFolders(); string f=Store.ImportOptimizedImage(path,Store.MachineImageDir,"guide"); imported.Add(f);
            images.Add(new MachinePhoto{FileName=f,AddedAt=DateTime.Now.ToString("dd.MM.yyyy HH:mm")}); dirty=true;
        } catch(Exception e){ MessageBox.Show(this,Path.GetFileName(path)+"\n"+e.Message,L.T("Pilti ei saa avada.")); }
        RefreshPhotos();
    }
    void RefreshPhotos() {
        gallery.Children.Clear();
        foreach (MachinePhoto item in images) {
            MachinePhoto copy=item; StackPanel panel=new StackPanel { Margin=new Thickness(5) };
            Image image=new Image {Source=Store.LoadMachineBitmap(item,400),Width=180,Height=125,Stretch=System.Windows.Media.Stretch.Uniform};
            image.MouseLeftButtonUp += (_, __) => RepairLibrary.ShowPhoto(this, copy); panel.Children.Add(image);
            var remove=Ui.Button("Eemalda juhisest",false); remove.Click+=(_,__)=>{images.Remove(copy);dirty=true;RefreshPhotos();}; panel.Children.Add(remove);
            gallery.Children.Add(panel);
        }
    }
    /// <summary>
    /// A blank title stops the save; otherwise a fresh RepairGuide is built instead of changing
    /// original, keeping its Id and extra XML data, with trimmed text and a copy of the photo list.
    /// </summary>
    void SaveGuide() {
        if (string.IsNullOrWhiteSpace(title.Text)) { MessageBox.Show(this,L.T("Sisesta juhise pealkiri.")); title.Focus(); return; }
        var guide=new RepairGuide { Id=original==null?Guid.NewGuid().ToString("N"):original.Id, AdditionalData=original==null?null:original.AdditionalData,
            Title=title.Text.Trim(), Model=model.Text.Trim(), Fault=fault.Text.Trim(), Instructions=instructions.Text.Trim(),
            Photos=new List<MachinePhoto>(images), Updated=DateTime.Now.ToString("dd.MM.yyyy HH:mm") };
        // IndexOf gives -1 for a new guide and also when original is no longer in the shared list;
        // both cases append.
        int index=original==null?-1:Store.Data.RepairGuides.IndexOf(original);
        if (index<0) Store.Data.RepairGuides.Add(guide); else Store.Data.RepairGuides[index]=guide;
        // committed is set before DialogResult because setting DialogResult closes the window and
        // runs Closing and Closed, which must neither prompt nor delete the imported files. On
        // failure the list change is reversed and the dialog stays open.
        try { Store.Save(); SavedId=guide.Id; committed=true; DialogResult=true; }
        catch(Exception e){ if(index<0)Store.Data.RepairGuides.Remove(guide); else Store.Data.RepairGuides[index]=original; MessageBox.Show(this,e.Message,L.T("Salvestamine ebaõnnestus")); }
    }
}
}
