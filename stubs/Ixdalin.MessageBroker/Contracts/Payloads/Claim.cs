// Stand-in for the maker's Ixdalin.MessageBroker library: a claim of the user a request is made for.
namespace Ixdalin.MessageBroker.Contracts.Payloads
{
    public class Claim
    {
        public Claim(string type, string value)
        {
            Type = type;
            Value = value;
        }

        public string Type { get; }

        public string Value { get; }
    }
}
