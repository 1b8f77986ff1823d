using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DorraRo.Helpers;
using DorraRo.WelnelorCore.Web.Implementations.WelnelorAPI;

namespace DorraRo.ViewModel.EmailTemplates
{
    /// <summary>
    /// The user's templates for EmailTemplatesWindow, whose grid shows them filtered by the search
    /// text.
    /// </summary>
    public class EmailTemplatesWindowViewModel : BindableBase
    {
        private ObservableCollection<Template> templates = new ObservableCollection<Template>();
        private int pageSize;

        /// <summary>
        /// Replaced as a whole, so that the grid's MultiBinding filters it again.
        /// </summary>
        public ObservableCollection<Template> Templates { get => templates; set => SetProperty(ref templates, value); }
        public int PageSize { get => pageSize; set => SetProperty(ref pageSize, value); }

        /// <summary>
        /// Loads the templates from the service. A failed request throws with the service's
        /// error and leaves the list as it was.
        /// </summary>
        public async Task FillTemplates()
        {
            var result = await IWelnelorAPIFactory.GetAPI().GetWelnelorTemplate();
            if (!result.IsSuccess)
                throw new InvalidOperationException(result.Errors.FirstOrDefault());
            Templates = new ObservableCollection<Template>(await result.Result());
        }
    }
}
