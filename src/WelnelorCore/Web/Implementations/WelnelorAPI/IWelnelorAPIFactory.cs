/*
 * Creates one shared WelnelorAPI on the first GetAPI call and returns that same instance on every
 * later call.
 */
using DorraRo.WelnelorCore.Web.Interfaces.WelnelorAPI;

namespace DorraRo.WelnelorCore.Web.Implementations.WelnelorAPI
{
    public class IWelnelorAPIFactory
    {
        private static IWelnelorAPI _instance;
        public static IWelnelorAPI GetAPI()
        {
            if (_instance == null) _instance = new WelnelorAPI();
            return _instance;
        }
    }
}
