/*
 * Bindable description of an attached file, holding a display name, a size and a path. Each starts
 * empty or zero and is stored through the base class's SetProperty.
 */
using DorraRo.Helpers;

namespace DorraRo.Models
{
    public class AttachFile : BindableBase
    {
      private string name = "";
      private int size = 0;
      private string path = "";

      public string Name { get => name; set => SetProperty(ref name, value); }
      public int Size { get => size; set => SetProperty(ref size, value); }
      public string Path { get => path; set => SetProperty(ref path, value); }
    }
}
