/*
 * Plain data holder pairing an external id with a name.
 */
namespace DorraRo
{
    public class ViewRequest
    {
        public string extId { get; set; }
        public string name { get; set; }
    }
}
