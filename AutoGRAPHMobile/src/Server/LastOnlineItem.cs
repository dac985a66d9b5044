/*
 * Holds one entry as plain settable properties; Items holds entries of the same type, so entries
 * can nest.
 */
namespace AutoGRAPHMobile.Server
{
    public class LastOnlineItem
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public string imageName { get; set; }
        public string ImageColor { get; set; }

        public int definedBy { get; set; }

        public string Value { get; set; }

        public LastOnlineItem[] Items { get; set; }
    }
}
