// Stand-in for SKYPE4COMLib, the COM API of the Skype desktop client. It holds only the members
// NorriLia calls. There is no network and no Skype: the current user's handle comes from the
// environment variable SKYPE4COMLIB_HANDLE (default: the login name), the friends from
// SKYPE4COMLIB_FRIENDS (comma-separated handles). Data sent over an application reaches only a
// stream whose partner is the current user himself; it arrives, in order, on the client's event
// thread. Collections are 1-based, as in Skype4COM.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SKYPE4COMLib
{
    public enum TAttachmentStatus
    {
        apiAttachSuccess = 0
    }

    public delegate void _ISkypeEvents_AttachmentStatusEventHandler(TAttachmentStatus Status);
    public delegate void _ISkypeEvents_ApplicationDatagramEventHandler(Application pApp, ApplicationStream pStream, string Text);
    public delegate void _ISkypeEvents_ApplicationReceivingEventHandler(Application pApp, ApplicationStreamCollection pStreams);
    public delegate void _ISkypeEvents_ApplicationStreamsEventHandler(Application pApp, ApplicationStreamCollection pStreams);
    public delegate void _ISkypeEvents_ApplicationConnectingEventHandler(Application pApp, UserCollection pUsers);
    public delegate void _ISkypeEvents_AsyncSearchUsersFinishedEventHandler(int Cookie, UserCollection pUsers);

    public class Skype
    {
        readonly BlockingCollection<Action> events = new BlockingCollection<Action>();
        readonly ConcurrentDictionary<string, Application> applications = new ConcurrentDictionary<string, Application>();
        bool attached;
        int lastSearchCookie;

        public Skype()
        {
            CurrentUserHandle = Environment.GetEnvironmentVariable("SKYPE4COMLIB_HANDLE") ?? Environment.UserName;
            string friends = Environment.GetEnvironmentVariable("SKYPE4COMLIB_FRIENDS") ?? "";
            Friends = new UserCollection(friends.Split(',').Select(i => i.Trim()).Where(i => i.Length > 0).Select(i => new User(i)));
            Client = new Client();
            Application = new ApplicationCollection(this);

            // One event thread per client keeps the events in the order they were caused.
            Thread eventThread = new Thread(() =>
            {
                foreach (Action raise in events.GetConsumingEnumerable())
                {
                    // As with a COM event sink, a handler's exception goes back to the client,
                    // which ignores it and goes on.
                    try { raise(); }
                    catch (Exception) { }
                }
            });
            eventThread.IsBackground = true;
            eventThread.Start();
        }

        public string CurrentUserHandle { get; private set; }
        public UserCollection Friends { get; private set; }
        public Client Client { get; private set; }
        public ApplicationCollection Application { get; private set; }

        internal ConcurrentDictionary<string, Application> Applications { get { return applications; } }

        internal void Raise(Action raise)
        {
            events.Add(raise);
        }

        _ISkypeEvents_AttachmentStatusEventHandler attachmentStatus;
        /// <summary>
        /// A handler subscribing after the attach still hears that it succeeded.
        /// </summary>
        public event _ISkypeEvents_AttachmentStatusEventHandler AttachmentStatus
        {
            add
            {
                attachmentStatus += value;
                if (attached) value(TAttachmentStatus.apiAttachSuccess);
            }
            remove { attachmentStatus -= value; }
        }

        public event _ISkypeEvents_ApplicationDatagramEventHandler ApplicationDatagram;
        public event _ISkypeEvents_ApplicationReceivingEventHandler ApplicationReceiving;
        public event _ISkypeEvents_ApplicationStreamsEventHandler ApplicationStreams;
        public event _ISkypeEvents_ApplicationConnectingEventHandler ApplicationConnecting;
        public event _ISkypeEvents_AsyncSearchUsersFinishedEventHandler AsyncSearchUsersFinished;

        public void Attach(int Protocol, bool Wait)
        {
            attached = true;
            if (attachmentStatus != null) attachmentStatus(TAttachmentStatus.apiAttachSuccess);
        }

        /// <summary>
        /// Chat messages need the network, so they go nowhere here.
        /// </summary>
        public void SendMessage(string Username, string Text)
        {
        }

        /// <summary>
        /// Answers later through AsyncSearchUsersFinished with the known users (the current user and
        /// the friends) whose handle contains Target. The delay stands for the network round trip and
        /// lets the caller store the cookie first.
        /// </summary>
        public int AsyncSearchUsers(string Target)
        {
            int cookie = Interlocked.Increment(ref lastSearchCookie);
            UserCollection found = new UserCollection(new[] { new User(CurrentUserHandle) }.Concat(Friends.Cast<User>())
                .Where(i => i.Handle.IndexOf(Target, StringComparison.OrdinalIgnoreCase) >= 0));
            Task.Delay(100).ContinueWith(t => Raise(() =>
            {
                if (AsyncSearchUsersFinished != null) AsyncSearchUsersFinished(cookie, found);
            }));
            return cookie;
        }

        internal void OnApplicationDatagram(Application app, ApplicationStream stream, string text)
        {
            if (ApplicationDatagram != null) ApplicationDatagram(app, stream, text);
        }

        internal void OnApplicationReceiving(Application app, ApplicationStreamCollection streams)
        {
            if (ApplicationReceiving != null) ApplicationReceiving(app, streams);
        }

        internal void OnApplicationConnecting(Application app, UserCollection users)
        {
            if (ApplicationConnecting != null) ApplicationConnecting(app, users);
        }

        internal void OnApplicationStreams(Application app, ApplicationStreamCollection streams)
        {
            if (ApplicationStreams != null) ApplicationStreams(app, streams);
        }
    }

    public class Client
    {
        /// <summary>
        /// The stand-in is the client, so it is always running.
        /// </summary>
        public bool IsRunning { get { return true; } }

        /// <summary>
        /// Nothing to start: the stand-in is always running.
        /// </summary>
        public void Start(bool Minimized)
        {
        }
    }

    /// <summary>
    /// Skype4COM's Skype.Application[name] is a COM indexed property; C# reaches it through this
    /// indexer. An application not yet created is a loose object whose streams lead nowhere.
    /// </summary>
    public class ApplicationCollection
    {
        readonly Skype skype;

        internal ApplicationCollection(Skype skype)
        {
            this.skype = skype;
        }

        public Application this[string Name]
        {
            get
            {
                Application app;
                return skype.Applications.TryGetValue(Name, out app) ? app : new Application(skype, Name);
            }
        }
    }

    public class Application
    {
        readonly Skype skype;
        readonly List<ApplicationStream> streams = new List<ApplicationStream>();

        internal Application(Skype skype, string name)
        {
            this.skype = skype;
            Name = name;
        }

        internal Skype Skype { get { return skype; } }

        public string Name { get; private set; }

        public ApplicationStreamCollection Streams
        {
            get { lock (streams) return new ApplicationStreamCollection(streams.ToArray()); }
        }

        /// <summary>
        /// Without a network only the current user can be reached.
        /// </summary>
        public UserCollection ConnectableUsers
        {
            get { return new UserCollection(new[] { new User(skype.CurrentUserHandle) }); }
        }

        public void Create()
        {
            skype.Applications.TryAdd(Name, this);
        }

        /// <summary>
        /// Opens a stream to the user unless one is open already.
        /// </summary>
        public void Connect(string Username)
        {
            lock (streams)
            {
                if (streams.Any(i => i.PartnerHandle == Username)) return;
                streams.Add(new ApplicationStream(this, Username));
            }
            ApplicationStreamCollection all = Streams;
            skype.Raise(() => skype.OnApplicationConnecting(this, new UserCollection(new[] { new User(Username) })));
            skype.Raise(() => skype.OnApplicationStreams(this, all));
        }

        /// <summary>
        /// Sends the text to every stream; only a stream to the current user receives it.
        /// </summary>
        public void SendDatagram(string Text)
        {
            ApplicationStreamCollection all = Streams;
            for (int i = 1; i <= all.Count; i++)
            {
                ApplicationStream stream = all[i];
                if (stream.PartnerHandle == skype.CurrentUserHandle)
                {
                    skype.Raise(() => skype.OnApplicationDatagram(this, stream, Text));
                }
            }
        }
    }

    public class ApplicationStream
    {
        readonly Application application;
        string data = "";

        internal ApplicationStream(Application application, string partnerHandle)
        {
            this.application = application;
            PartnerHandle = partnerHandle;
        }

        public string PartnerHandle { get; private set; }

        public int DataLength { get { return data.Length; } }

        /// <summary>
        /// Returns what arrived with the current ApplicationReceiving event and empties the stream.
        /// </summary>
        public string Read()
        {
            string result = data;
            data = "";
            return result;
        }

        /// <summary>
        /// Each write arrives as one ApplicationReceiving event, if the partner is the current user.
        /// </summary>
        public void Write(string Text)
        {
            Skype skype = application.Skype;
            if (PartnerHandle != skype.CurrentUserHandle) return;
            skype.Raise(() =>
            {
                data = Text;
                skype.OnApplicationReceiving(application, new ApplicationStreamCollection(new[] { this }));
            });
        }
    }

    public class ApplicationStreamCollection
    {
        readonly ApplicationStream[] streams;

        internal ApplicationStreamCollection(ApplicationStream[] streams)
        {
            this.streams = streams;
        }

        public int Count { get { return streams.Length; } }

        public ApplicationStream this[int Index] { get { return streams[Index - 1]; } }
    }

    public class User
    {
        internal User(string handle)
        {
            Handle = handle;
        }

        public string Handle { get; private set; }
    }

    public class UserCollection : IEnumerable
    {
        readonly User[] users;

        internal UserCollection(IEnumerable<User> users)
        {
            this.users = users.ToArray();
        }

        public int Count { get { return users.Length; } }

        public User this[int Index] { get { return users[Index - 1]; } }

        public IEnumerator GetEnumerator()
        {
            return users.GetEnumerator();
        }
    }
}
