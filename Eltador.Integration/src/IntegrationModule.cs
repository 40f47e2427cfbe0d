/*
 * Registers the integration modules, two of them only on Windows, plus a singleton startup
 * component that is left out of test environments. The startup component receives the license,
 * auth and account info providers and a logger. Its diagnostic routine gathers their statuses and
 * settings into one multi-line message, with settings serialized as indented JSON and enums
 * written by name. It then writes that message as a single information entry. Each provider
 * section sits in its own try block, so a failure in one is logged separately and the other
 * section is still added.
 */
using Autofac;
using Eltador.Core.Logging;
using Eltador.Integration.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Eltador.Integration;

public class IntegrationModule : Module
{
    protected override void Load( ContainerBuilder builder )
    {
        // This is a runtime check, so the two modules below are registered only when the process
        // runs on Windows.
        if( OperatingSystem.IsWindows() )
        {
            builder.RegisterModule<BuildingPerformance.BuildingPerformanceModule>();
            builder.RegisterModule<Chaos.Envision.EnvisionModule>();
        }
        
        builder.RegisterModule<Chaos.CloudCollaboration.CloudCollaborationModule>();
        builder.RegisterModule<Chaos.CloudIntegration.CloudIntegrationModule>();
        builder.RegisterModule<License.ChaosLicenseModule>();
        builder.RegisterModule<Chaos.CloudClient.CloudClientModule>();
        
        builder.RegisterModule<Chaos.Accounts.UlaModule>();

        // Autofac starts IStartable components when the container is built. Because of
        // IfNotTestEnvironment, a builder marked with MarkAsTestEnvironment never creates or
        // starts this component.
        builder.RegisterType<IntegrationStartup>().As<IStartable>().SingleInstance().IfNotTestEnvironment();
    }
}

partial class IntegrationStartup : IStartable
{
    private License.Services.ICgAuthInfoProvider   _cgAuthInfoProvider;
    private License.Utils.ILicenseServerInfoProvider _licenseServerInfoProvider;
    private Chaos.Accounts.Utils.IUlaInfoProvider    _ulaInfoProvider;
    private ILogger                                  _logger;

    public IntegrationStartup( License.Services.ICgAuthInfoProvider cgAuthInfoProvider, License.Utils.ILicenseServerInfoProvider licenseInfoProvider, Chaos.Accounts.Utils.IUlaInfoProvider ulaInfoProvider, ILogger logger )
    {
        _cgAuthInfoProvider        = cgAuthInfoProvider;
        _licenseServerInfoProvider = licenseInfoProvider;
        _ulaInfoProvider           = ulaInfoProvider;
        _logger                    = logger;
    }

    /// <summary>
    /// Logs some diagnostic info to aid in support scenarios.
    /// </summary>
    private async Task LogDiagnosticAsync()
    {
        // StringEnumConverter writes enum values as their names rather than numbers, which keeps
        // the settings dumps readable.
        var jsonSettings = new JsonSerializerSettings()
        {
            Formatting = Formatting.Indented,
            Converters = [ new StringEnumConverter() ]
        };
        
        var message = new System.Text.StringBuilder();
        
        message.AppendLine();
        message.AppendLine("- Begin Diagnostic Log -");

        try
        {
            // Initialization runs before any settings are read. If it throws, the catch below
            // skips the rest of this section, but lines already appended to the message stay in
            // it.
            await _licenseServerInfoProvider.EnsureInitializedAsync().ConfigureAwait( continueOnCapturedContext: false );

            message.AppendLine();
            // Shows both the Status property and the awaited GetStatusAsync result, separated by "
            // / ", so the two can be compared.
            message.AppendLine( $"CgAuth Status: {_cgAuthInfoProvider.Status} / {await _cgAuthInfoProvider.GetStatusAsync().ConfigureAwait( continueOnCapturedContext: false )}" );
            message.AppendLine( "CgAuth Settings: " );
            message.AppendLine( JsonConvert.SerializeObject( _cgAuthInfoProvider.Settings, jsonSettings ) );
            message.AppendLine( "LicenseServer Settings: " );
            message.AppendLine( JsonConvert.SerializeObject( _licenseServerInfoProvider.Settings, jsonSettings ) );
        }
        catch (Exception ex)
        {
            // The exception goes out as its own log entry, and the diagnostic message continues
            // with the ULA section.
            _logger.LogException( ex, "Error while logging CgAuth/LicenseServer config." );
        }

        try
        {
            message.AppendLine();
            message.AppendLine( $"Ula Status: {_ulaInfoProvider.Status}" );
            message.AppendLine( "Ula Settings: " );
            message.AppendLine( JsonConvert.SerializeObject( _ulaInfoProvider.Settings, jsonSettings ) );
        }
        catch (Exception ex)
        {
            _logger.LogException( ex, "Error while logging ULA config." );
        }

        message.AppendLine( "- End Diagnostic Log -" );

        // The message is logged even if both sections failed, in which case it holds little more
        // than the begin and end markers.
        _logger.LogInformation( message.ToString() );
    }
}
