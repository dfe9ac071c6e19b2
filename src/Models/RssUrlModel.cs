/*
 * Describes one feed URL in a list; IsNotAdded starts true and ItemsCount starts at zero.
 */
namespace NewsChannels.Models
{
    public class RssUrlModel
    {
        public string Url { get; set; }

        public string SectionName { get; set; }

        public string ImagePath { get; set; }

        public bool IsNotAdded { get; set; } = true;

        public int ItemsCount { get; set; } = 0;
    }
}
