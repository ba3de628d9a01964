// Stand-in for the maker's Ixdalin.MessageBroker library: the RabbitMQ connection settings (configuration section "MessageBrokerSettings").
using System;

namespace Ixdalin.MessageBroker.Integration.Options
{
    public class MessageBrokerSettings
    {
        public string Host { get; set; }

        public string VirtualHost { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public void ValidateOptions()
        {
            if (string.IsNullOrWhiteSpace(Host))
            {
                throw new InvalidOperationException($"{nameof(MessageBrokerSettings)}:{nameof(Host)} is not configured.");
            }
        }
    }
}
