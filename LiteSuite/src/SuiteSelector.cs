/*
 * Shows a trilingual window that lists three programs as cards and starts the chosen one through
 * SuiteSupport, or handles command-line switches without showing any window. Main handles the
 * desktop-shortcut switches first, then /reset, then asks SuiteSupport.DefaultToLaunch for a saved
 * choice, and builds the window only when that returns an empty string. In the window, the
 * language combo box drives everything: each change of its index calls RefreshText, which rewrites
 * every label through Pick and rebuilds all three cards. The names, files and descriptions arrays
 * share one program index, and descriptions also uses the combo box index as its row.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

public class SuiteWindow : Form
{
    ComboBox language;
    FlowLayoutPanel cards;
    Label title;
    Label intro;
    Label note;
    CheckBox remember;
    /// <summary>
    /// Index 0, 1 and 2 mean the same program in names, files and each descriptions row; the
    /// description rows follow the combo box order of Estonian, English and Russian.
    /// </summary>
    string[] names={"Filament Lite","Workshop Lite","TelriVel"};
    string[] files={"FilamentLite.exe","WorkshopLite.exe","TelriVel.exe"};
    string[,] descriptions={
        {"Filamentide ladu, poolid, kulu ja QR-kleepsud.","Tööde vastuvõtt, varuosad, remondijuhendid ja hooldusajalugu.","Autotöökoda: VIN, registrinumber, mudel, läbisõit ja remont."},
        {"Filament inventory, spools, usage and QR labels.","Repair jobs, spare parts, repair guides and service history.","Auto workshop: VIN, registration, model, mileage and repairs."},
        {"Склад филамента, катушки, расход и QR-этикетки.","Приём в ремонт, запчасти, руководства по ремонту и история обслуживания.","Автосервис: VIN, госномер, модель, пробег и ремонт."}
    };

    /// <summary>
    /// Returns the English text for index 1 and the Russian text for index 2; any other index,
    /// including -1 when nothing is selected, gives the Estonian text.
    /// </summary>
    string Pick(string et, string en, string ru)
    {
        return language.SelectedIndex==1 ? en : language.SelectedIndex==2 ? ru : et;
    }

    public SuiteWindow()
    {
        Text="JaldaNor · Lite Suite " + SuiteSupport.BundleVersion;
        Icon=System.Drawing.Icon.ExtractAssociatedIcon(typeof(SuiteWindow).Assembly.Location);
        ClientSize=new Size(900,850);
        MinimumSize=new Size(720,600);
        // Keeps the window no taller than the primary screen's working area, so a small screen
        // does not push the bottom row off view.
        Height=Math.Min(Height, Screen.PrimaryScreen.WorkingArea.Height);
        AutoScaleMode=AutoScaleMode.None;
        StartPosition=FormStartPosition.CenterScreen;
        Font=new Font("Segoe UI",10);
        BackColor=Color.FromArgb(242,245,249);

        // The six rows hold, in order, the language bar, title, intro, checkbox, card list and
        // note, because the controls below fill the cells in the order they are added; only the
        // card row stretches.
        TableLayoutPanel root=new TableLayoutPanel{Dock=DockStyle.Fill,Padding=new Padding(30),ColumnCount=1,RowCount=6};
        Controls.Add(root);
        root.RowStyles.Add(new RowStyle(SizeType.Absolute,42));
        root.RowStyles.Add(new RowStyle(SizeType.Absolute,66));
        root.RowStyles.Add(new RowStyle(SizeType.Absolute,70));
        root.RowStyles.Add(new RowStyle(SizeType.Absolute,44));
        root.RowStyles.Add(new RowStyle(SizeType.Percent,100));
        root.RowStyles.Add(new RowStyle(SizeType.Absolute,80));

        language=new ComboBox{DropDownStyle=ComboBoxStyle.DropDownList,Width=160};
        language.Items.AddRange(new object[]{"Eesti","English","Русский"});
        FlowLayoutPanel top=new FlowLayoutPanel{Dock=DockStyle.Fill};
        top.Controls.Add(language);
        Button legal=new Button{Text="Litsents / License / Лицензия",AutoSize=true};
        legal.Click += delegate { ShowLegal(); };
        top.Controls.Add(legal);
        root.Controls.Add(top);

        title=new Label{Dock=DockStyle.Fill,Font=new Font("Segoe UI",24,FontStyle.Bold),ForeColor=Color.FromArgb(22,40,65)};
        root.Controls.Add(title);
        intro=new Label{Dock=DockStyle.Fill};
        root.Controls.Add(intro);
        remember=new CheckBox{Dock=DockStyle.Fill};
        root.Controls.Add(remember);

        cards=new FlowLayoutPanel{Dock=DockStyle.Fill,FlowDirection=FlowDirection.TopDown,WrapContents=false,AutoScroll=true};
        // Card width follows the panel, less 24 pixels of room for the scroll bar, but never drops
        // below 610; a 700-pixel panel gives 676-pixel cards, a 500-pixel one gives 610.
        cards.SizeChanged += delegate {
            foreach(Control control in cards.Controls) control.Width=Math.Max(610,cards.ClientSize.Width-24);
        };
        root.Controls.Add(cards);
        note=new Label{Dock=DockStyle.Fill,ForeColor=Color.FromArgb(75,88,104)};
        root.Controls.Add(note);

        // The handler is attached before the index is set, so the first assignment (from -1 to 0,
        // 1 or 2) runs RefreshText and builds the initial text and cards.
        language.SelectedIndexChanged += delegate { RefreshText(); };
        int idx=0;
        // When several language switches are given, the last one wins; no switch or an unknown
        // value leaves Estonian.
        foreach(string a in Environment.GetCommandLineArgs())
        {
            if(a=="/language=1033") idx=1;
            else if(a=="/language=1049") idx=2;
        }
        language.SelectedIndex=idx;
    }

    void RefreshText()
    {
        remember.Text=Pick("Edaspidi ava kohe valitud programm","Open the selected program directly next time","В дальнейшем сразу открывать выбранную программу");
        title.Text=Pick("Vali oma programm","Choose your program","Выберите программу");
        intro.Text=Pick("Kolm tasuta programmi ühes paketis. Workshop Lite 1.28 · TelriVel 1.30 · Filament Lite 1.6.","Three free programs in one package. Workshop Lite 1.28 · TelriVel 1.30 · Filament Lite 1.6.","Три бесплатные программы. Workshop Lite 1.28 · TelriVel 1.30 · Filament Lite 1.6.");
        note.Text=Pick("Tasuta ka ettevõttele. Prooviperioodi ega aktiveerimist pole.\nTeise programmi saad igal ajal valida ka programmi „Teave” aknast.","Free for business use too. No trial period or activation.\nYou can also open this selector from each program’s About window.","Бесплатно и для бизнеса. Нет пробного периода и активации.\nВыбор доступен также в окне «О программе» каждого приложения.");
        // Old cards, and the icon bitmaps their picture boxes hold, are removed and disposed before
        // rebuilding, since a language change recreates every card with new text.
        while(cards.Controls.Count>0){
            Control old=cards.Controls[0];
            foreach(Control c in old.Controls) if(c is PictureBox) ((PictureBox)c).Image.Dispose();
            cards.Controls.Remove(old); old.Dispose();
        }
        for(int i=0;i<3;i++){
            // Each click handler captures this per-card copy, so every card keeps its own program
            // index.
            int index=i;
            Panel card=new Panel{Width=820,Height=134,BackColor=Color.White,Margin=new Padding(0,0,0,12)};
            // For "FilamentLite.exe" this looks for "FilamentLite_v1_1.ico" beside the executable;
            // when the file is absent, the card is built without a picture.
            string iconPath=Path.Combine(AppDomain.CurrentDomain.BaseDirectory,Path.GetFileNameWithoutExtension(files[i])+"_v1_1.ico");
            if(File.Exists(iconPath)){
                using(Icon icon=new Icon(iconPath,48,48))
                card.Controls.Add(new PictureBox{Image=icon.ToBitmap(),Location=new Point(18,9),Size=new Size(44,44),SizeMode=PictureBoxSizeMode.Zoom});
            }
            card.Controls.Add(new Label{Text=names[i],Font=new Font("Segoe UI",15,FontStyle.Bold),Location=new Point(78,12),Size=new Size(510,42),Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right});
            card.Controls.Add(new Label{Text=descriptions[language.SelectedIndex,i],Location=new Point(18,54),Size=new Size(650,44),Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right});
            Button open=new Button{Text=Pick("Ava →","Open →","Открыть →"),Location=new Point(695,32),Size=new Size(104,44),Anchor=AnchorStyles.Top|AnchorStyles.Right,BackColor=Color.FromArgb(30,93,125),ForeColor=Color.White,FlatStyle=FlatStyle.Flat};
            open.Click += delegate {
                // The code sent to the program comes from the combo box index, so index 1 sends
                // "/language=1033". Launch runs before the remember step, so a failed launch shows
                // the error and saves no default. A successful launch with the box ticked also
                // closes the window.
                try{string[] codes={"1061","1033","1049"};SuiteSupport.Launch(files[index],"/language="+codes[language.SelectedIndex]);
                    if(remember.Checked){SuiteSupport.SetDefault(files[index]);Close();}}
                catch(Exception ex){MessageBox.Show(this,ex.Message,Text,MessageBoxButtons.OK,MessageBoxIcon.Error);}
            };
            LinkLabel shortcut=new LinkLabel{Text=Pick("Loo töölauale otsetee","Create desktop shortcut","Создать ярлык на рабочем столе"),Location=new Point(18,100),Size=new Size(580,30)};
            shortcut.Click += delegate {
                try{SuiteSupport.Shortcut(files[index],Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
                    MessageBox.Show(this,Pick("Otsetee on töölaual.","Shortcut created on the desktop.","Ярлык создан на рабочем столе."),Text);}
                catch(Exception ex){MessageBox.Show(this,ex.Message,Text);}
            };
            card.Controls.Add(shortcut); card.Controls.Add(open); cards.Controls.Add(card);
            // The width is set here because SizeChanged fires only when the panel resizes, not
            // when cards are added.
            card.Width=Math.Max(610,cards.ClientSize.Width-24);
        }
    }

    void ShowLegal()
    {
        using(Form f=new Form{Text=Pick("Litsents ja andmekaitse","License and privacy","Лицензия и защита данных"),Size=new Size(780,650),StartPosition=FormStartPosition.CenterParent}){
        TabControl tabs=new TabControl{Dock=DockStyle.Fill};f.Controls.Add(tabs);
        // Estonian files have their own names; other languages build them from the code, so
        // English opens "LICENSE_EN.txt" and "PRIVACY_EN.txt". The third page uses one file for
        // every language.
        string lang=new string[]{"ET","EN","RU"}[language.SelectedIndex];
        string[][] pages={
            new string[]{Pick("Litsents","License","Лицензия"), lang=="ET"?"LITSENTS_ET.txt":"LICENSE_"+lang+".txt"},
            new string[]{Pick("Andmekaitse","Privacy","Защита данных"), lang=="ET"?"PRIVAATSUS_ET.txt":"PRIVACY_"+lang+".txt"},
            new string[]{Pick("Komponendid","Components","Компоненты"),"THIRD_PARTY.txt"}
        };
        foreach(string[] pageInfo in pages){TabPage page=new TabPage(pageInfo[0]);
            // Legal texts are read from resources embedded in this assembly under the
            // "SuiteLegal." prefix, not from files on disk.
            using(Stream stream=typeof(SuiteWindow).Assembly.GetManifestResourceStream("SuiteLegal."+pageInfo[1]))
            using(StreamReader r=new StreamReader(stream))
            page.Controls.Add(new TextBox{Dock=DockStyle.Fill,Multiline=true,ReadOnly=true,ScrollBars=ScrollBars.Vertical,Text=r.ReadToEnd().Replace("\r\n","\n").Replace("\n",Environment.NewLine),Font=new Font("Segoe UI",10)});
            tabs.TabPages.Add(page);}
        f.ShowDialog(this);
        }
    }

    [STAThread]
    public static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        string[] rawArgs=Environment.GetCommandLineArgs();
        // Both shortcut switches do their work and return before any window or default launch, and
        // report failure only through exit code 1.
        if(Array.IndexOf(rawArgs,"/create-suite-shortcut")>=0){
            try{SuiteSupport.Shortcut("LiteSuite.exe",Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));}
            catch{Environment.ExitCode=1;}
            return;
        }
        if(Array.IndexOf(rawArgs,"/remove-shortcuts")>=0){
            try{SuiteSupport.RemoveOwnedShortcuts(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));}
            catch{Environment.ExitCode=1;}
            return;
        }
        // /reset matches in any letter case and runs before DefaultToLaunch is consulted, passing
        // an empty string to SetDefault.
        foreach(string arg in rawArgs)
            if(string.Equals(arg,"/reset",StringComparison.OrdinalIgnoreCase)){try{SuiteSupport.SetDefault("");}catch(Exception ex){MessageBox.Show(ex.Message);}}
        string defaultProgram=SuiteSupport.DefaultToLaunch(rawArgs);
        // A non-empty result starts that program straight away and ends Main without showing the
        // selector.
        if(defaultProgram!="")
        {
            try{SuiteSupport.Launch(defaultProgram,"");}
            catch(Exception ex){MessageBox.Show(ex.Message,"Lite Suite");}
            return;
        }
        // The named mutex is held while the window runs; GC.KeepAlive keeps the object reachable
        // until Application.Run returns, and the using block then releases it.
        using(Mutex mutex=new Mutex(false,@"Local\JaldaNor.LiteSuite.App"))
        { Application.Run(new SuiteWindow()); GC.KeepAlive(mutex); }
    }
}
