/*
 * A modal dialog that either sets a spool's new net remaining weight (weigh true) or records grams
 * used (weigh false). It returns Amount and Note to the caller by setting DialogResult to true. In
 * weigh mode the input starts at the current remaining grams. A checkbox there lets the user enter
 * the weight including the spool, and the spool's tare is subtracted on save.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace FilamentLite {
public class BalanceWindow:Window {
 /// <summary>
 /// Amount is net remaining grams when weighing and grams used otherwise. Read it only after
 /// DialogResult is true.
 /// </summary>
 public decimal Amount;public string Note;
 public BalanceWindow(Spool spool,bool weigh){
  Ui.Prepare(this,L.T(weigh?"Kaalu / paranda jääki":"Kanna kulusse"),530,440);ResizeMode=ResizeMode.NoResize;
  var body=new StackPanel{Margin=new Thickness(24)};Content=body;
  body.Children.Add(Ui.Text(spool.Id+" · "+spool.Brand+" "+spool.Material+" · "+spool.ColorLabel,18,Ui.Ink));
  var tare=Ui.Text(L.F("Praegu {0:N0} g · tühi pool {1:N0} g",spool.RemainingGrams,spool.TareGrams),13,Ui.Muted);tare.Margin=new Thickness(0,8,0,20);body.Children.Add(tare);
  var label=Ui.Text(L.T(weigh?"Uus netojääk (g)":"Kulunud filament (g)"),13,Ui.Muted);body.Children.Add(label);
  var amount=Ui.Input(weigh?Ui.N(spool.RemainingGrams):"");body.Children.Add(amount);
  var gross=new CheckBox{Content=L.T("Lahuta tühja pooli kaal"),Margin=new Thickness(0,10,0,10),Visibility=weigh?Visibility.Visible:Visibility.Collapsed};body.Children.Add(gross);
  gross.Checked+=(s,e)=>{label.Text=L.T("Kaal koos pooliga (g)");};gross.Unchecked+=(s,e)=>{label.Text=L.T("Uus netojääk (g)");};
  body.Children.Add(Ui.Text(L.T("Prinditöö või selgitus"),13,Ui.Muted));var note=Ui.Input("");body.Children.Add(note);
  var buttons=new StackPanel{Orientation=Orientation.Horizontal,Margin=new Thickness(0,20,0,0),HorizontalAlignment=HorizontalAlignment.Right};
  var cancel=Ui.Button("Loobu",false);cancel.IsCancel=true;var save=Ui.Button("Salvesta",true);save.IsDefault=true;
  buttons.Children.Add(cancel);buttons.Children.Add(save);body.Children.Add(buttons);
  cancel.Click+=(s,e)=>Close();
  // In consumption mode the amount must be positive, because && binds tighter than ||. In both
  // modes the resulting remainder must lie between 0 and InitialGrams. E.g. remaining 300 and used
  // 350 gives next -50 and throws, so DialogResult stays unset.
  save.Click+=(s,e)=>Ui.Run(()=>{Amount=Ui.Number(amount.Text,Convert.ToString(label.Text));if(gross.IsChecked==true)Amount-=spool.TareGrams;decimal next=weigh?Amount:spool.RemainingGrams-Amount;if(!weigh&&Amount<=0||next<0||next>spool.InitialGrams)throw new ArgumentException(L.T("Jääk peab olema 0 ja algkaalu vahel."));Note=note.Text.Trim();DialogResult=true;});
  Loaded+=(s,e)=>{amount.Focus();amount.SelectAll();};
 }
}}
