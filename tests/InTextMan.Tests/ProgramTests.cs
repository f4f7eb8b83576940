/*
 * Starts the built program in its own mono process to see the trial refusal. It also calls
 * StartInterceptor in this process and delivers a message to see a FrmSMS open.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.PocketOutlook.MessageInterception;
using Xunit;

namespace InTextMan.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void TheStartTellsThatTheTrialHasEndedAndExits()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InTextMan.exe");
            using (Process program = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false }))
            {
                Stopwatch waited = Stopwatch.StartNew();
                bool told = false;
                while (!told && !program.HasExited && waited.ElapsedMilliseconds < 20000)
                {
                    System.Threading.Thread.Sleep(100);
                    // Asks KillWindow to close a window titled InTextMan, the trial message box's
                    // title; polling stops on success, process exit, or after 20 s.
                    told = SmsLib.KillWindow(null, "InTextMan");
                }
                Assert.True(told);
                Assert.True(program.WaitForExit(10000));
            }
        }

        [Fact]
        public void AnIncomingSmsOpensFrmSMS()
        {
            Program.StartInterceptor();

            MessageInterceptor.Deliver(new SmsMessage { From = new Recipient("Bob", "+44 20 1234 5678") });

            FrmSMS[] forms = Application.OpenForms.OfType<FrmSMS>().ToArray();
            Assert.Contains(forms, form => FrmSMSTests.Find(form, "lblName").Text == "SMS from Bob");
            // Closes the opened forms so they do not stay in Application.OpenForms for other
            // tests.
            foreach (FrmSMS form in forms)
            {
                form.Close();
            }
        }
    }
}
