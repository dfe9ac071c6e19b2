/*
 * A named, expandable group of feed URLs; RssUrlsService stores lists of these in the cache.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NewsChannels.Models
{
    public class UrlFeedGroupModel
    {
        public string GroupName { get; set; }

        public string LogoIcon { get; set; }

        public bool Expanded { get; set; }

       public List<RssUrlModel> RssUrlModels { get; set; }
    }
}
