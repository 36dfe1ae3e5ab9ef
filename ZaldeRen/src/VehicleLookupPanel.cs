/*
 * Provides a bordered search box that finds earlier vehicles by an identifier typed by the user
 * and lists the matches. Every keystroke reruns the search over all stored machines and updates
 * the hint. Pressing the button passes the selected Machine to the callback given to the
 * constructor.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZaldeRen {
    public sealed class VehicleLookupPanel:Border {
        readonly Action<Machine> apply;
        readonly TextBox search=new TextBox{Name="VehicleSearch",Padding=new Thickness(8)};
        readonly ListBox matches=new ListBox{Name="VehicleMatches",MaxHeight=145,Margin=new Thickness(0,8,0,8)};
        readonly TextBlock hint=new TextBlock{TextWrapping=TextWrapping.Wrap,FontSize=12};
        readonly Button use=new Button{Name="UseVehicle",Padding=new Thickness(12,7,12,7),HorizontalAlignment=HorizontalAlignment.Left};
        /// <summary>
        /// copy receives the whole selected Machine. What gets copied into the form is left to the
        /// callback.
        /// </summary>
        public VehicleLookupPanel(Action<Machine> copy){
            apply=copy; Padding=new Thickness(12); Margin=new Thickness(0,0,0,14);
            BorderThickness=new Thickness(1);BorderBrush=Ui.Border;CornerRadius=new CornerRadius(6);
            var panel=new StackPanel();Child=panel;
            panel.Children.Add(new TextBlock{Text=SuitePrinting.T(L.Code,"Leia varasem auto registrinumbri või VIN-i järgi","Find a previous vehicle by registration or VIN","Найти автомобиль по госномеру или VIN"),FontWeight=FontWeights.SemiBold,TextWrapping=TextWrapping.Wrap,Margin=new Thickness(0,0,0,6)});
            panel.Children.Add(search);panel.Children.Add(matches);use.Content=SuitePrinting.T(L.Code,"Kasuta auto andmeid","Use vehicle details","Использовать данные автомобиля");
            panel.Children.Add(use);panel.Children.Add(hint);
            search.TextChanged+=delegate{Refresh();};matches.SelectionChanged+=delegate{use.IsEnabled=matches.SelectedItem!=null;};
            use.Click+=delegate{var c=matches.SelectedItem as Choice;if(c==null)return;apply(c.Value);hint.Text=SuitePrinting.T(L.Code,"Auto andmed täidetud. Sisesta praegune tooja, kontaktandmed, läbisõit ja uus rike.","Vehicle details filled. Enter the current contact, mileage and new fault.","Данные автомобиля заполнены. Укажите текущего клиента, контакты, пробег и новую неисправность.");};
            // Runs once at start so the hint and the button state are correct before any typing.
            Refresh();
        }
        void Refresh(){
            var found=VehicleRecords.Search(Store.Data.Machines,search.Text);
            matches.ItemsSource=found.Select(m=>new Choice{Value=m}).ToList();
            // A single match is selected at once. The button state is also set here because
            // leaving the selection at -1 fires no SelectionChanged event.
            matches.SelectedIndex=found.Count==1?0:-1;use.IsEnabled=matches.SelectedItem!=null;
            // The hint checks in order: an identifier shorter than two characters, then no
            // matches, then matches found. So a too-short entry always shows the length hint.
            hint.Text=VehicleRecords.Identifier(search.Text).Length<2?SuitePrinting.T(L.Code,"Sisesta vähemalt kaks märki. Otsing ei sõltu kliendist.","Enter at least two characters. Search is independent of the customer.","Введите не менее двух символов. Поиск не зависит от клиента."):
                found.Count==0?SuitePrinting.T(L.Code,"Varasemat autot ei leitud. Täida andmed allpool.","No previous vehicle found. Fill in the details below.","Автомобиль не найден. Заполните данные ниже."):
                SuitePrinting.T(L.Code,"Vali auto ja kasuta selle andmeid. Kliendi andmeid ja vana töö kirjeldust ei kopeerita.","Select a vehicle to reuse its details. Customer details and previous work are not copied.","Выберите автомобиль. Данные клиента и описание прошлой работы не копируются.");
        }
        /// <summary>
        /// The list has no item template, so this text is what each match shows.
        /// </summary>
        sealed class Choice{public Machine Value;public override string ToString(){return Value.Registration+" · "+Value.Manufacturer+" "+Value.Model+" · VIN: "+Value.SerialNo+" · "+Value.DateIn;}}
    }
}
