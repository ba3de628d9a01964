// Stand-in for the maker's Ixdalin.MessageBroker library: a service's answer to ISendVersionCommand.
namespace Ixdalin.MessageBroker.Contracts.Facts.Versions
{
    public interface IVersionFact
    {
        string Id { get; }

        string Name { get; }

        string Description { get; }

        bool IsApi { get; }

        string Version { get; }

        string ProductVersion { get; }
    }
}
