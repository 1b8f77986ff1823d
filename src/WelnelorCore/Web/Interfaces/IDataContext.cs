namespace DorraRo.WelnelorCore.Web.Interfaces
{
    public interface IDataContext
    {
        /// <summary>
        /// The value of a URL placeholder, given by its name without braces; null when unset.
        /// </summary>
        string ValueOf(string placeholder);
    }
}
