/*
 * Holds four settable string properties for one lead; each is null until assigned.
 */
namespace Obsalin
{
    public class Lead
    {
        public string Url { get; set; }
        public string Title { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
    }
}
