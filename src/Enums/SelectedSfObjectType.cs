namespace DorraRo.Enums
{
    /// <summary>
    /// The kind of CRM record a column of FormLogToSalesForce holds, which decides the id the task
    /// is logged to.
    /// </summary>
    public enum SelectedSfObjectType
    {
        Lead,
        Contact,
        Account,
        Opportunity
    }
}
