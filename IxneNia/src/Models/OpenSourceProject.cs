/*
 * Plain data holder for one credited project. The constructor sets its title, author, URL,
 * description and license text, and every property stays writable afterwards.
 */
namespace IxneNia.Models
{
    public class OpenSourceProject
    {
        public OpenSourceProject(string title, string author, string url, string desc, string license)
        {
            Title = title;
            Author = author;
            URL = url;
            Description = desc;
            LicenseText = license;
        }

        public string Title { get; set; }
        public string Author { get; set; }
        public string URL { get; set; }
        public string Description { get; set; }
        public string LicenseText { get; set; }
    }
}
