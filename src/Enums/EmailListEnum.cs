namespace DorraRo.Enums
{
    /// <summary>
    /// Which CRM records the recipient picker lists.
    /// </summary>
    public enum EmailListEnum
    {
        Leads,
        Contacts
    }
}
