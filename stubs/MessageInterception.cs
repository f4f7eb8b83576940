// Stand-in for Microsoft.WindowsMobile.PocketOutlook.MessageInterception, the phone's hook on its
// SMS radio, which is not here. Deliver takes the radio's place: only tests and tries call it.
namespace Microsoft.WindowsMobile.PocketOutlook.MessageInterception
{
    using System;
    using System.Collections.Generic;

    public enum InterceptionAction
    {
        Notify
    }

    public class MessageInterceptorEventArgs : EventArgs
    {
        public MessageInterceptorEventArgs(Message message)
        {
            this.Message = message;
        }

        public Message Message { get; private set; }
    }

    public delegate void MessageInterceptorEventHandler(object sender, MessageInterceptorEventArgs e);

    public class MessageInterceptor
    {
        [ThreadStatic]
        private static List<MessageInterceptor> live;

        public MessageInterceptor(InterceptionAction action)
        {
            if (live == null)
            {
                live = new List<MessageInterceptor>();
            }
            live.Add(this);
        }

        public event MessageInterceptorEventHandler MessageReceived;

        /// <summary>
        /// Hands an incoming message to every interceptor made on the calling thread, as the
        /// phone's radio would.
        /// </summary>
        public static void Deliver(Message message)
        {
            foreach (MessageInterceptor interceptor in live ?? new List<MessageInterceptor>())
            {
                if (interceptor.MessageReceived != null)
                {
                    interceptor.MessageReceived(interceptor, new MessageInterceptorEventArgs(message));
                }
            }
        }
    }
}
