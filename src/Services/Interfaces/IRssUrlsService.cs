/*
 * Contract for the stored feed URLs and groups; RssUrlsService backs it with a key-value cache,
 * and RssFeedsManager forwards to it.
 */
using NewsChannels.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NewsChannels.Services.Interfaces
{
    public interface IRssUrlsService
    {
        IEnumerable<RssUrlModel> GetsUrls();

        Task<bool> AddFeed(string url, string sectionName);

        List<UrlFeedGroupModel> GetFeedGroups();

        void ResetUrlsGroups();

        void UpdateGroup(string sectionName);
    }
}
