/*
 * Holds one recipient row: the name, address and company, plus the checked, unsubscribed and shown
 * flags. Each setter hands its backing field and the new value to SetProperty of BindableBase.
 */
using DorraRo.Helpers;

namespace DorraRo.ViewModel
{
    /// <summary>
    /// One recipient row of the bulk email lists.
    /// </summary>
    public class EmailViewModel : BindableBase
    {
        private string name = "";
        private string email = "";
        private string companyName = "";
        private bool isChecked;
        private bool isUnsubscribed;
        /// <summary>
        /// A new row starts shown. The other flags start false, and the texts start empty rather
        /// than null.
        /// </summary>
        private bool visibility = true;

        public string Name { get => name; set => SetProperty(ref name, value); }
        public string Email { get => email; set => SetProperty(ref email, value); }
        public string CompanyName { get => companyName; set => SetProperty(ref companyName, value); }
        public bool IsChecked { get => isChecked; set => SetProperty(ref isChecked, value); }
        public bool IsUnsubscribed { get => isUnsubscribed; set => SetProperty(ref isUnsubscribed, value); }
        public bool Visibility { get => visibility; set => SetProperty(ref visibility, value); }
    }
}
