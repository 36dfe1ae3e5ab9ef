/*
 * Shows a machine's photos as a thumbnail column beside a large preview, and lets the user add
 * photos, edit captions, delete photos and mark one photo as primary. Each button handler changes
 * machine.Photos in place, calls Store.Save and then RefreshGallery, which rebuilds every
 * thumbnail card and picks a photo to show. The field selected is the shared state. Handlers act
 * on it and SelectPhoto sets it. RefreshGallery keeps it while a photo with its Id is still
 * listed; otherwise it falls back to the first photo in display order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;

namespace ZaldeRen
{
/// <summary>
/// Töö juurde lisatavad pildid ja nende märkused.
/// </summary>
public class MachinePhotosWindow : Window
{
    /// <summary>
    /// The photo list of this object is edited directly; each handler writes the changes out with
    /// Store.Save.
    /// </summary>
    Machine machine;
    Image preview=new Image();
    WrapPanel thumbs=new WrapPanel();
    TextBlock captionText=new TextBlock();
    /// <summary>
    /// The photo the action buttons work on; it is null when there are no photos or right after a
    /// deletion.
    /// </summary>
    MachinePhoto selected;

    public MachinePhotosWindow(Machine m)
    {
        machine=m;
        Title=L.F("Töö pildid – {0}",m.TrNo);
        Width=980;
        Height=720;
        WindowStartupLocation=WindowStartupLocation.CenterOwner;
        Background=Ui.Bg;
        FontFamily=new FontFamily("Segoe UI");

        var root=new Grid{Margin=new Thickness(14)};
        root.RowDefinitions.Add(new RowDefinition{Height=GridLength.Auto});
        root.RowDefinitions.Add(new RowDefinition());
        root.RowDefinitions.Add(new RowDefinition{Height=GridLength.Auto});
        Content=root;

        var actions=new WrapPanel{Orientation=Orientation.Horizontal,Margin=new Thickness(0,0,0,10)};
        Button add=Ui.Button("+ Lisa pilt", true);
        Button primary=Ui.Button("★ Määra põhipildiks", false);
        Button caption=Ui.Button("✎ Muuda märkust", false);
        Button delPhoto=Ui.DangerButton("Kustuta pilt");
        actions.Children.Add(add);
        actions.Children.Add(primary);
        actions.Children.Add(caption);
        actions.Children.Add(delPhoto);
        Grid.SetRow(actions,0);
        root.Children.Add(actions);

        var split=new Grid();
        split.ColumnDefinitions.Add(new ColumnDefinition{Width=new GridLength(1,GridUnitType.Star)});
        // The thumbnail column has a fixed width of 280 and the preview takes the rest of the
        // width.
        split.ColumnDefinitions.Add(new ColumnDefinition{Width=new GridLength(280)});
        Grid.SetRow(split,1);
        root.Children.Add(split);

        var previewBox=new Border{Background=new SolidColorBrush(Color.FromRgb(246,248,251)),BorderBrush=Ui.Border,BorderThickness=new Thickness(1),CornerRadius=new CornerRadius(10),Padding=new Thickness(10),Margin=new Thickness(0,0,12,0)};
        preview.Stretch=Stretch.Uniform;
        previewBox.Child=preview;
        Grid.SetColumn(previewBox,0);
        split.Children.Add(previewBox);

        var thumbBox=new Border{Background=Brushes.White,BorderBrush=Ui.Border,BorderThickness=new Thickness(1),CornerRadius=new CornerRadius(10),Padding=new Thickness(10)};
        Grid.SetColumn(thumbBox,1);
        split.Children.Add(thumbBox);
        var sc=new ScrollViewer{VerticalScrollBarVisibility=ScrollBarVisibility.Auto};
        // The cards are 118 wide with a margin of 4 on each side, so they take 126 each. The
        // usable width is 280 minus 2 for the border and 20 for the padding, which is 258, so two
        // cards fit per row and the rest scroll vertically.
        thumbs.Orientation=Orientation.Horizontal;
        sc.Content=thumbs;
        thumbBox.Child=sc;

        captionText.TextWrapping=TextWrapping.Wrap;
        captionText.Foreground=Ui.Muted;
        captionText.Margin=new Thickness(3,10,3,0);
        Grid.SetRow(captionText,2);
        root.Children.Add(captionText);

        add.Click+=AddPhoto;
        primary.Click+=MakePrimary;
        caption.Click+=EditCaption;
        delPhoto.Click+=DeletePhoto;
        RefreshGallery();
    }

    // AddedAt is kept as day-first text for display, so it is read back as a date to order photos
    // by age; text that is not such a date counts as oldest.
    static DateTime AddedTime(MachinePhoto p)
    {
        DateTime t;
        DateTime.TryParseExact(p.AddedAt,"dd.MM.yyyy HH:mm",System.Globalization.CultureInfo.InvariantCulture,System.Globalization.DateTimeStyles.None,out t);
        return t;
    }

    void RefreshGallery()
    {
        // A null list is replaced with an empty one so that AddPhoto and the other handlers can
        // use Count, Add and Remove safely.
        if(machine.Photos==null)machine.Photos=new List<MachinePhoto>();
        thumbs.Children.Clear();
        // After DeletePhoto sets selected to null, or if its Id is gone, the first photo in
        // display order is chosen. This is null when there are no photos.
        var toSelect=selected;
        if(toSelect==null || !machine.Photos.Any(x=>x.Id==toSelect.Id))
            toSelect=machine.Photos.OrderByDescending(x=>x.Primary).ThenBy(x=>AddedTime(x)).FirstOrDefault();

        // Primary photos come first, because true sorts above false when descending, and then the
        // oldest come first. For example, with A added 02.01 as primary and B added 01.01, the
        // order is A, B.
        foreach(var p in machine.Photos.OrderByDescending(x=>x.Primary).ThenBy(x=>AddedTime(x)))
        {
            var card=new StackPanel{Width=118,Margin=new Thickness(4)};
            var b=new Border
            {
                Width=110,Height=92,
                Background=new SolidColorBrush(Color.FromRgb(243,245,248)),
                BorderBrush=p.Primary?Ui.Blue:Ui.Border,
                BorderThickness=new Thickness(p.Primary?2:1),
                CornerRadius=new CornerRadius(6),
                Padding=new Thickness(4),
                Cursor=System.Windows.Input.Cursors.Hand
            };
            var img=new Image{Stretch=Stretch.Uniform,Source=Store.LoadMachineBitmap(p,180)};
            b.Child=img;
            // Each card's click handler selects the photo that card was built for.
            var local=p;
            b.MouseLeftButtonUp+=delegate{SelectPhoto(local);};
            card.Children.Add(b);
            var t=new TextBlock
            {
                Text=(p.Primary?"★ ":"")+(string.IsNullOrWhiteSpace(p.Caption)?L.T("Pilt"):p.Caption),
                TextWrapping=TextWrapping.Wrap,
                FontSize=11,
                Foreground=Ui.Muted,
                Margin=new Thickness(2,3,2,0)
            };
            card.Children.Add(t);
            thumbs.Children.Add(card);
        }
        // A null value here shows the empty-list message and clears the preview.
        SelectPhoto(toSelect);
    }

    void SelectPhoto(MachinePhoto p)
    {
        selected=p;
        if(p==null)
        {
            preview.Source=null;
            captionText.Text=L.T("Selle töö juurde pole veel pilte lisatud.");
            return;
        }
        // The preview loads the same file with a larger size argument (1200) than the thumbnails
        // (180).
        preview.Source=Store.LoadMachineBitmap(p,1200);
        captionText.Text=(p.Primary?L.T("★ Põhipilt\n"):"")+
            (string.IsNullOrWhiteSpace(p.Caption)?L.T("Märkus puudub."):p.Caption)+
            L.F("\nLisatud: {0}",p.AddedAt);
    }

    void AddPhoto(object sender,RoutedEventArgs e)
    {
        var d=new OpenFileDialog();
        d.Filter=L.T("Pildid|*.jpg;*.jpeg;*.png;*.bmp;*.gif|Kõik failid|*.*");
        d.Multiselect=true;
        // ShowDialog returns a nullable bool, so cancelling or closing the dialog leaves the
        // photos and the store untouched.
        if(d.ShowDialog(this)!=true)return;
        Store.EnsureFolders();
        foreach(var file in d.FileNames)
        {
            // The name returned by ImportOptimizedImage is stored, not the path the user picked.
            string fn=Store.ImportOptimizedImage(file,Store.MachineImageDir,"job");
            // Only a photo added to an empty list becomes primary. If three files are picked for a
            // job with no photos, only the first is primary, because Count is already 1 for the
            // second file. The format written here is the one AddedTime parses.
            var p=new MachinePhoto{FileName=fn,AddedAt=DateTime.Now.ToString("dd.MM.yyyy HH:mm"),Primary=machine.Photos.Count==0};
            machine.Photos.Add(p);
            // The last imported file stays selected, so the refresh shows it in the preview.
            selected=p;
        }
        Store.Save();
        RefreshGallery();
    }

    void MakePrimary(object sender,RoutedEventArgs e)
    {
        if(selected==null)return;
        // All flags are cleared first, which keeps at most one photo primary.
        foreach(var p in machine.Photos)p.Primary=false;
        selected.Primary=true;
        Store.Save();
        RefreshGallery();
    }

    void EditCaption(object sender,RoutedEventArgs e)
    {
        if(selected==null)return;
        string value=Prompt.Show(L.T("Pildi märkus"),L.T("Muuda pildi märkust"),selected.Caption??"",this);
        // A null result leaves the caption unchanged. Any other value, even an empty one, is
        // trimmed and saved.
        if(value==null)return;
        selected.Caption=value.Trim();
        Store.Save();
        RefreshGallery();
    }

    void DeletePhoto(object sender,RoutedEventArgs e)
    {
        if(selected==null)return;
        if(MessageBox.Show(this,L.T("Kas kustutada valitud pilt?"),L.T("Kinnita"),
            MessageBoxButton.YesNo,MessageBoxImage.Warning)!=MessageBoxResult.Yes)return;
        bool wasPrimary=selected.Primary;
        machine.Photos.Remove(selected);
        // The new primary photo is the first one in stored list order, not display order. Deleting
        // primary B from [A, B, C] makes A primary.
        if(wasPrimary && machine.Photos.Count>0)machine.Photos[0].Primary=true;
        // Clearing the selection makes RefreshGallery select the new first photo in display order.
        selected=null;
        Store.Save();
        RefreshGallery();
    }
}
}
