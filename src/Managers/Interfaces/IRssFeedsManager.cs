/*
 * Contract through which callers fetch a feed's articles and read or change the cached lists of
 * feed URLs and groups; RssFeedsManager implements it.
 */
using NewsChannels.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NewsChannels.Managers.Interfaces
{
    public interface IRssFeedsManager
    {
        Task<IEnumerable<RssModel>> SetFeeds(string selectedUrl, string sectionName, bool hasNetworkAcess, bool fromLocal);

        IEnumerable<RssUrlModel> GetItems();

        Task<bool> AddFeed(string url, string sectionName);

        void ResetUrlsGroups();

        List<UrlFeedGroupModel> GetFeedGroups();

        void UpdateGroup(string sectionName);
    }
}
