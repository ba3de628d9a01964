// Stand-in for the maker's Ixdalin.Ace hosting library: the API's name and its sign-in authority.
using System;

namespace Ixdalin.Ace.Hosting.Configuration
{
    public class ApiOptions
    {
        public string AuthorityUrl { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public void SetDefaultOptions(HttpServerConfiguration httpServerConfiguration, string name, string displayName)
        {
            if (httpServerConfiguration == null)
            {
                throw new ArgumentNullException(nameof(httpServerConfiguration));
            }

            if (string.IsNullOrEmpty(Name))
            {
                Name = name;
            }

            if (string.IsNullOrEmpty(DisplayName))
            {
                DisplayName = displayName;
            }
        }
    }
}
