namespace DorraRo.Enums
{
    /// <summary>
    /// The kind of CRM record FormAccountSearch lists and picks.
    /// </summary>
    public enum AccountItemTypes
    {
        Account,
        Lead,
        Contact,
        Opportunity
    }
}
