/*
 * Holds three strings: a title, an icon source and a target name.
 */
namespace NewsChannels.Models
{
    public class MasterPageItem
    {
        public string Title { get; set; }

        public string IconSource { get; set; }

        public string TargetName { get; set; }
    }
}
