using Ixdalin.MessageBroker.Contracts.Payloads;
using System.Threading.Tasks;

namespace Ixdalin.Alarms.Api.Application.Services.Events
{
    /// <summary>
    ///     Interface to be implemented by event handlers handling particular event types.
    /// </summary>
    public interface IEventHandler
    {
        /// <summary>
        ///     Handles incoming event.
        /// </summary>
        /// <param name="amsEvent">Event to be handled.</param>
        /// <returns>Task of completing incoming event handling.</returns>
        Task HandleEventAsync(AmsEvent amsEvent);
    }
}
