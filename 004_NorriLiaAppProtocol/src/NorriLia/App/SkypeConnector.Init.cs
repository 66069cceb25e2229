using System.Timers;
using SKYPE4COMLib;

namespace NorriLia.App
{
    public partial class SkypeConnector
    {
        /// <summary>
        /// Creates the session's application in Skype and starts the timer that sends the batched
        /// messages. Runs once Skype is attached.
        /// </summary>
        void Init()
        {
            skype.Application[sessionName].Create();
            skype.ApplicationConnecting += new _ISkypeEvents_ApplicationConnectingEventHandler(skype_ApplicationConnecting);

            messagesTimer.Interval = 100;
            messagesTimer.Elapsed += new ElapsedEventHandler(messagesTimer_Elapsed);
            messagesTimer.Start();

            isInitialized = true;
        }
    }
}
