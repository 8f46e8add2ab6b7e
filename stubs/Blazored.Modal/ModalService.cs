// Stands in for IModalService, its implementation and the service registration of the Blazored.Modal library.
using Blazored.Modal;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Blazored.Modal.Services
{
    /// <summary>
    /// Offers only two Show overloads, both with a title; the Blazored.Modal interface also has
    /// overloads without a title, options or parameters, and ones that take a component Type.
    /// </summary>
    public interface IModalService
    {
        IModalReference Show<T>(string title, ModalOptions options) where T : IComponent;

        IModalReference Show<T>(string title, ModalParameters parameters, ModalOptions options) where T : IComponent;
    }

    /// <summary>Keeps the open dialogs, in opening order, for <see cref="BlazoredModalHost"/>.</summary>
    internal class ModalService : IModalService
    {
        internal List<BlazoredModalInstance> Open { get; } = new();

        internal event Action Changed;

        public IModalReference Show<T>(string title, ModalOptions options) where T : IComponent
            => Show<T>(title, new ModalParameters(), options);

        public IModalReference Show<T>(string title, ModalParameters parameters, ModalOptions options) where T : IComponent
        {
            var modal = new BlazoredModalInstance(this, typeof(T), title, parameters, options);
            Open.Add(modal);
            Changed?.Invoke();
            return modal;
        }

        internal void Remove(BlazoredModalInstance modal)
        {
            Open.Remove(modal);
            Changed?.Invoke();
        }
    }
}

namespace Blazored.Modal
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>Registers <see cref="Services.IModalService"/>; place one <see cref="BlazoredModalHost"/> in the app.</summary>
        public static IServiceCollection AddBlazoredModal(this IServiceCollection services)
        {
            services.AddScoped<Services.ModalService>();
            services.AddScoped<Services.IModalService>(provider => provider.GetRequiredService<Services.ModalService>());
            return services;
        }
    }
}
