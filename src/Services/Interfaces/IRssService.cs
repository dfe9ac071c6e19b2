/*
 * Contract for getting one section's articles, given whether the network is available and whether
 * to read locally.
 */
using NewsChannels.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NewsChannels.Services.Interfaces
{
    public interface IRssService
    {
        Task<IEnumerable<RssModel>> UpdateRssFeed(string url, string sectionName, bool hasNetworkAccess, bool fromLocal);
    }
}
