/*
 * Defines an Avalonia user control for one numbered step, exposing its number, header, help text,
 * selection text and completion and open flags as styled properties that can be bound and styled.
 * A static class handler watches the completion property and relays each change to the owning
 * instance, which re-raises it as an ordinary .NET event for listeners.
 */
using Avalonia;
using Avalonia.Controls;
using System;

namespace Eltador.Views.BuildingPerformance
{
    public partial class StepControl : UserControl
    {
        public static readonly StyledProperty<int> StepNumberProperty =
            AvaloniaProperty.Register<StepControl, int>(nameof(StepNumber));

        /// <summary>
        /// Defaults to false, so a new step counts as incomplete until set.
        /// </summary>
        public static readonly StyledProperty<bool> IsCompleteProperty =
            AvaloniaProperty.Register<StepControl, bool>(nameof(IsComplete));

        /// <summary>
        /// Defaults to true, so a step is open unless told otherwise.
        /// </summary>
        public static readonly StyledProperty<bool> IsOpenProperty =
            AvaloniaProperty.Register<StepControl, bool>(nameof(IsOpen), true);

        public static readonly StyledProperty<string> HeaderProperty =
            AvaloniaProperty.Register<StepControl, string>(nameof(Header));

        public static readonly StyledProperty<string> HelpTextProperty =
            AvaloniaProperty.Register<StepControl, string>(nameof(HelpText));

        public static readonly StyledProperty<string> SelectionTextProperty =
            AvaloniaProperty.Register<StepControl, string>(nameof(SelectionText));

        /// <summary>
        /// Raised with the property-changed args as the EventArgs, so handlers can cast them to
        /// read the old and new values.
        /// </summary>
        public event EventHandler? OnCompleteChanged;

        public int StepNumber
        {
            get => GetValue(StepNumberProperty);
            set => SetValue(StepNumberProperty, value);
        }

        public bool IsComplete
        {
            get => GetValue(IsCompleteProperty);
            set => SetValue(IsCompleteProperty, value);
        }

        public bool IsOpen
        {
            get => GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public string Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public string HelpText
        {
            get => GetValue(HelpTextProperty);
            set => SetValue(HelpTextProperty, value);
        }

        public string SelectionText
        {
            get => GetValue(SelectionTextProperty);
            set => SetValue(SelectionTextProperty, value);
        }

        public StepControl()
        {
            this.InitializeComponent();
        }

        static StepControl()
        {
            // Registered once for the whole type, not per instance; the handler receives the
            // control whose value changed.
            IsCompleteProperty.Changed.AddClassHandler<StepControl>((sender, e) =>
                sender.OnIsCompleteChanged(e));
        }

        /// <summary>
        /// The null-conditional call makes a change with no subscribers a no-op.
        /// </summary>
        private void OnIsCompleteChanged(AvaloniaPropertyChangedEventArgs e) =>
            OnCompleteChanged?.Invoke(this, e);
    }
}
