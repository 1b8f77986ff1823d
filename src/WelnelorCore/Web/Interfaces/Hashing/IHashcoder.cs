namespace DorraRo.WelnelorCore.Web.Interfaces.Hashing
{
    public interface IHashcoder
    {
        /// <summary>
        /// The key header's value for the current hour.
        /// </summary>
        string Compute();
    }
}
