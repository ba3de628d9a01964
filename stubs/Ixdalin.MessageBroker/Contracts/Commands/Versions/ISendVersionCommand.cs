// Stand-in for the maker's Ixdalin.MessageBroker library: asks every service to publish its version.
namespace Ixdalin.MessageBroker.Contracts.Commands.Versions
{
    public interface ISendVersionCommand
    {
    }
}
