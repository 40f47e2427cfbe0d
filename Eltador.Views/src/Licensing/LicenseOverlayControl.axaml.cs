/*
 * Shows a licensing notice over an Eltador window. LoadState logs a LicenseState and turns it into
 * a title, an error text and a list of action links, which the XAML binds to through Avalonia
 * properties. Each link pairs a routed command with its caption. The bindings for those commands
 * are built once in the constructor, added to the root EltadorWindow when the control is attached
 * and removed when it is detached. Most handlers open an external link through the shell executor
 * and mark the event handled, and the manage-license command is enabled only while the last loaded
 * state carries a license server URI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Eltador.AvaloniaTheme;
using Eltador.Cad;
using Chaos.Accounts.Services;
using Eltador.License.Services;
using Avalonia.Input;
using Avalonia.VisualTree;
using Eltador.Localization;
using LicensingText = Eltador.Localization.Licensing;

namespace Eltador.Views.Licensing;

public partial class LicenseOverlayControl : UserControl
{
	/// <summary>
	/// These static command instances are shared by the links built in LoadState and the bindings
	/// built in the constructor, so a link's command reaches the matching handler.
	/// </summary>
	public static readonly RoutedCommand PurchaseEltadorCommand = new RoutedCommand("PurchaseEltador", null);
	public static readonly RoutedCommand MyAccountCommand = new RoutedCommand("MyAccountCommand", null);
	public static readonly RoutedCommand ManageLicenseCommand = new RoutedCommand("ManageLicense", null);
	public static readonly RoutedCommand MyChaosLicensesEltadorCommand = new RoutedCommand("MyChaosLicensesEltador", null);
	public static readonly RoutedCommand DocumentationCommand = new RoutedCommand("Documentation", null);
	public static readonly RoutedCommand SignInCommand = new RoutedCommand("SignIn", null);
	public static readonly RoutedCommand ErrorDocs01Command = new RoutedCommand("ErrorDocs01", null);
	public static readonly RoutedCommand ErrorDocs02Command = new RoutedCommand("ErrorDocs02", null);
	public static readonly RoutedCommand ContactSupportCommand = new RoutedCommand("ContactSupport", null);

	/// <summary>
	/// This is a styled property, so it can be set by styles or bindings, unlike the three direct
	/// properties below, which only LoadState assigns through their private setters.
	/// </summary>
	public static readonly StyledProperty<bool> LargeLicenseNoticeProperty =
		AvaloniaProperty.Register<LicenseOverlayControl, bool>(nameof(LargeLicenseNotice));

	/// <summary>
	/// These direct properties are backed by plain fields, and SetAndRaise raises a change
	/// notification only when the new value differs from the stored one.
	/// </summary>
	public static readonly DirectProperty<LicenseOverlayControl, string> TitleProperty =
		AvaloniaProperty.RegisterDirect<LicenseOverlayControl, string>(nameof(Title), o => o.Title);

	public static readonly DirectProperty<LicenseOverlayControl, string> ErrorTextProperty =
		AvaloniaProperty.RegisterDirect<LicenseOverlayControl, string>(nameof(ErrorText), o => o.ErrorText);

	public static readonly DirectProperty<LicenseOverlayControl, IEnumerable<Link>> LinksProperty =
		AvaloniaProperty.RegisterDirect<LicenseOverlayControl, IEnumerable<Link>>(nameof(Links), o => o.Links);

	private readonly ShellExecutor _shellExecutor;
	private readonly IChaosAccountManager _chaosAccountManager;
	private readonly ILogger _logger;
	private readonly ICadEnvironment _cadEnvironment;
	private readonly CommandBinding[] _commandBindings;

	/// <summary>
	/// Holds the last state passed to LoadState so the manage-license handlers can read its
	/// LicenseServerUri.
	/// </summary>
	private LicenseState _currentState;
	private string _title;
	private string _errorText;
	private IEnumerable<Link> _links;

	/// <summary>
	/// The services come from the ambient AvaloniaContext, so that context must be set up before
	/// the control is constructed. The binding array is kept so the same instances can be added on
	/// attach and removed on detach.
	/// </summary>
	public LicenseOverlayControl()
	{
		InitializeComponent();
		AvaloniaContext.Current.Resolve(out _shellExecutor);
		AvaloniaContext.Current.Resolve(out _chaosAccountManager);
		AvaloniaContext.Current.Resolve(out _logger);
		AvaloniaContext.Current.Resolve(out _cadEnvironment);
		_commandBindings =
		[
			new CommandBinding(PurchaseEltadorCommand, Purchase_Executed),
			new CommandBinding(MyAccountCommand, MyAccount_Executed),
			new CommandBinding(ManageLicenseCommand, ManageLicense_Executed, ManageLicense_CanExecute),
			new CommandBinding(MyChaosLicensesEltadorCommand, MyChaosLicensesEltador_Executed),
			new CommandBinding(DocumentationCommand, Documentation_Executed),
			new CommandBinding(SignInCommand, SignIn_Executed),
			new CommandBinding(ErrorDocs01Command, ErrorDocs01_Executed),
			new CommandBinding(ErrorDocs02Command, ErrorDocs02_Executed),
			new CommandBinding(ContactSupportCommand, ContactSupport_Executed)
		];
	}

	/// <summary>
	/// The links' commands are bound on the window the overlay covers, so their handlers get that
	/// window as the sender.
	/// </summary>
	protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
	{
		base.OnAttachedToVisualTree(e);
		(e.Root as EltadorWindow)?.CommandBindings.AddRange(_commandBindings);
	}

	/// <summary>
	/// Removes exactly the instances added on attach. If the root is not an EltadorWindow, neither
	/// the add nor the remove takes place.
	/// </summary>
	protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
	{
		base.OnDetachedFromVisualTree(e);
		(e.Root as EltadorWindow)?.CommandBindings.RemoveAll(_commandBindings);
	}

	public bool LargeLicenseNotice
	{
		get => GetValue(LargeLicenseNoticeProperty);
		set => SetValue(LargeLicenseNoticeProperty, value);
	}

	public string Title
	{
		get => _title;
		private set => SetAndRaise(TitleProperty, ref _title, value);
	}

	public string ErrorText
	{
		get => _errorText;
		private set => SetAndRaise(ErrorTextProperty, ref _errorText, value);
	}

	public IEnumerable<Link> Links
	{
		get => _links;
		private set => SetAndRaise(LinksProperty, ref _links, value);
	}

	public void LoadState(LicenseState state)
	{
		// The error is logged both by name and as its numeric value through the int? cast.
		_logger.LogInformation($"""

			- License State -

			LicenseError: {state.LicenseError} {(int?)state.LicenseError}
			LicenseServerHost: {state.LicenseServerHost}
			LicenseServerLocal: {state.LicenseServerLocal}
			AccountState: {state.AccountState}
			SessionState: {state.SessionState}
			SessionChangeReason: {state.SessionChangeReason}

			""");

		// The state becomes the DataContext so the XAML can bind to its members directly.
		DataContext = _currentState = state;

		// && binds tighter than ||, so the generic title is used unless the error is
		// NamedLicenseAlreadyInUse or the session was terminated with a known reason. For example,
		// error NoFreeSeat with session Terminated and reason Conflict fails the first test, is
		// not AlreadyInUse, and gets the session-terminated title.
		Title = state == null || state.LicenseError != ChaosLicenseError.NamedLicenseAlreadyInUse &&
			(state.SessionState != ProductSessionState.Terminated ||
			 state.SessionChangeReason == null)
			? LicensingText.LicenseWindow_Chaos_LicenseNotice_Title
			: state.LicenseError == ChaosLicenseError.NamedLicenseAlreadyInUse
				? LicensingText.LicenseWindow_Chaos_NamedLicenseAlreadyInUse_Title
				: state.SessionChangeReason switch
				{
					ProductSessionChangeReason.RenewalFailed => LicensingText.LicenseWindow_Chaos_LicenseSessionExpired_Title,
					ProductSessionChangeReason.Conflict => LicensingText.LicenseWindow_Chaos_LicenseSessionTerminated_Title,
					_ => LicensingText.LicenseWindow_Chaos_LicenseNotice_Title
				};

		// The arms are tried in order, so an error-specific text wins over the terminated-session
		// check. The <= arm covers every error whose underlying value is not above SessionTimeout
		// and splits on whether the server is local. ConnectionRefused gets the no-server text
		// only when the server is local. A remote ConnectionRefused with session Terminated and
		// reason RenewalFailed falls through to the session-expired text.
		ErrorText = state == null
			? LicensingText.LicenseWindow_Chaos_InvalidLicense_Error
			: state.LicenseError switch
			{
				<= ChaosLicenseError.SessionTimeout => state.LicenseServerLocal
					? LicensingText.LicenseWindow_Chaos_NoLicenseServer_Error
					: LicensingText.LicenseWindow_Chaos_NoRemoteLicenseServer_Error,
				ChaosLicenseError.NoFreeSeat => LicensingText.LicenseWindow_NoFreeSeat_Error,
				ChaosLicenseError.NamedLicenseAlreadyInUse => LicensingText.LicenseWindow_Chaos_NamedLicenseAlreadyInUse_Error,
				ChaosLicenseError.NamedLicenseAvailable => LicensingText.LicenseWindow_Chaos_NamedLicenseAvailable_Error,
				ChaosLicenseError.NamedLicenseReserved => LicensingText.LicenseWindow_Chaos_NamedLicenseReservedHelpCenter_Error,
				ChaosLicenseError.NamedLicenseLicenseNameDoesntMatch => LicensingText.LicenseWindow_Chaos_NamedLicenseReservedHelpCenter_Error,
				ChaosLicenseError.SingleLicenseWrongUsername => LicensingText.LicenseWindow_Chaos_NamedLicenseReservedContactSupport_Error,
				ChaosLicenseError.SingleLicenseWrongAccount => LicensingText.LicenseWindow_Chaos_NamedLicenseAvailable_Error,
				ChaosLicenseError.ConnectionRefused when state.LicenseServerLocal =>
					LicensingText.LicenseWindow_Chaos_NoLicenseServer_Error,
				_ when state.SessionState == ProductSessionState.Terminated =>
					state.SessionChangeReason switch {
						ProductSessionChangeReason.Conflict =>
							LicensingText.LicenseWindow_Chaos_LicenseSessionTerminated_Error,
						ProductSessionChangeReason.RenewalFailed =>
							LicensingText.LicenseWindow_Chaos_LicenseSessionExpired_Error,
						_ => LicensingText.LicenseWindow_Chaos_InvalidLicense_Error
					},
				_ => LicensingText.LicenseWindow_Chaos_InvalidLicense_Error
			};

		// The links are rebuilt on each call. The MyChaosLicenses link reuses the Manage License
		// caption but raises a different command, and both help-center links share one caption
		// while opening different pages.
		var signInLink = new Link(SignInCommand, Localization.Authentication.Login_Button);
		var documentationLink = new Link(DocumentationCommand, LicensingText.LicenseWindow_Chaos_Documentation_Button);
		var manageLicenseLink = new Link(ManageLicenseCommand, LicensingText.LicenseWindow_Chaos_ManageLicense_Button);
		var myChaosLicenseEltadorlink =
			new Link(
				MyChaosLicensesEltadorCommand,
				LicensingText.LicenseWindow_Chaos_ManageLicense_Button);
		var myAccountLink = new Link(MyAccountCommand, LicensingText.LicenseWindow_Chaos_MyAccount_Button);
		var purchaseLink = new Link(PurchaseEltadorCommand, LicensingText.LicenseWindow_Purchase_Button);
		var errorDocs01Link = new Link(ErrorDocs01Command, Miscellaneous.HelpCenter_Text);
		var errorDocs02Link = new Link(ErrorDocs02Command, Miscellaneous.HelpCenter_Text);
		var supportLink = new Link(ContactSupportCommand, Miscellaneous.EltadorSupport_Text);

		// The arms follow the same order as the error text. ConnectionRefused always gets sign-in
		// and documentation, whether or not the server is local. A null LicenseError matches
		// neither a relational nor a constant pattern, so it gets the default account, purchase
		// and manage links.
		Links = state?.LicenseError switch
		{
			<= ChaosLicenseError.SessionTimeout => [signInLink, documentationLink],
			ChaosLicenseError.NamedLicenseAlreadyInUse => [myChaosLicenseEltadorlink],
			ChaosLicenseError.NamedLicenseAvailable => [signInLink],
			ChaosLicenseError.NamedLicenseReserved => [errorDocs01Link],
			ChaosLicenseError.NamedLicenseLicenseNameDoesntMatch => [errorDocs02Link],
			ChaosLicenseError.SingleLicenseWrongUsername => [supportLink],
			ChaosLicenseError.SingleLicenseWrongAccount => [signInLink],
			ChaosLicenseError.ConnectionRefused => [signInLink, documentationLink],
			_ => [myAccountLink, purchaseLink, manageLicenseLink]
		};
	}

	/// <summary>
	/// Walks each visual child's descendants in tree order and gives tab focus to the first
	/// focusable input element, so keyboard focus starts inside the overlay. If none is focusable,
	/// nothing is focused.
	/// </summary>
	protected override void OnLoaded(RoutedEventArgs e)
	{
		base.OnLoaded(e);

		 VisualChildren.SelectMany(
			visualChild => visualChild.GetVisualDescendants()
				.OfType<IInputElement>()
				.Where(inputElement => inputElement.Focusable))
			.FirstOrDefault()?.Focus(NavigationMethod.Tab);
	}

	/// <summary>
	/// The store link is built for the host CAD reported by the CAD environment.
	/// </summary>
	private void Purchase_Executed(object sender, ExecutedRoutedEventArgs e)
	{
		try
		{
			_shellExecutor.Execute(ExternalLinks.EltadorStoreLicensingOverlay(_cadEnvironment.HostCad));
		}
		catch (Exception ex)
		{
			// The cast holds because these bindings are only added to an EltadorWindow, which is
			// then the sender.
			var window = (EltadorWindow)sender;
			// The message box is not awaited, so the event is marked handled while the box is
			// still open.
			_ = MessageBox.ShowAsync(window, window.Title, ex.Message, footer => footer.WithOkButton());
		}

		e.Handled = true;
	}

	private void MyAccount_Executed(object sender, ExecutedRoutedEventArgs e)
	{
		_shellExecutor.Execute(ExternalLinks.MyChaosAccount);

		e.Handled = true;
	}

	private void ManageLicense_Executed(object sender, ExecutedRoutedEventArgs e)
	{
		try
		{
			// Uses the URI from the most recent LoadState. ManageLicense_CanExecute keeps the
			// command disabled while that URI is null or empty.
			_shellExecutor.Execute(_currentState?.LicenseServerUri);
		}
		catch (Exception ex)
		{
			var window = (EltadorWindow)sender;
			_ = MessageBox.ShowAsync(window, window.Title, ex.Message, footer => footer.WithOkButton());
		}

		e.Handled = true;
	}

	private void MyChaosLicensesEltador_Executed(object sender, ExecutedRoutedEventArgs e)
	{
		_shellExecutor.Execute(ExternalLinks.MyChaosLicensesEltador);

		e.Handled = true;
	}

	/// <summary>
	/// Until LoadState supplies a state with a non-empty LicenseServerUri, the manage-license
	/// command reports that it cannot run.
	/// </summary>
	private void ManageLicense_CanExecute(object sender, CanExecuteRoutedEventArgs e)
	{
		e.CanExecute = !string.IsNullOrEmpty(_currentState?.LicenseServerUri);

		e.Handled = true;
	}

	/// <summary>
	/// Being async void, this handler catches login failures and logs them, so they do not escape
	/// the event dispatch.
	/// </summary>
	private async void SignIn_Executed(object sender, ExecutedRoutedEventArgs e)
	{
		try
		{
			await _chaosAccountManager.LoginAsync();
		}
		catch (Exception ex)
		{
			_logger.LogException(ex, "Chaos SSO login error");
		}
	}

	private void Documentation_Executed(object sender, ExecutedRoutedEventArgs e)
	{
		_shellExecutor.Execute(ExternalLinks.DocsChaosLicensing);

		e.Handled = true;
	}

	/// <summary>
	/// Raised only from the link shown for NamedLicenseReserved.
	/// </summary>
	private void ErrorDocs01_Executed(object sender, ExecutedRoutedEventArgs e)
	{
		_shellExecutor.Execute(ExternalLinks.LicensingOverlayLicenseError1006);

		e.Handled = true;
	}

	/// <summary>
	/// Raised only from the link shown for NamedLicenseLicenseNameDoesntMatch.
	/// </summary>
	private void ErrorDocs02_Executed(object sender, ExecutedRoutedEventArgs e)
	{
		_shellExecutor.Execute(ExternalLinks.LicensingOverlayLicenseError1007);

		e.Handled = true;
	}

	/// <summary>
	/// Raised only from the link shown for SingleLicenseWrongUsername.
	/// </summary>
	private void ContactSupport_Executed(object sender, ExecutedRoutedEventArgs e)
	{
		_shellExecutor.Execute(ExternalLinks.LicensingOverlayContactSupport);

		e.Handled = true;
	}

	/// <summary>
	/// An immutable pair of command and caption. Content is typed as object, so a caption can be
	/// any value the template can display.
	/// </summary>
	public class Link
	{
		public Link(RoutedCommand command, object content)
		{
			Command = command;
			Content = content;
		}

		public RoutedCommand Command { get; }

		public object Content { get; }
	}
}
