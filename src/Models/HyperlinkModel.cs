/*
 * Bindable link that pairs a Uri, exposed as the property UrI, with display text that starts
 * empty.
 */
using System;
using DorraRo.Helpers;
namespace DorraRo.Models
{
    public class HyperlinkModel : BindableBase
    {
        private Uri uri;
        public Uri UrI { get => uri; set => SetProperty(ref uri, value); }

        private string text = "";
        public string Text { get => text; set => SetProperty(ref text, value); }
  }
}
