/*
 * Builds a dialog for editing a machine's delivery method and tracking code. DeliveryFields holds
 * the controls, loads them from the machine, checks that a method is chosen and writes the values
 * back. DeliveryWindow puts the fields above cancel and save buttons. Saving validates, writes the
 * values into the machine, calls Store.Save and sets DialogResult; if anything throws, the
 * machine's previous values are restored and the message is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Controls = System.Windows.Controls;
namespace WorkshopLiteWpf
{
    public class DeliveryFields : StackPanel
    {
        public readonly ComboBox Method=new ComboBox{Padding=new Thickness(8)};
        public readonly TextBox Tracking=Ui.Box();
        readonly StackPanel postal=new StackPanel();
        public DeliveryFields(Machine machine) {
            foreach (string method in new[]{"","Töökoja pakiautomaat","Postiga / kulleriga","Käest kätte"}) Ui.AddChoice(Method,method);
            Ui.SelectChoice(Method,machine.DeliveryMethod??"");
            // If the stored method matches none of the choices, the selection stays unset, so it
            // falls back to the empty first choice, which Validate then rejects.
            if(Method.SelectedIndex<0)Method.SelectedIndex=0;
            Tracking.Text=machine.TrackingCode??"";
            Ui.FormRow(this,"Väljastusviis",Method);
            Ui.FormRow(postal,"Saadetise triipkood / jälgimisnumber",Tracking);
            postal.Children.Add(new TextBlock{Text=L.T("Kirjuta, kleebi või skanni saadetise number."),TextWrapping=TextWrapping.Wrap,Foreground=Ui.Muted});
            // UpdateVisibility runs once after the handler is attached, so the tracking row starts
            // in the state that matches the loaded method.
            Children.Add(postal); Method.SelectionChanged+=delegate{UpdateVisibility();}; UpdateVisibility();
        }
        /// <summary>
        /// The tracking-number panel is shown only for "Postiga / kulleriga"; every other choice
        /// collapses it.
        /// </summary>
        void UpdateVisibility(){postal.Visibility=Ui.ChoiceValue(Method,"")=="Postiga / kulleriga"?Visibility.Visible:Visibility.Collapsed;}
        public bool Validate(Window owner){
            // The empty first choice counts as no selection, so the dialog stays open and focus
            // returns to the combo box.
            if(string.IsNullOrEmpty(Ui.ChoiceValue(Method,""))){MessageBox.Show(owner,L.T("Vali väljastusviis."),L.T("Väljastusandmed"));Method.Focus();return false;}
            return true;
        }
        /// <summary>
        /// The tracking code is kept, trimmed, only for "Postiga / kulleriga". Any other method
        /// stores an empty code, so a number typed before switching methods is dropped.
        /// </summary>
        public void Apply(Machine machine){machine.DeliveryMethod=Ui.ChoiceValue(Method,"");machine.TrackingCode=machine.DeliveryMethod=="Postiga / kulleriga"?Tracking.Text.Trim():"";}
    }
    public class DeliveryWindow:Window
    {
        public DeliveryWindow(Machine machine) {
            Title=L.T("Väljastusandmed")+" – "+machine.TrNo;Width=580;Height=380;WindowStartupLocation=WindowStartupLocation.CenterOwner;Background=Ui.Bg;
            StackPanel root=new StackPanel{Margin=new Thickness(24)};Content=new ScrollViewer{Content=root,VerticalScrollBarVisibility=System.Windows.Controls.ScrollBarVisibility.Auto};
            DeliveryFields fields=new DeliveryFields(machine);root.Children.Add(fields);
            StackPanel actions=new StackPanel{Orientation=System.Windows.Controls.Orientation.Horizontal,HorizontalAlignment=System.Windows.HorizontalAlignment.Right,Margin=new Thickness(0,20,0,0)};
            Controls.Button cancel=Ui.Button("Loobu",false), save=Ui.Button("Salvesta",true);cancel.Click+=delegate{Close();};
            save.Click+=delegate{
                // The old values are captured before Apply changes the machine, so a failed save
                // leaves the in-memory record as it was.
                if(!fields.Validate(this))return;string oldMethod=machine.DeliveryMethod,oldTracking=machine.TrackingCode;
                try{fields.Apply(machine);Store.Save();DialogResult=true;}
                catch(Exception ex){machine.DeliveryMethod=oldMethod;machine.TrackingCode=oldTracking;MessageBox.Show(this,ex.Message,L.T("Salvestamine ebaõnnestus"));}
            };
            actions.Children.Add(cancel);actions.Children.Add(save);root.Children.Add(actions);
        }
    }
}
