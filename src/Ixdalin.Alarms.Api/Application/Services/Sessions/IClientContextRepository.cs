using System.Collections.Generic;

namespace Ixdalin.Alarms.Api.Application.Services.Sessions
{
    /// <summary>
    /// Abstraction repository used for <see cref="ClientContext"/> management.
    /// </summary>
    public interface IClientContextRepository
    {
        /// <summary>
        ///     Gives the <see cref="ClientContext"/> 
        /// </summary>
        /// <param name="connectionId">id of the connection to the client</param>
        /// <returns>client context associated with the id</returns>
        ClientContext GetContext(string connectionId);

        /// <summary>
        ///     Creates <see cref="ClientContext"/> for an incoming connection.
        /// </summary>
        /// <param name="connectionId">connectionId of the incoming connection</param>
        /// <param name="divisions">divisions of the client linked to id</param>
        /// <param name="categories">categories of the client linked to id</param>
        void CreateContext(string connectionId, IEnumerable<string> divisions, IEnumerable<string> categories);

        /// <summary>
        ///     Removes <see cref="ClientContext"/>
        /// </summary>
        /// <param name="connectionId">id of the client to be removed</param>
        void RemoveContext(string connectionId);

        /// <summary>
        ///     List of all active clients with ClientContext without group
        /// </summary>
        /// <value>
        ///     returns read only list of all clients
        /// </value>
        IReadOnlyList<string> Clients { get; }
    }
}
