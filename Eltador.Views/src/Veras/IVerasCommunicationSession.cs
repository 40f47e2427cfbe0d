/*
 * A disposable two-way session with a Veras web view: events surface requests for app
 * registration, authentication, images and images with layers, while async methods start Veras,
 * send messages, answer those requests, cancel an image and report errors.
 */
using System;
using System.Threading.Tasks;

namespace Eltador.Views.Veras
{
    public interface IVerasCommunicationSession : IDisposable
    {
        event EventHandler RegisterAppRequested;

        event EventHandler AuthenticationRequested;

        event EventHandler<VerasImageRequestEventArgs> ImageRequested;

        event EventHandler<VerasImageRequestEventArgs> ImageWithLayersRequested;

        Task StartVerasAsync();

        Task SendMessageAsync(VerasMessage message);

        Task RegisterAppAsync(VerasRegisterAppRequest registerAppRequest);

        Task UpdateAuthenticationAsync(VerasAuthenticationRequest authenticationRequest);

        Task UpdateImageAsync(VerasUpdateImageRequest updateImageRequest);

        Task CancelImageAsync();

        Task NotifyErrorAsync(string errorMessage);
    }
}
