// Stand-in for the maker's Ixdalin.Ace hosting library: well-known paths.
using System;
using System.IO;

namespace Ixdalin.Ace.Hosting.Constants
{
    public static class PathConstants
    {
        /// <summary>The "logs" folder under the application's base directory.</summary>
        public static readonly string LogPath = Path.Combine(AppContext.BaseDirectory, "logs");
    }
}
