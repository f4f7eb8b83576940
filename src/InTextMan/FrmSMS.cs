/*
 * Shows a Windows Mobile form announcing an incoming SMS. ShowSmsContact puts the sender's name
 * and address on the labels and searches the Outlook contacts for a mobile number that ends in the
 * same seven digits. It shows that contact's picture, or an embedded image, scaled to fit the
 * panel. After the form appears, a 500 ms timer calls SmsLib.KillWindow with two window titles and
 * keeps retrying until one call returns true.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Microsoft.WindowsMobile.PocketOutlook;
using System.Reflection;
using System.IO;
using System.Drawing;

namespace InTextMan
{
    public class FrmSMS : Form
    {
        private System.ComponentModel.IContainer components = null;
        private MainMenu mainMenu1;
        private MenuItem menuOk;
        private Label lblProperty;
        private Label lblName;
        private Panel pnlPicture;
        private PictureBox picContact;
        private Timer m_timer;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSMS));
            this.mainMenu1 = new MainMenu();
            this.menuOk = new MenuItem();
            this.lblProperty = new Label();
            this.lblName = new Label();
            this.pnlPicture = new Panel();
            this.picContact = new PictureBox();
            this.pnlPicture.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuOk);
            // 
            // menuOk
            // 
            this.menuOk.Text = "Ok";
            this.menuOk.Click += new EventHandler(this.menuOk_Click);
            // 
            // lblProperty
            // 
            this.lblProperty.BackColor = SystemColors.ControlDarkDark;
            this.lblProperty.Font = new Font("Times New Roman", 12F, FontStyle.Bold);
            this.lblProperty.ForeColor = SystemColors.ControlLightLight;
            this.lblProperty.Location = new Point(5, 25);
            this.lblProperty.Name = "lblProperty";
            this.lblProperty.Size = new Size(231, 23);
            this.lblProperty.Text = "Property";
            this.lblProperty.TextAlign = ContentAlignment.TopCenter;
            // 
            // lblName
            // 
            this.lblName.BackColor = SystemColors.ControlDarkDark;
            this.lblName.Font = new Font("Times New Roman", 14F, FontStyle.Bold);
            this.lblName.ForeColor = SystemColors.ControlLightLight;
            this.lblName.Location = new Point(5, 2);
            this.lblName.Name = "lblName";
            this.lblName.Size = new Size(231, 23);
            this.lblName.Text = "Caller";
            this.lblName.TextAlign = ContentAlignment.TopCenter;
            // 
            // pnlPicture
            // 
            this.pnlPicture.BackColor = SystemColors.ControlDarkDark;
            this.pnlPicture.Controls.Add(this.picContact);
            this.pnlPicture.Location = new Point(1, 72);
            this.pnlPicture.Name = "pnlPicture";
            this.pnlPicture.Size = new Size(239, 193);
            // 
            // picContact
            // 
            this.picContact.BackColor = SystemColors.ControlDarkDark;
            this.picContact.Image = ((Image)(resources.GetObject("picContact.Image")));
            this.picContact.Location = new Point(59, 43);
            this.picContact.Name = "picContact";
            this.picContact.Size = new Size(121, 95);
            this.picContact.SizeMode = PictureBoxSizeMode.StretchImage;
            // 
            // FrmSMS
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = SystemColors.ControlDarkDark;
            this.ClientSize = new Size(240, 268);
            this.Controls.Add(this.pnlPicture);
            this.Controls.Add(this.lblProperty);
            this.Controls.Add(this.lblName);
            this.Menu = this.mainMenu1;
            this.Name = "FrmSMS";
            this.Text = "New SMS";
            this.pnlPicture.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public FrmSMS()
        {
            InitializeComponent();
        }

        private void menuOk_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        public void ShowSmsContact(SmsMessage newMessage)
        {
            Image image = null;
            if (newMessage != null)
            {
                this.lblName.Text = "SMS from " + newMessage.From.Name;
                this.lblProperty.Text = newMessage.From.Address;

                // The sender's address is used as the phone number. If a contact matches, its own
                // mobile number replaces the raw address on the label.
                Contact contact = this.GetContact(newMessage.From.Address);
                if (contact != null)
                {
                    image = contact.Picture;
                    this.lblProperty.Text = contact.MobileTelephoneNumber;
                }
            }
            // Falls back to the embedded image when there is no message, no matching contact, or a
            // matching contact without a picture.
            if (image == null)
            {
                image = this.LoadResourceImage("NewMessage.jpg");
            }
            this.ShowPicture(image);
            this.Refresh();
            this.Show();
            this.StartTimer();
        }

        private System.Drawing.Image LoadResourceImage(string imageName)
        {
            Type type = this.GetType();
            Assembly thisAssm = type.Assembly;

            // To get the image, first you get a Stream
            string resourcePath = type.Namespace + ".Resource." + imageName;
            Stream stream = thisAssm.GetManifestResourceStream(resourcePath);

            // then a GDI.NET Bitmap
            Bitmap bitmap = new Bitmap(stream);
            stream.Close();

            // then a copy that holds its own pixels, so the temporary can be released
            Image image = new Bitmap(bitmap);
            bitmap.Dispose();
            return image;
        }

        private Contact GetContact(string mobileTelephoneNumber)
        {
            Contact result = null;
            using (OutlookSession session = new OutlookSession())
            {
                foreach (Contact contact in session.Contacts.Items)
                {
                    // Contacts with an empty mobile number are skipped. Otherwise they would
                    // normalize to "" and match any sender address that contains no digits.
                    if ((contact.MobileTelephoneNumber.Length > 0)
                        && this.PhoneNumbersMatch(contact.MobileTelephoneNumber, mobileTelephoneNumber))
                    {
                        result = contact;
                        break;
                    }
                }
            }
            return result;
        }

        private bool PhoneNumbersMatch(string s1, string s2)
        {
            string x1 = NormalizePhoneNumber(s1);
            string x2 = NormalizePhoneNumber(s2);
            // Compares only the last seven digits, so country and area prefixes are ignored. For
            // example, "+1 (425) 555-0123" becomes "14255550123" and then "5550123". Numbers
            // shorter than seven digits are compared whole.
            return (x1.Substring(Math.Max(0, x1.Length - 7))
                == x2.Substring(Math.Max(0, x2.Length - 7)));
        }

        /// <summary>
        /// Keeps only ASCII digits, dropping spaces, dashes, parentheses and '+'.
        /// </summary>
        private static string NormalizePhoneNumber(string s)
        {
            StringBuilder storage = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if ((s[i] >= '0') && (s[i] <= '9'))
                {
                    storage.Append(s[i]);
                }
            }
            return storage.ToString();
        }

        private void ShowPicture(Image image)
        {
            if (image == null)
            {
                image = this.LoadResourceImage("CellPhoneRinging.jpg");
            }
            Rectangle stage = this.pnlPicture.ClientRectangle;
            Point center = new Point();
            center.X = (stage.Right - stage.Left) / 2;
            center.Y = (stage.Bottom - stage.Top) / 2;
            double stageHeight = stage.Height;
            double stageWidth = stage.Width;
            double imageHeight = image.Height;
            double imageWidth = image.Width;
            // The scale is the smaller of the height and width ratios, so the image fits inside
            // the panel and keeps its aspect ratio. For a 239x193 panel and a 100x50 image, the
            // ratios are 3.86 and 2.39, so 2.39 gives a 239x119 picture at left 0 and top
            // 96-59=37.
            double multiplier = stageHeight / imageHeight;
            if ((stageWidth / imageWidth) < multiplier)
            {
                multiplier = stageWidth / imageWidth;
            }
            Size size = new Size();
            size.Height = (int)(imageHeight * multiplier);
            size.Width = (int)(imageWidth * multiplier);
            // The stage rectangle is reused only to hold the scaled size for the centering
            // arithmetic below.
            stage.Size = size;
            int left = center.X - (stage.Width / 2);
            int top = center.Y - (stage.Height / 2);
            this.picContact.Size = size;
            this.picContact.Top = top;
            this.picContact.Left = left;
            this.picContact.Image = image;
        }

        private void StartTimer()
        {
            // Repeated calls while a timer is running do nothing, so only one timer polls at a
            // time.
            if (this.m_timer != null)
            {
                return;
            }
            this.m_timer = new Timer();
            this.m_timer.Enabled = false;
            this.m_timer.Interval = 500;
            this.m_timer.Tick += new EventHandler(this.m_timer_Tick);
            this.m_timer.Enabled = true;
        }

        private void m_timer_Tick(object sender, EventArgs e)
        {
            // The timer is disabled first, so no tick fires during the window calls. It is
            // re-enabled only if both titles fail. Once it stays disabled, it is disposed and
            // cleared, which lets a later StartTimer create a new one.
            this.m_timer.Enabled = false;
            if (!SmsLib.KillWindow(null, "New Text Message")
                && !SmsLib.KillWindow(null, "New Text Messages"))
            {
                this.m_timer.Enabled = true;
            }
            if (!this.m_timer.Enabled)
            {
                this.m_timer.Dispose();
                this.m_timer = null;
            }
        }
    }
}
