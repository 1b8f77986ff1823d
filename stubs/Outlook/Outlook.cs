// Plain stand-in of Outlook's object model (Microsoft.Office.Interop.Outlook), not Outlook itself:
// an in-memory mail store with one account whose root folder holds Inbox and Sent Items, so the
// add-in can run outside Outlook. Only the members the add-in and its example host call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0 }

    public enum OlDefaultFolders { olFolderSentMail = 5, olFolderInbox = 6 }

    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }

    public delegate void ApplicationEvents_ItemSendEventHandler(object Item, ref bool Cancel);

    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public class Application
    {
        private Inspector _inspector;
        private readonly Explorer _explorer = new Explorer();

        public Application(string accountAddress)
        {
            Session = new NameSpace(this, accountAddress);
        }

        public NameSpace Session { get; }

        /// <summary>Raised by MailItem.Send before the mail leaves; setting Cancel keeps it.</summary>
        public event ApplicationEvents_ItemSendEventHandler ItemSend;

        public NameSpace GetNamespace(string type) => Session;

        /// <summary>
        /// CreateItem ignores its argument and always gives a MailItem bound to this Application,
        /// where Outlook creates an item of the requested type.
        /// </summary>
        public object CreateItem(OlItemType type) => new MailItem(this);

        public Inspector ActiveInspector() => _inspector;

        public Explorer ActiveExplorer() => _explorer;

        internal void Show(MailItem item) => _inspector = new Inspector(item);

        internal void Close(MailItem item)
        {
            if (_inspector?.CurrentItem == item) _inspector = null;
        }

        internal bool RaiseItemSend(MailItem item)
        {
            bool cancel = false;
            ItemSend?.Invoke(item, ref cancel);
            return !cancel;
        }
    }

    public class NameSpace
    {
        private readonly Application _app;
        private readonly Folder _inbox;
        private readonly Folder _sent;

        internal NameSpace(Application app, string accountAddress)
        {
            _app = app;
            Accounts = new Accounts(new Account(accountAddress));
            var root = new Folder("Outlook Data File");
            _inbox = root.Folders.Add("Inbox");
            _sent = root.Folders.Add("Sent Items");
            DefaultStore = new Store(root);
        }

        public Accounts Accounts { get; }

        public Store DefaultStore { get; }

        /// <summary>
        /// Any folder other than Sent Mail gives Inbox in this stub, whereas Outlook gives the
        /// requested default folder, such as Drafts or Outbox.
        /// </summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders folder) =>
            folder == OlDefaultFolders.olFolderSentMail ? _sent : _inbox;

        /// <summary>Finds an item of the store by its EntryID; an unknown id throws as Outlook does.</summary>
        public object GetItemFromID(string EntryIDItem, object EntryIDStore)
        {
            var item = DefaultStore.Root.AllItems().FirstOrDefault(m => m.EntryID == EntryIDItem);
            if (item == null)
                throw new COMException("The operation failed. An object could not be found.");
            return item;
        }

        internal MailItem Deliver(MailItem item)
        {
            item.Sent = true;
            item.SentOn = DateTime.Now;
            var account = item.SendUsingAccount ?? Accounts.First();
            item.SenderEmailAddress = account.SmtpAddress;
            item.SenderName = account.DisplayName;
            item.EntryID = Guid.NewGuid().ToString("N").ToUpperInvariant();
            _sent.Items.Add(item);
            return item;
        }
    }

    public class Accounts : IEnumerable
    {
        private readonly List<Account> _accounts;

        internal Accounts(params Account[] accounts) { _accounts = accounts.ToList(); }

        public int Count => _accounts.Count;

        public IEnumerator GetEnumerator() => _accounts.GetEnumerator();

        internal Account First() => _accounts[0];
    }

    public class Account
    {
        internal Account(string address)
        {
            DisplayName = address;
            SmtpAddress = address;
        }

        /// <summary>
        /// Always the SMTP address here; in Outlook an account's display name is set separately and
        /// can differ from it.
        /// </summary>
        public string DisplayName { get; }

        public string SmtpAddress { get; }
    }

    public class Store
    {
        internal Store(Folder root) { Root = root; }

        internal Folder Root { get; }

        public MAPIFolder GetRootFolder() => Root;
    }

    public class MAPIFolder
    {
        internal MAPIFolder(string name)
        {
            Name = name;
            Items = new Items();
            Folders = new Folders();
        }

        public string Name { get; }

        public Items Items { get; }

        public Folders Folders { get; }

        internal IEnumerable<MailItem> AllItems() =>
            Items.Cast<MailItem>().Concat(Folders.Cast<Folder>().SelectMany(f => f.AllItems()));
    }

    public class Folder : MAPIFolder
    {
        internal Folder(string name) : base(name) { }
    }

    public class Folders : IEnumerable
    {
        private readonly List<Folder> _folders = new List<Folder>();

        public int Count => _folders.Count;

        public Folder Add(string Name)
        {
            var folder = new Folder(Name);
            _folders.Add(folder);
            return folder;
        }

        public IEnumerator GetEnumerator() => _folders.GetEnumerator();
    }

    public class Items : IEnumerable
    {
        private readonly List<object> _items = new List<object>();

        /// <summary>Raised when an item lands in the folder, e.g. a sent mail in Sent Items.</summary>
        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        public int Count => _items.Count;

        public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();

        internal void Add(object item)
        {
            _items.Add(item);
            ItemAdd?.Invoke(item);
        }
    }

    public class Inspector
    {
        internal Inspector(object item) { CurrentItem = item; }

        public object CurrentItem { get; }
    }

    public class Explorer
    {
        public Selection Selection { get; } = new Selection();
    }

    /// <summary>The items selected in the explorer; indexed from 1 as in Outlook.</summary>
    public class Selection : IEnumerable
    {
        private readonly List<object> _items = new List<object>();

        public int Count => _items.Count;

        public object this[object Index] => _items[Convert.ToInt32(Index) - 1];

        public void Clear() => _items.Clear();

        public void Add(object item) => _items.Add(item);

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class MailItem
    {
        private readonly Application _app;

        internal MailItem(Application app)
        {
            _app = app;
            Attachments = new Attachments();
            PropertyAccessor = new PropertyAccessor();
            SenderEmailType = "SMTP";
        }

        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        /// <summary>The entries of To, CC and BCC; one written "Name &lt;address&gt;" has that address.</summary>
        public Recipients Recipients => new Recipients(string.Join(";", To, CC, BCC));
        public string Subject { get; set; }
        public string Body { get; set; }
        public string HTMLBody { get; set; }
        public Attachments Attachments { get; }
        public PropertyAccessor PropertyAccessor { get; }
        public Account SendUsingAccount { get; set; }
        public string SenderEmailAddress { get; set; }
        public string SenderEmailType { get; set; }
        public string SenderName { get; set; }
        public AddressEntry Sender => new AddressEntry(SenderEmailAddress);
        public DateTime ReceivedTime { get; set; } = DateTime.Now;
        public DateTime SentOn { get; internal set; }
        public bool Sent { get; internal set; }
        public string EntryID { get; internal set; }

        /// <summary>
        /// Modal is ignored and no window appears; the item only becomes the CurrentItem of
        /// ActiveInspector, whereas Outlook opens an inspector window.
        /// </summary>
        public void Display(object Modal = null) => _app.Show(this);

        public void Close(OlInspectorClose SaveMode) => _app.Close(this);

        /// <summary>Raises ItemSend; unless it is cancelled the mail goes into Sent Items.</summary>
        public void Send()
        {
            if (Sent || !_app.RaiseItemSend(this))
                return;
            _app.Close(this);
            _app.Session.Deliver(this);
        }
    }

    public class Recipients : IEnumerable
    {
        private readonly List<Recipient> _recipients;

        internal Recipients(string entries)
        {
            _recipients = entries.Split(';').Select(e => e.Trim()).Where(e => e.Length > 0).Select(e => new Recipient(e)).ToList();
        }

        public int Count => _recipients.Count;

        public IEnumerator GetEnumerator() => _recipients.GetEnumerator();
    }

    public class Recipient
    {
        internal Recipient(string entry)
        {
            int open = entry.LastIndexOf('<');
            Address = open >= 0 && entry.EndsWith(">") ? entry.Substring(open + 1, entry.Length - open - 2).Trim() : entry;
        }

        public string Address { get; }
    }

    public class AddressEntry
    {
        internal AddressEntry(string address) { Address = address; }

        public string Address { get; }

        /// <summary>
        /// Always gives an ExchangeUser with the sender address, unlike Outlook, which gives null
        /// when the entry is not an Exchange user.
        /// </summary>
        public ExchangeUser GetExchangeUser() => new ExchangeUser { PrimarySmtpAddress = Address };
    }

    public class ExchangeUser
    {
        public string PrimarySmtpAddress { get; internal set; }
    }

    public class Attachments : IEnumerable
    {
        private readonly List<Attachment> _attachments = new List<Attachment>();

        public int Count => _attachments.Count;

        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            // Only a file path works as Source here; Outlook also accepts an Outlook item, which
            // throws InvalidCastException in this stub, and Type and Position are ignored.
            var path = (string)Source;
            var attachment = new Attachment(path, DisplayName as string ?? System.IO.Path.GetFileName(path));
            _attachments.Add(attachment);
            return attachment;
        }

        public IEnumerator GetEnumerator() => _attachments.GetEnumerator();
    }

    public class Attachment
    {
        internal Attachment(string path, string fileName)
        {
            PathName = path;
            FileName = fileName;
            PropertyAccessor = new PropertyAccessor();
        }

        public string FileName { get; }

        public string PathName { get; }

        public PropertyAccessor PropertyAccessor { get; }
    }

    /// <summary>Keeps MAPI properties per item by schema name; reading an unset one throws as Outlook does.</summary>
    public class PropertyAccessor
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object GetProperty(string SchemaName)
        {
            if (!_values.TryGetValue(SchemaName, out var value))
                throw new COMException($"The property \"{SchemaName}\" is unknown or cannot be found.");
            return value;
        }

        public void SetProperty(string SchemaName, object Value) => _values[SchemaName] = Value;
    }
}
