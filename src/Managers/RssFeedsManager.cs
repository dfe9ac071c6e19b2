/*
 * Forwards every call to one of two injected services and adds no logic of its own. Article
 * fetching goes to the RSS service; URL and group work goes to the URL service, which keeps its
 * lists in the cache. No state is held besides the two references, so call order and caching rules
 * are those of the services.
 */
using NewsChannels.Managers.Interfaces;
using NewsChannels.Models;
using NewsChannels.Services.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NewsChannels.Managers
{
    public class RssFeedsManager : IRssFeedsManager
    {
        private readonly IRssUrlsService rssUrlsService;
        private readonly IRssService rssService;

        public RssFeedsManager(IRssUrlsService rssUrlsService, IRssService rssService)
        {
            this.rssUrlsService = rssUrlsService;
            this.rssService = rssService;
        }

        public async Task<bool> AddFeed(string url, string sectionName)
        {
            return await rssUrlsService.AddFeed(url, sectionName);
        }

        public IEnumerable<RssUrlModel> GetItems()
        {
            return rssUrlsService.GetsUrls();
        }

        public async Task<IEnumerable<RssModel>> SetFeeds(string url, string sectionName, bool hasNetworkAccess, bool fromLocal)
        {
            return await rssService.UpdateRssFeed(url, sectionName, hasNetworkAccess, fromLocal);
        }
        
        /// <summary>
        /// This also removes user-added groups, and nothing here restores them.
        /// </summary>
        public void ResetUrlsGroups()
        {
            rssUrlsService.ResetUrlsGroups();
        }

        public List<UrlFeedGroupModel> GetFeedGroups()
        {
            return rssUrlsService.GetFeedGroups();
        }

        public void UpdateGroup(string sectionName)
        {
            rssUrlsService.UpdateGroup(sectionName);
        }
    }
}
