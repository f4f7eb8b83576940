/*
 * Tests FrmSMS.ShowSmsContact against a seeded contact store. A contact whose mobile number
 * matches the sender supplies the shown number and picture; otherwise the form shows the sender's
 * address and its embedded NewMessage.jpg picture. Every OutlookSession shares one contact store,
 * so Show replaces its contents before each form is built.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsMobile.PocketOutlook;
using Xunit;

namespace InTextMan.Tests
{
    public class FrmSMSTests
    {
        /// <summary>
        /// Searches child controls at every depth, and [0] throws when no control has that name, so
        /// a renamed control fails the test rather than passing silently.
        /// </summary>
        internal static Control Find(Form form, string name)
        {
            return form.Controls.Find(name, true)[0];
        }

        private static FrmSMS Show(string senderAddress, params Contact[] contacts)
        {
            using (OutlookSession session = new OutlookSession())
            {
                // The store is shared by every session and every test, so contacts from an earlier
                // test would still be there to match without this.
                session.Contacts.Items.Clear();
                session.Contacts.Items.AddRange(contacts);
            }
            FrmSMS form = new FrmSMS();
            form.ShowSmsContact(new SmsMessage { From = new Recipient("Bob", senderAddress) });
            return form;
        }

        private static Size StockPictureSize()
        {
            using (Bitmap stock = new Bitmap(typeof(FrmSMS).Assembly.GetManifestResourceStream("InTextMan.Resource.NewMessage.jpg")))
            {
                return stock.Size;
            }
        }

        [Fact]
        public void ShowsTheMatchingContactsNumberAndPictureScaledToFit()
        {
            // The contact's number and the sender address are written differently but are expected
            // to match, so the test pins that matching is not plain string equality.
            Contact contact = new Contact { MobileTelephoneNumber = "020 1234 5678", Picture = new Bitmap(100, 50) };
            using (FrmSMS form = Show("+44 20 1234 5678", contact))
            {
                Assert.Equal("SMS from Bob", Find(form, "lblName").Text);
                Assert.Equal("020 1234 5678", Find(form, "lblProperty").Text);
                PictureBox picture = (PictureBox)Find(form, "picContact");
                Assert.Same(contact.Picture, picture.Image);
                // A 100 by 50 picture, twice as wide as high, is expected in a 239 by 119 box,
                // half of 239 rounded down to 119, so the box keeps the picture's shape.
                Assert.Equal(new Size(239, 119), picture.Size);
            }
        }

        [Fact]
        public void WithoutAMatchShowsTheSenderAddressAndTheStockPicture()
        {
            Contact other = new Contact { MobileTelephoneNumber = "020 7654 3210", Picture = new Bitmap(100, 50) };
            using (FrmSMS form = Show("+44 20 1234 5678", other))
            {
                Assert.Equal("+44 20 1234 5678", Find(form, "lblProperty").Text);
                Assert.Equal(StockPictureSize(), ((PictureBox)Find(form, "picContact")).Image.Size);
            }
        }

        [Fact]
        public void AContactWithoutAMobileNumberIsSkipped()
        {
            Contact noNumber = new Contact { Picture = new Bitmap(100, 50) };
            using (FrmSMS form = Show("Alice", noNumber))
            {
                Assert.Equal("Alice", Find(form, "lblProperty").Text);
                Assert.Equal(StockPictureSize(), ((PictureBox)Find(form, "picContact")).Image.Size);
            }
        }

        [Theory]
        [InlineData("New Text Message")]
        [InlineData("New Text Messages")]
        public void ClosesThePhonesNewTextMessageWindow(string title)
        {
            Form phoneWindow = new Form { Text = title };
            phoneWindow.Show();
            using (FrmSMS form = Show("+44 20 1234 5678"))
            {
                Stopwatch waited = Stopwatch.StartNew();
                // Pumps messages every 20 ms for at most 5 s so a close aimed at the phone window
                // gets processed; a form closed after Show is disposed.
                while (!phoneWindow.IsDisposed && waited.ElapsedMilliseconds < 5000)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Assert.True(phoneWindow.IsDisposed);
            }
        }
    }
}
