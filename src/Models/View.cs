/*
 * Bindable item with a Name and an ExtID string, both starting empty and stored through
 * SetProperty.
 */
using DorraRo.Helpers;

namespace DorraRo.Models
{
    public class View : BindableBase
    {
      private string name = "";
      private string extID = "";

      public string Name { get => name; set => SetProperty(ref name, value); }
      public string ExtID { get => extID; set => SetProperty(ref extID, value); }
    }
}
