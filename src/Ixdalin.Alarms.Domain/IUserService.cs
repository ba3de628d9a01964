/*
 * Abstraction that supplies a User and a UserContext.
 */
using Ixdalin.MessageBroker.Contracts.Payloads;

namespace Ixdalin.Alarms.Domain
{
    public interface IUserService
    {
        User GetUser();

        UserContext UserContext { get; }
    }
}
