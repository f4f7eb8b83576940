/*
 * Writes a tab-separated message store to a temporary file and points SmsLib at it through
 * SMSLIB_STORE. It then reads two messages back through session, store, inbox and message handles.
 */
using System;
using System.IO;
using Xunit;

namespace InTextMan.Tests
{
    public class SmsLibTests
    {
        [Fact]
        public void ReadsAMessageFromTheStore()
        {
            string store = Path.GetTempFileName();
            // As the assertions read them, columns two to five hold the sender name, sender email,
            // text and delivery time. The last column lists kind:address:email recipients, and the
            // kind-2 entry is left out of the results.
            File.WriteAllText(store,
                "2\tBob\tbob@example.com\tHello\t132224078400000000\t2:cc:cc@example.com;1:to1:to1@example.com;1:to2:to2@example.com\n"
                + "2\t\tann@example.com\tHi\t0\t\n");
            Environment.SetEnvironmentVariable("SMSLIB_STORE", store);
            IntPtr session = SmsLib.OpenSession();
            IntPtr inbox = SmsLib.EnumMessageBox(SmsLib.CreateMsgStore(session), (int)SmsLib.MESSAGEBOX.INBOX);
            IntPtr bob = SmsLib.OpenMessage(inbox, 0);
            IntPtr ann = SmsLib.OpenMessage(inbox, 1);
            SmsLib.FILETIME deliveryTime = new SmsLib.FILETIME();
            SmsLib.GetDeliveryTime(bob, ref deliveryTime);

            Assert.Equal("Bob", SmsLib.GetSenderName(bob));
            // The sender address is the name column when it has text; with an empty name, as in
            // the second line, it falls back to the third column.
            Assert.Equal("Bob", SmsLib.GetSenderAddress(bob));
            Assert.Equal("ann@example.com", SmsLib.GetSenderAddress(ann));
            Assert.Equal("bob@example.com", SmsLib.GetSenderEmail(bob));
            Assert.Equal("Hello", SmsLib.GetMessageText(bob));
            Assert.Equal("2020-01-02 03:04", SmsLib.ConvertToString(deliveryTime));
            Assert.Equal(new[] { "to1" }, SmsLib.GetRecipientAddresses(bob).ToArray());
            Assert.Equal(new[] { "to1@example.com" }, SmsLib.GetRecipientEmails(bob).ToArray());
            Assert.Empty(SmsLib.GetRecipientAddresses(ann));

            SmsLib.CloseMessage(bob);
            SmsLib.CloseMessage(ann);
            SmsLib.EnumMessagesClose(inbox);
            SmsLib.CloseSession(session);
            File.Delete(store);
        }
    }
}
