/*
 * Builds a prompt control showing a title, body text, an image loaded from an application asset
 * and a caller-supplied row of buttons, placed top-right by default. A Closed event and a virtual
 * OnClosed hook both respond to the window-closed routed event reaching the control.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace Eltador.Views.ProductPrompts
{
    public partial class ProductPrompt : UserControl
    {
        static ProductPrompt()
        {
            HorizontalAlignmentProperty.OverrideDefaultValue<ProductPrompt>(HorizontalAlignment.Right);
            VerticalAlignmentProperty.OverrideDefaultValue<ProductPrompt>(VerticalAlignment.Top);

            // There is no simple event declaration syntax only available for Window class for now
            Window.WindowClosedEvent.AddClassHandler<ProductPrompt>(
                (prompt, args) => prompt.OnClosed(), RoutingStrategies.Direct | RoutingStrategies.Bubble, false);
        }

        public event EventHandler<RoutedEventArgs> Closed
        {
            // Subscribers attach directly to the window-closed routed event on this control.
            add => AddHandler(Window.WindowClosedEvent, value);
            remove => RemoveHandler(Window.WindowClosedEvent, value);
        }
        private static void OnClosed(ProductPrompt prompt, RoutedEventArgs args) => prompt.OnClosed();
        protected virtual void OnClosed()
        {
            
        }

        public ProductPrompt(string title, string body, Uri imageUri, IEnumerable<Button> buttons)
        {
            // Must run first: it creates the named Title, Body, Image and ButtonsPanel controls
            // used below.
            InitializeComponent(true);
            Title.Text = title;
            Body.Text = body;
            using (var imageStream = AssetLoader.Open(imageUri))
                Image.Source = new Bitmap(imageStream);
            // Buttons keep the order in which the sequence yields them.
            ButtonsPanel.Children.AddRange(buttons);
        }
    }
}
