/*
 * Holds the control's switches, an open count and the attachment list as bindable properties, each
 * set through SetProperty so bindings hear of a change only when the new value differs from the
 * stored one.
 */
using System.Collections.Generic;
using DorraRo.Helpers;
using DorraRo.Models;

namespace DorraRo.ViewModel.Controls
{
    /// <summary>
    /// The options of TrackAttachmentsControl and the files it attaches.
    /// </summary>
    public class TrackAttachmentsVM : BindableBase
    {
        private bool trackEmail;
        private bool addUnsubscribe;
        private bool addAddress;
        private bool createLead;
        private int numberOfOpens;
        private List<AttachFile> attachmentsNames = new List<AttachFile>();

        public bool TrackEmail { get => trackEmail; set => SetProperty(ref trackEmail, value); }
        public bool AddUnsubscribe { get => addUnsubscribe; set => SetProperty(ref addUnsubscribe, value); }
        public bool AddAddress { get => addAddress; set => SetProperty(ref addAddress, value); }
        public bool CreateLead { get => createLead; set => SetProperty(ref createLead, value); }
        public int NumberOfOpens { get => numberOfOpens; set => SetProperty(ref numberOfOpens, value); }
        /// <summary>
        /// Lists compare by reference here, so adding files to the current list raises no change;
        /// assigning a different list notifies bindings.
        /// </summary>
        public List<AttachFile> AttachmentsNames { get => attachmentsNames; set => SetProperty(ref attachmentsNames, value); }
    }
}
