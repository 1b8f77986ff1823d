/*
 * Bindable account entry with a name and an email, both starting as empty strings and stored
 * through BindableBase.SetProperty.
 */
using DorraRo.Helpers;
namespace DorraRo.Models
{
    public class Account : BindableBase
    { 
        private string name = "";
        private string email = "";

        public string Name { get => name; set => SetProperty(ref name, value); }
        public string Email { get => email; set => SetProperty(ref email, value); }
    }
}
