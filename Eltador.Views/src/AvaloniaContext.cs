/*
 * Keeps a per-thread stack of Autofac component contexts so that code running during a resolve can
 * reach the resolve in progress through Current. The module seeds the stack with the root scope
 * when the container is built. Scope-selection middleware then pushes a context for each Visual or
 * IContextConsumer being resolved and pops it when that request completes. Resolving a Window also
 * moves the request into a new child lifetime scope that holds per-window registrations. That
 * scope is stored on the window and disposed when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using Autofac.Core.Registration;
using Autofac.Core.Resolving;
using Autofac.Core.Resolving.Pipeline;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Views.Licensing;

namespace Eltador.Views;

[SuppressMessage("Maintainability", "CA1508:Avoid dead conditional code",
    Justification = "https://github.com/dotnet/roslyn-analyzers/issues/4739")]
public static partial class AvaloniaContext
{
    /// <summary>
    /// A component context that can also start child lifetime scopes, whether it wraps the root
    /// scope or a resolve in progress.
    /// </summary>
    public interface ILifetimeFactoryComponentContext : IComponentContext
    {
        ILifetimeScope BeginLifetimeScope(object tag);
        ILifetimeScope BeginLifetimeScope(object tag, Action<ContainerBuilder> configurationAction);
    }

    /// <summary>
    /// Returns the innermost context on the UI thread's stack. It must be read on the UI thread,
    /// and it throws if the module's build callback never ran on this thread.
    /// </summary>
    public static ILifetimeFactoryComponentContext Current
    {
        get
        {
            Dispatcher.UIThread.VerifyAccess();

            // A count of 1 means only the root entry is present, so anything resolved through it
            // lives in the global scope until the container is disposed; design mode is exempt
            // from the warning.
            if (ContextStack.Count == 1 && !Design.IsDesignMode)
            {
                const string WARN = "AvaloniaContext.Current was accessed outside the context of an Avalonia " +
                                    "Visual resolve operation. The global lifetime scope was used. This may " +
                                    "cause memory leaks.";
                _logger!.Value.LogWarning(WARN);
            }
            return ContextStack.Peek() ?? throw new ApplicationException("Root context was popped off the stack.");
        }
    }

    /// <summary>
    /// Each thread has its own stack, but only the thread that built the container gets one through
    /// the build callback.
    /// </summary>
    private static readonly ThreadLocal<Stack<ILifetimeFactoryComponentContext>> ThreadLocalStacks = new();
    /// <summary>
    /// Null until the build callback runs; Lazy defers creating the logger until the first warning.
    /// </summary>
    private static Lazy<ILogger>? _logger;

    public class Module : global::Autofac.Module
    {
        [SuppressMessage("Style", "ExplicitDisposalOfDiContainerIsNotRequired", Justification = "False positive")]
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterServiceMiddlewareSource(new AvaloniaWindowLifetimeScope());
            builder.RegisterBuildCallback(scope =>
            {
                // A new stack replaces any earlier one on this thread, so building another
                // container resets the root entry.
                ThreadLocalStacks.Value = new Stack<ILifetimeFactoryComponentContext>();
                ThreadLocalStacks.Value.Push(new AvaloniaComponentContext(scope));
                _logger = scope.Resolve<Lazy<ILogger>>(new TypedParameter(typeof(string), "AvaloniaContext"));
            });
            ContextDataTemplate.Register(builder);
            ContextControlTemplate.Register(builder);
            ContextItemsPanelTemplate.Register(builder);
            ContextTemplate.Register(builder);
        }
    }

    /// <summary>
    /// Throws on any thread where the build callback did not create a stack.
    /// </summary>
    private static Stack<ILifetimeFactoryComponentContext> ContextStack =>
        ThreadLocalStacks.Value ?? throw new InvalidOperationException(
            "AvaloniaContext.Module has not been loaded on the current thread.");

    [DebuggerNonUserCode]
    private class AvaloniaWindowLifetimeScope: IServiceMiddlewareSource
    {
        /// <summary>
        /// Owns a window's lifetime scope; the finalizer disposes the scope synchronously if
        /// DisposeAsync was never called.
        /// </summary>
        private class LifetimeScopeContainer: CriticalFinalizerObject, IAsyncDisposable
        {
            private readonly ISharingLifetimeScope _scope;
            public LifetimeScopeContainer(ISharingLifetimeScope scope) => _scope = scope;

            ~LifetimeScopeContainer() => _scope.Dispose();

            public async ValueTask DisposeAsync()
            {
                // Suppressing the finalizer first stops the scope from being disposed a second
                // time later.
                GC.SuppressFinalize(this);
                // WindowLicense is registered only for windows that carry
                // LicenseRequiredAttribute; those hold a keep-alive scope from IShutdownManager
                // while their scope disposes asynchronously, and all other windows dispose
                // synchronously.
                if (Autofac.ResolutionExtensions.IsRegistered<WindowLicense>(_scope))
                {
                    using var blockScope = Autofac.ResolutionExtensions.Resolve<IShutdownManager>(_scope)
                        .BeginKeepAliveScope("AvaloniaContext");
                    await _scope.DisposeAsync().ConfigureAwait(false);
                }
                else _scope.Dispose();
            }
        }

        /// <summary>
        /// Attached to each Window resolved through the container, so its scope can be found again
        /// on close.
        /// </summary>
        private static readonly AttachedProperty<LifetimeScopeContainer?> LifetimeScopeProperty;

        static AvaloniaWindowLifetimeScope()
        {
            LifetimeScopeProperty = AvaloniaProperty.RegisterAttached<Window, LifetimeScopeContainer?>(
                "LifetimeScope", typeof(AvaloniaWindowLifetimeScope));

            // A class handler runs for every Window; windows that have no stored container are
            // skipped by the null-conditional call.
            Window.WindowClosedEvent.AddClassHandler<Window>(
                (w, _) => w.GetValue(LifetimeScopeProperty)?.DisposeAsync(),
                RoutingStrategies.Direct | RoutingStrategies.Bubble);
        }

        /// <summary>
        /// Added for every service at the start of ScopeSelection, so it runs before the scope for
        /// the request is chosen.
        /// </summary>
        public void ProvideMiddleware(Service service, IComponentRegistryServices availableServices,
            IResolvePipelineBuilder pipelineBuilder) =>
            pipelineBuilder.Use(PipelinePhase.ScopeSelection, MiddlewareInsertionMode.StartOfPhase,
                OnSelectScope);

        private static void OnSelectScope(ResolveRequestContext context,
            Action<ResolveRequestContext> continuePipeline)
        {
            if (context.Service is TypedService typedService)
            {
                if (typedService.ServiceType.IsAssignableTo<Window>())
                {
                    // The child scope is tagged with the service description, and its
                    // registrations apply to this window and everything resolved inside it.
                    context.ChangeScope((ISharingLifetimeScope)context.ActivationScope
                        .BeginLifetimeScope(context.Service.Description, builder =>
                        {
                            // Registrations per window lifetime scope
                            var licenseRequired = typedService.ServiceType
                                .GetCustomAttribute<LicenseRequiredAttribute>();

                            // Without the attribute no license is registered; with it,
                            // ManualRegistration chooses between the auto and the manual license
                            // types.
                            if (licenseRequired is {ManualRegistration: false})
                                builder
                                    .RegisterType<AutoWindowLicense>()
                                    .AsSelf()
                                    .As<Licensing.WindowLicense>()
                                    .As<IWindowLicense>()
                                    .SingleInstance();
                            else if (licenseRequired is {ManualRegistration: true})
                                builder
                                    .RegisterType<ManualWindowLicense>()
                                    .AsSelf()
                                    .As<Licensing.WindowLicense>()
                                    .As<IWindowLicense>()
                                    .SingleInstance();

                            // context.Instance stays null until the window is constructed, so
                            // resolving IStorageProvider directly in the window constructor
                            // throws.
                            builder.Register<IStorageProvider>(c =>
                                ((Window?) context.Instance)?.StorageProvider ??
                                throw new InvalidOperationException(
                                    "Storage provider is not yet available. Use a Func<IStorageProvider> or Lazy<IStorageProvider> to defer resolve until after the window is fully constructed."));
                        }));
                }

                // A Window is also a Visual, and ChangeScope has already run, so the context
                // pushed for a window wraps a request whose activation scope is the new window
                // scope.
                if (typedService.ServiceType.IsAssignableTo<Visual>() ||
                    typedService.ServiceType.IsAssignableTo<IContextConsumer>())
                {
                    // The stack is thread-local, so pushing from another thread would touch a
                    // different stack or throw.
                    Dispatcher.UIThread.VerifyAccess();
                    ContextStack.Push(new AvaloniaComponentContext(context));
                    // The matching pop happens in OnRequestCompleting; nested resolves complete
                    // first, which keeps the pushes and pops in last-in, first-out order.
                    context.RequestCompleting += OnRequestCompleting;
                }
            }

            continuePipeline(context);
        }

        private static void OnRequestCompleting(object? sender, ResolveRequestCompletingEventArgs e)
        {
            // Removes the entry pushed for this request in OnSelectScope.
            ContextStack.Pop();
            // NewInstanceActivated is checked so that an instance reused from a shared scope does
            // not get a second scope container.
            if (e.RequestContext.NewInstanceActivated && e.RequestContext.Instance is Window window)
                window.SetValue(LifetimeScopeProperty,
                    new LifetimeScopeContainer(e.RequestContext.ActivationScope));

            // Only auto-registered licenses are bound to the window here; with a manual license
            // the caller does the registration.
            if (e.RequestContext.NewInstanceActivated && e.RequestContext.Instance is EltadorWindow eltadorWindow)
            {
                var licenseRequired = eltadorWindow.GetType().GetCustomAttribute<LicenseRequiredAttribute>();

                if (licenseRequired is {ManualRegistration: false})
                    e.RequestContext.ActivationScope.Resolve<AutoWindowLicense>()
                        .RegisterWindow(eltadorWindow);
            }
        }
    }

    /// <summary>
    /// Forwards resolves to the wrapped root scope or request context; child scopes start from the
    /// root scope or from the request's activation scope, and any other kind of context throws.
    /// </summary>
    [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling")]
    private class AvaloniaComponentContext(IComponentContext inner) : ILifetimeFactoryComponentContext
    {
        public IComponentRegistry ComponentRegistry => inner.ComponentRegistry;

        public object ResolveComponent(in ResolveRequest request) => inner.ResolveComponent(in request);

        public ILifetimeScope BeginLifetimeScope(object tag) =>
            inner switch
            {
                ILifetimeScope scope => scope.BeginLifetimeScope(tag),
                ResolveRequestContext context => context.ActivationScope.BeginLifetimeScope(tag),
                _ => throw new NotImplementedException("Cannot create lifetime scope from this context.")
            };

        public ILifetimeScope BeginLifetimeScope(object tag, Action<ContainerBuilder> configurationAction) =>
            inner switch
            {
                ILifetimeScope scope => scope.BeginLifetimeScope(tag, configurationAction),
                ResolveRequestContext context => context.ActivationScope.BeginLifetimeScope(tag, configurationAction),
                _ => throw new NotImplementedException("Cannot create lifetime scope from this context.")
            };
    }
}
