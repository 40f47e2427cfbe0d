using System;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using Autofac;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Styling;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Eltador.ViewModels.Feedback;

namespace Eltador.Views;

public partial class FeedbackWindow: DialogWindow
{
	public static RoutedCommand SendCommand { get; } = new(
		"Send",
		new Avalonia.Input.KeyGesture(Avalonia.Input.Key.Return, Avalonia.Input.KeyModifiers.Control));

	private readonly Cad.ICadEnvironment _cadEnvironment;
	private readonly ShellExecutor _shellExecutor;
	private readonly ValidationContext _validationContext;

	public FeedbackViewModel ViewModel { get; }

	public string DocsCategoryEltadorFeedback
	{
		get => ExternalLinks.DocsCategoryEltadorFeedback(_cadEnvironment.HostCad);
	}

	/// <summary>
	/// The error flag makes any direct call from code fail to compile, while XAML tooling can still
	/// use the parameterless constructor.
	/// </summary>
	[System.Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", true)]
	public FeedbackWindow()
	{
		AvaloniaContext.Current.Resolve(out _cadEnvironment);
		AvaloniaContext.Current.Resolve(out _shellExecutor);
		DataContext = ViewModel = AvaloniaContext.Current.Resolve<FeedbackViewModel>();
		// The context is built once around the view model and reused for every send attempt.
		_validationContext = new(ViewModel);
		this.InitializeComponent();
		this.InstallHyperlinkButtonUriNavigation();
	}

	private static ControlTheme CreateHeaderedFieldTheme()
	{
		var theme = new ControlTheme(typeof(HeaderedContentControl));
		theme.Setters.Add(new Setter(
			TemplatedControl.TemplateProperty,
			new FuncControlTemplate<HeaderedContentControl>((_, scope) =>
			{
				var panel = new StackPanel();
				var requiredStyle = new Style(x => x
					.OfType<HeaderedContentControl>()
					.Class("Required")
					.Descendant()
					.OfType<Run>()
					.Name("RequiredSuffix"));
				requiredStyle.Setters.Add(new Setter(Run.TextProperty, "*"));
				panel.Styles.Add(requiredStyle);

				var header = new Heading2();
				var headerRun = new Run();
				headerRun[!Run.TextProperty] = new TemplateBinding(HeaderedContentControl.HeaderProperty);
				header.Inlines!.Add(headerRun);
				var requiredSuffix = new Run { Name = "RequiredSuffix" };
				scope.Register("RequiredSuffix", requiredSuffix);
				header.Inlines.Add(requiredSuffix);
				panel.Children.Add(header);

				var presenter = new ContentPresenter();
				presenter[!ContentPresenter.ContentProperty] = new TemplateBinding(ContentControl.ContentProperty);
				panel.Children.Add(presenter);

				return panel;
			})));
		return theme;
	}

	private void OnFieldLostFocus(object? sender, RoutedEventArgs e)
	{
		// Fields are marked only while the window is active, so focus leaving because another
		// window came up does not show errors early.
		if (IsActive && e.Source is TextBox t)
		{
			MarkEdited(t);
		}
	}

	private void OnSaveButtonGotFocus(object? sender, Avalonia.Input.GotFocusEventArgs e)
	{
		// things are a little weird with the design layout vis-a-vis the validation logic in that
		//   the error text isn't placed in a position agnostic part of the overall visual tree.
		//   (in one way or another, it is dependent upon a TextBox for the first segment of its
		//   visual path.)  We could hack the design layout to enable ALL the text boxes so that
		//   the error congregation can show up without accessing to the Save button, but that
		//   would be ugly for end users.  So simply manually mark the fields as edited when they
		//   press Save. i.e. If they're trying to save without the mouse, they want it to be
		//   revalidated.  That'll trigger the errors explicitly.
		MarkEdited(UserNameTextBox);
		MarkEdited(EmailTextBox);
		MarkEdited(SubjectTextBox);
	}

	private static void MarkEdited(TextBox textBox)
	{
		// Adding a class that is already present has no effect, so marking a field twice is
		// harmless.
		textBox.Classes.Add("Edited");
	}

	private static void HighlightErrors(TextBox textBox)
	{
		if (DataValidationErrors.GetHasErrors(textBox))
		{
			// Removing the class before re-adding it lets the flash restart on every failed send;
			// adding an already-present class alone would change nothing.
			textBox.Classes.Remove("Flash");
			textBox.Classes.Add("Flash");
		}
	}

	protected override void OnLoaded(RoutedEventArgs e)
	{
		base.OnLoaded(e);

		// Focus goes to the first empty required field in layout order; when all three are filled
		// the window itself takes focus.
		if (string.IsNullOrEmpty(ViewModel.Name))
		{
			UserNameTextBox.Focus();
		}
		else if (string.IsNullOrEmpty(ViewModel.Email))
		{
			EmailTextBox.Focus();
		}
		else if (string.IsNullOrEmpty(ViewModel.Subject))
		{
			SubjectTextBox.Focus();
		}
		else
		{
			Focus();
		}
	}

	private void Send_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
	{
		e.CanExecute = ModalOperation.GetModalOperation(this) is null;
	}

	private async void Send_Executed(object? sender, ExecutedRoutedEventArgs e)
	{
		// The last argument validates every property, not just [Required] ones, so format checks
		// such as e-mail also apply; on failure every field with an error flashes and nothing is
		// sent.
		if (!Validator.TryValidateObject(ViewModel, _validationContext, null, true))
		{
			HighlightErrors(UserNameTextBox);
			HighlightErrors(EmailTextBox);
			HighlightErrors(SubjectTextBox);
			return;
		}
		
		// Setting a modal operation makes Send_CanExecute return false, so the Ctrl+Return
		// shortcut and Save button cannot start a second send while this one runs.
		ModalOperation.SetModalOperation(
			this,
			new ModalOperation(
				Localization.Feedback.Feedback_Sending_Text,
				new ProgressBar { IsIndeterminate = true },
				null));
		
		try
		{
			try
			{
				InputGrid.IsEnabled = false;
				await ViewModel.SendFeedbackAsync();
				
				SuccessMessage.IsVisible = true;
				SaveButton.IsVisible = false;
				CloseButton.IsVisible = true;
			}
			catch
			{
				var ft = new FlowingText
					{
						BaseText = Localization.Feedback.Feedback_SendError_Body,
						TextWrapping = Avalonia.Media.TextWrapping.Wrap,
						MaxWidth = 400,
					};
				ft.Items.Add(new InlineUIContainer(new AvaloniaTheme.HyperlinkButton
					{
						Content = Localization.Miscellaneous.EltadorSupport_Text,
						NavigateUri = new(ExternalLinks.FeedbackHelpCenter),
					}));
				// The link sits inside a message box rather than the window's own tree, so
				// navigation has to be installed on this text separately.
				ft.InstallHyperlinkButtonUriNavigation(null, _shellExecutor);

				await MessageBox.ShowAsync(
					this,
					Localization.Feedback.Feedback_SendError_Title,
					ft,
					b => b.WithOkButton());

				// The inputs are re-enabled only on failure, so the user can correct the fields
				// and retry; after success they stay disabled and only Close remains.
				InputGrid.IsEnabled = true;
			}
		}
		finally
		{
			// Runs after both success and failure, so the progress overlay never outlives the send
			// and Send can execute again.
			ModalOperation.ClearModalOperation(this, null);
		}
	}

	private void CloseButton_Click(object? sender, RoutedEventArgs e)
	{
		Close();
	}
}
