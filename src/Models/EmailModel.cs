/*
 * Plain data holders. The first is a recipient's name, address, company and unsubscribe state. The
 * second is an address and company pair with a line number and an error flag. The third pairs a
 * recipient with a message body.
 */
namespace DorraRo.Models
{
    public class EmailModel
    {
        public string   Name { get; set; }
        public string   Email { get; set; }
        public string   CompanyName { get; set; }
        public string   UnsubscribeLink { get; set; }
        public bool     IsUnsubscribed { get; set; }
    }
    public class CompanyNameAndEmailModel
    {
        public string Email { get; set; }
        public string CompanyName { get; set; }
        public int LineNumber { get; set; }
        public bool IsError { get; set; }
    }
    public class EmailItemModel
    {
        public EmailModel Info { get; set; }
        public string Body { get; set; }
    }
}
