/*
 * Wraps the native smslib.dll message-store and SMS API for managed code through P/Invoke, and
 * adds helpers that read strings out of it. Handles are opaque IntPtr values that chain together:
 * a session yields a message store, a store yields folder and message enumerators, an enumerator
 * plus an index opens a message, and a message yields a recipient list, with close calls declared
 * for these. The string helpers pass a fixed-capacity StringBuilder together with its size by
 * reference. They show a message box when the size that comes back exceeds their buffer.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace InTextMan
{
    /// <summary>
    /// This is the C# interface to the native C++ SmsLib library. It defines
    /// the methods, structures, flags and constants need to use the SmsLib
    /// library from a .Net Compact Framework program using PInvoke.
    /// </summary>
    public class SmsLib
    {
        // Constants
        public const int MAPI_TO = 1;
        /// <summary>
        /// Together with MAPI_TO these are recipient-type codes; the helpers below compare
        /// RecipientType results only against MAPI_TO.
        /// </summary>
        public const int MAPI_CC = 2;
        public const int MAPI_BCC = 3;
        /// <summary>
        /// NONE is -1, outside the 0 to 4 range used by the named boxes.
        /// </summary>
        public enum MESSAGEBOX
        {
            NONE = -1,
            DELETED = 0,
            DRAFTS = 1,
            INBOX = 2,
            OUTBOX = 3,
            SENT = 4
        }

        // Structures
        public struct FILETIME
        {
            /// <summary>
            /// Low and high 32-bit halves of a 64-bit Windows FILETIME, low word first to match the
            /// native layout; the full value is (high &lt;&lt; 32) | low.
            /// </summary>
            public uint dwLowDateTime;
            public uint dwHighDateTime;
        }

        // Global Functions
        [DllImport("smslib.dll")]
        static public extern bool Handshake();

        // Session and message store methods
        [DllImport("smslib.dll")]
        static public extern IntPtr OpenSession();
        [DllImport("smslib.dll")]
        static public extern bool CloseSession(IntPtr pSession);
        [DllImport("smslib.dll")]
        static public extern bool MsgStoreOpen(ref IntPtr lpMDB);
        [DllImport("smslib.dll")]
        static public extern IntPtr CreateMsgStore(IntPtr pSession);
        /// <summary>
        /// No size argument is passed, so the caller must hand in a StringBuilder with enough
        /// capacity beforehand.
        /// </summary>
        [DllImport("smslib.dll", CharSet=CharSet.Unicode)]
        static public extern void GetName(IntPtr pMsgStore, StringBuilder lpName);
        [DllImport("smslib.dll")]
        static public extern IntPtr EnumMsgFolders(IntPtr pMsgStore);
        [DllImport("smslib.dll", CharSet = CharSet.Unicode)]
        static public extern bool GetNextFolderName(IntPtr pEnum, StringBuilder lpName);
        [DllImport("smslib.dll")]
        static public extern void EnumFoldersClose(IntPtr pEnum);
        /// <summary>
        /// Two ways to obtain a message enumerator, by folder name string or by integer folder id;
        /// the enumerator feeds OpenMessage, DeleteMessage, MoveMessage and SetMessageReadFlag and
        /// is released with EnumMessagesClose.
        /// </summary>
        [DllImport("smslib.dll", CharSet = CharSet.Unicode)]
        static public extern IntPtr EnumMessages(IntPtr pMsgStore, string pszFolderName);
        [DllImport("smslib.dll", CharSet = CharSet.Unicode)]
        static public extern IntPtr EnumMessageBox(IntPtr pMsgStore, int FOLDER_ID);
        [DllImport("smslib.dll")]
        static public extern int GetEnumMsgsFolderType(IntPtr pEnumMsgs);
        [DllImport("smslib.dll")]
        static public extern int GetEnumMsgsNumMsg(IntPtr pEnumMsgs);
        [DllImport("smslib.dll")]
        static public extern void EnumMessagesClose(IntPtr pEnumMsgs);
        /// <summary>
        /// msgIndex picks a message within the enumerator; the returned handle is what the Get
        /// helpers and GetRecipients take, and CloseMessage releases it.
        /// </summary>
        [DllImport("smslib.dll")]
        static public extern IntPtr OpenMessage(IntPtr pEnumMsgs, int msgIndex);
        [DllImport("smslib.dll")]
        static public extern void CloseMessage(IntPtr pMessage);
        /// <summary>
        /// sbSize goes in as the buffer capacity and can come back changed; the helpers below read
        /// a returned value above their capacity as the buffer being too small.
        /// </summary>
        [DllImport("smslib.dll", CharSet = CharSet.Unicode)]
        static public extern bool GetSenderName(IntPtr pMessage, StringBuilder lpBuffer, ref int sbSize);
        [DllImport("smslib.dll", CharSet = CharSet.Unicode)]
        static public extern bool GetSenderEmail(IntPtr pMessage, StringBuilder lpBuffer, ref int sbSize);
        /// <summary>
        /// Uses a 400-character buffer and returns the address only on success; on failure it
        /// returns an empty string and shows the dialog only if sbSize came back above 400, for
        /// example 520.
        /// </summary>
        public static string GetSenderEmail(IntPtr pMessage)
        {
            int sbSize;
            int BUFFER_SIZE = 400;
            StringBuilder nameBuffer = new StringBuilder(BUFFER_SIZE);
            string name = "";

            sbSize = BUFFER_SIZE;
            bool retOk = GetSenderEmail(pMessage, nameBuffer, ref sbSize);
            if (retOk)
            {
                name = nameBuffer.ToString();
            }
            else if (sbSize > BUFFER_SIZE)
            {
                MessageBox.Show("Buffer too small");
            }
            return (name);
        }

        [DllImport("smslib.dll", CharSet = CharSet.Unicode)]
        static public extern bool GetSubject(IntPtr pMessage, StringBuilder lpBuffer, ref int sbSize);
        /// <summary>
        /// Reads the text through GetSubject into a 600-character buffer; on failure it returns an
        /// empty string, and the dialog text starts with SetRowText.
        /// </summary>
        internal static string GetMessageText(IntPtr pMessage)
        {
            int sbSize;
            string rowText = "";

            int BUFFER_SIZE = 600;
            StringBuilder messageText = new StringBuilder(BUFFER_SIZE);
            
            sbSize = BUFFER_SIZE;
            bool retOk = GetSubject(pMessage, messageText, ref sbSize);

            if (retOk)
            {
                rowText = messageText.ToString();
            }
            else if (sbSize > BUFFER_SIZE)
            {
                MessageBox.Show("SetRowText\nBuffer too small");
            }
            return rowText;
        }

        /// <summary>
        /// Formats the time through the native FileTimeToString with a 100-character buffer; any
        /// failure, including a too-small buffer, yields an empty string without a dialog.
        /// </summary>
        internal static string ConvertToString(FILETIME ft)
        {
            int BUFFER_SIZE = 100;
            StringBuilder stringBuf = new StringBuilder(BUFFER_SIZE);
            string stringVal = "";

            // BUFFER_SIZE is passed by ref and may be overwritten, which does not matter because
            // the builder was already created with capacity 100.
            if (FileTimeToString(ft, stringBuf, ref BUFFER_SIZE))
            {
                stringVal = stringBuf.ToString();
            }
            return stringVal;
        }

        [DllImport("smslib.dll")]
        static public extern bool GetDeliveryTime(IntPtr pMessage, ref FILETIME ft);

        /// <summary>
        /// This call, MoveMessage and SetMessageReadFlag address a message by enumerator and index,
        /// while IsMessageUnread takes a handle from OpenMessage.
        /// </summary>
        [DllImport("smslib.dll")]
        static public extern bool DeleteMessage(IntPtr pEnumMsgs, int msgIndex);

        [DllImport("smslib.dll")]
        static public extern bool MoveMessage(IntPtr pEnumMsgs, int msgIndex, IntPtr pMsgStore, int DST_FOLDER_ID);

        [DllImport("smslib.dll")]
        static public extern bool SetMessageReadFlag(IntPtr pEnumMsgs, int msgIndex);
        [DllImport("smslib.dll")]
        static public extern bool IsMessageUnread(IntPtr pMessage);

        /// <summary>
        /// Returns whatever the 250-character buffer holds even when the native call fails, unlike
        /// the GetSenderEmail wrapper, which returns an empty string in that case.
        /// </summary>
        internal static string GetSenderName(IntPtr pMessage)
        {
            int sbSize;
            int BUFFER_SIZE = 250;
            StringBuilder _nameBuffer = new StringBuilder(BUFFER_SIZE);

            // get the sender's name
            _nameBuffer.Append("");
            sbSize = BUFFER_SIZE;
            bool retOk = GetSenderName(pMessage, _nameBuffer, ref sbSize);

            if (!retOk && sbSize > BUFFER_SIZE)
            {
                MessageBox.Show("Buffer too small");
            }
            return _nameBuffer.ToString();
        }

        /// <summary>
        /// Prefers the sender name and falls back to the e-mail only when the name call succeeds
        /// with an empty result; if the name call fails, no e-mail lookup happens and an empty
        /// string is returned. Example: name "" and e-mail "a@b" gives "a@b".
        /// </summary>
        internal static string GetSenderAddress(IntPtr pMessage)
        {
            string senderName = "";
            int sbSize;
            int BUFFER_SIZE = 250;
            StringBuilder _nameBuffer = new StringBuilder(BUFFER_SIZE);

            // get the sender's address
            sbSize = BUFFER_SIZE;
            bool retOk = GetSenderName(pMessage, _nameBuffer, ref sbSize);

            if (!retOk)
            {
                if (sbSize > BUFFER_SIZE)
                {
                    MessageBox.Show("Buffer too small");
                }
            }
            else
            {
                senderName = _nameBuffer.ToString();
                if (senderName.Length == 0)
                {
                    // The first call may have changed sbSize, so it is reset before the shared
                    // buffer is reused.
                    sbSize = BUFFER_SIZE;
                    retOk = GetSenderEmail(pMessage, _nameBuffer, ref sbSize);
                    if (!retOk)
                    {
                        if (sbSize > BUFFER_SIZE)
                        {
                            MessageBox.Show("Buffer too small");
                        }
                    }
                    else
                    {
                        senderName = _nameBuffer.ToString();
                    }
                }
            }
            return senderName;
        }

        // Recpients Functions
        [DllImport("smslib.dll")]
        static public extern IntPtr GetRecipients(IntPtr pMessage);
        [DllImport("smslib.dll")]
        static public extern void CloseRecipients(IntPtr pRecipients);
        [DllImport("smslib.dll")]
        static public extern int GetNumRecipients(IntPtr pRecipients);
        [DllImport("smslib.dll")]
        static public extern int RecipientType(IntPtr pRecipients, int index);
        [DllImport("smslib.dll", CharSet = CharSet.Unicode)]
        static public extern bool RecipientAddress(IntPtr pRecipients, int index,
                                            StringBuilder lpBuffer, ref int sbSize);
        [DllImport("smslib.dll", CharSet = CharSet.Unicode)]
        static public extern bool RecipientEmail(IntPtr pRecipients, int index,
                                            StringBuilder lpBuffer, ref int sbSize);

        /// <summary>
        /// Scans recipients in order and stops at the first MAPI_TO entry, so the list holds at
        /// most one address. A failed read of that entry, no MAPI_TO entry at all, or a zero handle
        /// each leave the list empty.
        /// </summary>
        internal static ArrayList GetRecipientAddresses(IntPtr pMessage)
        {
            int sbSize;
            int BUFFER_SIZE = 250;
            StringBuilder addressData = new StringBuilder(BUFFER_SIZE);
            ArrayList recipients = new ArrayList();
            IntPtr pRecipients = GetRecipients(pMessage);

            if (pRecipients != IntPtr.Zero)
            {
                // A count of zero or less means the loop body never runs.
                int max = GetNumRecipients(pRecipients);
                for (int i = 0; i < max; i++)
                {
                    if (RecipientType(pRecipients, i) == MAPI_TO)
                    {
                        sbSize = BUFFER_SIZE;
                        bool retOk = RecipientAddress(pRecipients, i, addressData, ref sbSize);
                        if (!retOk)
                        {
                            break;
                        }
                        else
                        {
                            recipients.Add(addressData.ToString());
                            break; // only get first TO address
                        }
                    }
                }
                // Reached for any non-zero handle, whether the loop ended by break or by reaching
                // max, so the recipient list is always closed here.
                CloseRecipients(pRecipients);
            }
            return recipients;
        }

        /// <summary>
        /// The same scan as GetRecipientAddresses, but it reads through RecipientEmail; the result
        /// has at most one entry.
        /// </summary>
        internal static ArrayList GetRecipientEmails(IntPtr pMessage)
        {
            int sbSize;
            int BUFFER_SIZE = 250;
            StringBuilder addressData = new StringBuilder(BUFFER_SIZE);
            ArrayList recipients = new ArrayList();
            IntPtr pRecipients = GetRecipients(pMessage);

            if (pRecipients != IntPtr.Zero)
            {
                int max = GetNumRecipients(pRecipients);
                for (int i = 0; i < max; i++)
                {
                    if (RecipientType(pRecipients, i) == MAPI_TO)
                    {
                        sbSize = BUFFER_SIZE;
                        bool retOk = RecipientEmail(pRecipients, i, addressData, ref sbSize);
                        if (!retOk)
                        {
                            break;
                        }
                        else
                        {
                            recipients.Add(addressData.ToString());
                            break; // only get first TO address
                        }
                    }
                }
                CloseRecipients(pRecipients);
            }
            return recipients;
        }

        // Sms Functions
        [DllImport("smslib.dll")]
        static public extern IntPtr SmsOpen();
        /// <summary>
        /// Every Sms call below takes the handle returned by SmsOpen, and SmsClose releases it.
        /// </summary>
        [DllImport("smslib.dll")]
        static public extern void SmsClose(IntPtr pCSMSSend);
        [DllImport("smslib.dll")]
        static public extern bool SmsSend(IntPtr pCSMSSend);
        [DllImport("smslib.dll", CharSet = CharSet.Unicode)]
        static public extern void SmsTo(IntPtr pCSMSSend, String pszTo);
        [DllImport("smslib.dll", CharSet = CharSet.Unicode)]
        static public extern void SmsCc(IntPtr pCSMSSend, String pszCc);
        [DllImport("smslib.dll", CharSet = CharSet.Unicode)]
        static public extern void SmsBcc(IntPtr pCSMSSend, String pszBcc);
        [DllImport("smslib.dll", CharSet = CharSet.Unicode)]
        static public extern void SmsSubject(IntPtr pCSMSSend, String pszSubject);
        /// <summary>
        /// Unlike SmsSend, this variant also takes a message-store handle.
        /// </summary>
        [DllImport("smslib.dll")]
        static public extern bool SmsSendMessage(IntPtr pCSMSSend, IntPtr pMsgStore);

        // File Time utility functions
        [DllImport("smslib.dll", CharSet = CharSet.Unicode)]
        static public extern bool FileTimeToString(FILETIME ft, StringBuilder lpBuffer, ref int sbSize);
        /// <summary>
        /// Two comparisons are declared: the smslib one takes the structs by value, while the
        /// coredll CompareFileTime takes them by reference and returns -1, 0 or 1 when the first
        /// time is earlier than, equal to or later than the second.
        /// </summary>
        [DllImport("smslib.dll")]
        static public extern int FileTimeCompare(FILETIME FileTime1, FILETIME FileTime2);
        [DllImport("coredll.dll")]
        static public extern int CompareFileTime(ref FILETIME lpFileTime1, ref FILETIME lpFileTime2);

        // window utility methods
        [DllImport("smslib.dll", CharSet = CharSet.Unicode)]
        static public extern bool KillWindow(string className, string windowName);

        // windows single instance utilities
        [DllImport("smslib.dll", CharSet = CharSet.Unicode)]
        static public extern bool IsFirstInstance(string appName);
        /// <summary>
        /// Counterpart to IsFirstInstance above, whose appName string is marshalled as Unicode.
        /// </summary>
        [DllImport("smslib.dll")]
        static public extern void CloseInstance();
}
}
