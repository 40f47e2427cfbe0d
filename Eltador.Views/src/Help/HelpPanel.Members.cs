using Avalonia.Controls;
using Avalonia.Interactivity;
using System;

namespace Eltador.Views.Help
{
    // The panel's answer to its view model's close request: it leaves the host it was put into.
    public partial class HelpPanel
    {
        protected override void OnLoaded(RoutedEventArgs e)
        {
            base.OnLoaded(e);
            _viewModel.CloseRequested += OnCloseRequested;
        }

        private void OnCloseRequested(object? sender, EventArgs e)
        {
            _viewModel.CloseRequested -= OnCloseRequested;
            if (Parent is ContentControl host && host.Content == this)
            {
                host.Content = null;
            }
        }
    }
}
