// Stand-in for Microsoft.WindowsMobile.PocketOutlook, the phone's contact and messaging library,
// which is not here: only the members that InTextMan calls, and what a test needs to put data in.
namespace Microsoft.WindowsMobile.PocketOutlook
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    public class Recipient
    {
        public Recipient(string name, string address)
        {
            this.Name = name;
            this.Address = address;
        }

        public string Name { get; private set; }

        public string Address { get; private set; }
    }

    public abstract class Message
    {
    }

    public class SmsMessage : Message
    {
        public Recipient From { get; set; }
    }

    public class Contact
    {
        public string MobileTelephoneNumber { get; set; } = "";

        public Image Picture { get; set; }
    }

    public class ContactFolder
    {
        private readonly List<Contact> items = new List<Contact>();

        public List<Contact> Items
        {
            get { return this.items; }
        }
    }

    /// <summary>
    /// Every session shares the one contact store, as every session on the phone does.
    /// </summary>
    public class OutlookSession : IDisposable
    {
        private static readonly ContactFolder contacts = new ContactFolder();

        public ContactFolder Contacts
        {
            get { return contacts; }
        }

        public void Dispose()
        {
        }
    }
}
