/*
 * Dialog window for license acknowledgements. Its parameterless constructor resolves the view
 * model from the current Avalonia container and sets it as DataContext, then loads the markup.
 */
using System;
using Avalonia.Markup.Xaml;
using Eltador.AvaloniaTheme;
using Autofac;
using Avalonia;

namespace Eltador.Views.LicenseAcknowledgement {
    public partial class LicenseAcknowledgementWindow : DialogWindow {
        [Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", true)]
        public LicenseAcknowledgementWindow() {
            DataContext = AvaloniaContext.Current.Resolve<LicenseAcknowledgementViewModel>();
            InitializeComponent();
        }
    }
}
