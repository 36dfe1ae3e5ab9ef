/*
 * Shows a modal, fixed-size dialog centred on its owner, with one translated label above a text
 * box prefilled with value, and returns the entered text. Only the save button's handler copies
 * the text out. The cancel button and the window's own close box leave the result null, so a
 * caller can tell a cancelled prompt from an emptied field.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZaldeRen
{
    public static class Prompt
    {
        public static string Show(string label, string title, string value, Window owner)
        {
            Window win = new Window();
            win.Title = L.T(title);
            win.Width = 470;
            win.Height = 230;
            win.Owner = owner;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.ResizeMode = ResizeMode.NoResize;
            win.Background = Ui.Bg;
            win.FontFamily = new FontFamily("Segoe UI");

            Border card = new Border();
            card.Margin = new Thickness(14);
            card.Padding = new Thickness(18);
            card.Background = Brushes.White;
            card.BorderBrush = Ui.Border;
            card.BorderThickness = new Thickness(1);
            card.CornerRadius = new CornerRadius(10);
            win.Content = card;

            StackPanel panel = new StackPanel();
            card.Child = panel;
            TextBlock text = new TextBlock();
            text.Text = L.T(label);
            text.FontWeight = FontWeights.SemiBold;
            text.Margin = new Thickness(0, 0, 0, 6);
            panel.Children.Add(text);
            TextBox box = Ui.Box();
            box.Text = value;
            panel.Children.Add(box);

            StackPanel buttons = new StackPanel();
            buttons.Orientation = Orientation.Horizontal;
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            buttons.Margin = new Thickness(0, 18, 0, 0);
            // The save handler captures this and it is read after ShowDialog returns; saving an
            // emptied box gives an empty string, not null.
            string result = null;
            System.Windows.Controls.Button cancel = Ui.Button("Loobu", false);
            System.Windows.Controls.Button save = Ui.Button("Salvesta", true);
            cancel.Click += delegate { win.Close(); };
            save.Click += delegate { result = box.Text; win.Close(); };
            buttons.Children.Add(cancel);
            buttons.Children.Add(save);
            panel.Children.Add(buttons);

            // ShowDialog blocks until a handler or the close box shuts the window, so result is
            // final by the next line.
            win.ShowDialog();
            return result;
        }
    }
}
