/*
 * Starts the program only when the CApp trial check passes; otherwise it shows a message and
 * exits. On success it hooks incoming messages so each SMS opens its own FrmSMS with the sender's
 * details, then runs a message loop with no main form.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.PocketOutlook.MessageInterception;

namespace InTextMan
{
    static class Program
    {
        private const int TRIAL_DAYS = 30;
        private static MessageInterceptor m_interceptor;

        [MTAThread]
        static void Main()
        {
            CApp app = new CApp("InTextMan", "", Application.ProductVersion, 0);
            if (!app.VApp(TRIAL_DAYS))
            {
                MessageBox.Show("The trial period has ended.", "InTextMan");
                return;
            }
            StartInterceptor();
            // No form is passed, so closing a FrmSMS leaves the loop, and with it the interceptor,
            // running.
            Application.Run();
        }

        internal static void StartInterceptor()
        {
            m_interceptor = new MessageInterceptor(InterceptionAction.Notify);
            m_interceptor.MessageReceived += new MessageInterceptorEventHandler(m_interceptor_MessageReceived);
        }

        private static void m_interceptor_MessageReceived(object sender, MessageInterceptorEventArgs e)
        {
            // Each message gets a new form, so several messages can be shown at once.
            FrmSMS frmSMS = new FrmSMS();
            frmSMS.ShowSmsContact(e.Message as SmsMessage);
        }
    }
}
