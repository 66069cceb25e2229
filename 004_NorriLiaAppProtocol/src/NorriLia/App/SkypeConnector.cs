/*
 * Connects the application to a running Skype client through Skype4COM application channels. One
 * static Skype object is attached in the static constructor and serves every session. A shared
 * invitation channel carries invitations, acceptances and course searches. Each SkypeConnector
 * instance also talks on an application named after its own session. Datagrams on the invitation
 * channel are routed by the type of their first parsed message to static events; all other
 * messages, including file-transfer notices built from stream data, pass through DistributeMessage
 * to listeners registered per session name and per exact message type. Outgoing messages are
 * either sent at once as datagrams or queued in a per-instance pool that ForceSendMessagesPool
 * flushes as one datagram, while files travel as Base64 chunks and are reassembled in a
 * per-session temp folder keyed by a file GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SKYPE4COMLib;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using NorriLia.App.Protocol;
using NorriLia.App.DTO;

namespace NorriLia.App
{
    /// <summary>
    /// Thrown by SendFile before anything is sent when the file is larger than 5 MiB, that is
    /// 5,242,880 bytes.
    /// </summary>
    public class TooBigFileException : Exception { }

    public delegate void MessageAccepted<T>(T message);
    public delegate void SearchingForCourse(HasAnybodySeenMyCourse msg);
    public delegate void CourseFound(string sessionId);
    public delegate void UsersNotResponding(List<string> users);
    public delegate void RemoteUserConnecting(List<string> handle);

    /// <summary>
    /// 	<para>Класс соединяет две точки при помощи приложения Skype.</para>
    /// 	<para>Он позволяет обмениваться текстовыми сообщениями и файлами, а так же легко расширяется.</para>
    /// </summary>
    public partial class SkypeConnector
    {
        /// <summary>
        /// The single automation object shared by every connector and every session; it is created
        /// and attached once in the static constructor.
        /// </summary>
        private static Skype skype;
        /// <summary>
        /// Name of the shared application used for invitations, acceptances and course searches;
        /// datagrams on it go to static events rather than session listeners, unless none of the
        /// routing checks match.
        /// </summary>
        private static string ApplicationInvitationChannel; 
        /// <summary>
        /// Files being received, keyed by the FileUid from their FileMessage header; an entry lives
        /// from the header until the file stream reaches the announced size.
        /// </summary>
        static Dictionary<Guid, FileReceiving> filesReceiving = new Dictionary<Guid, FileReceiving>();

        /// <summary>
        /// Runs once before the first use of the class. It attaches with the second Attach argument
        /// set to true so the call waits, subscribes the static handlers, creates the invitation
        /// application and starts the client. Instances constructed afterwards rely on isAttached
        /// having been set by the attachment-status handler.
        /// </summary>
        static SkypeConnector()
        {
            skype = new Skype();
            skype.Attach(7, true);

            skype.ApplicationDatagram += new _ISkypeEvents_ApplicationDatagramEventHandler(skype_ApplicationDatagram);
            skype.ApplicationReceiving += new _ISkypeEvents_ApplicationReceivingEventHandler(skype_ApplicationReceiving);
            skype.ApplicationStreams += new _ISkypeEvents_ApplicationStreamsEventHandler(skype_ApplicationStreams);

            skype.AsyncSearchUsersFinished += new _ISkypeEvents_AsyncSearchUsersFinishedEventHandler(skype_AsyncSearchUsersFinished);
            skype.AttachmentStatus += new _ISkypeEvents_AttachmentStatusEventHandler(SkypeConnector_AttachmentStatus);

            ApplicationInvitationChannel = "INVITATION CHANNEL";

            skype.Application[ApplicationInvitationChannel].Create();

            skype.Client.Start(true);
        }
        /// <summary>
        /// Any status other than success, including intermediate ones reported while attaching,
        /// leaves isAttached false, so the flag reflects only the latest reported status.
        /// </summary>
        private static void SkypeConnector_AttachmentStatus(TAttachmentStatus Status)
        {
            isAttached = false;
            if (Status == TAttachmentStatus.apiAttachSuccess)
            {
                isAttached = true;
            }
        }

        /// <summary>
        /// Written only by the attachment-status handler; the constructor reads it to decide
        /// whether to call Init at once.
        /// </summary>
        static bool isAttached;

        /// <summary>
        /// Per-instance timer whose elapsed handler flushes the pool; ForceSendMessagesPool stops
        /// and restarts it around a manual flush.
        /// </summary>
        Timer messagesTimer = new Timer();
        /// <summary>
        /// Outgoing messages waiting for a batch send, each serialized and followed by "|"; every
        /// access locks on the builder itself.
        /// </summary>
        StringBuilder serializedMessagesPool = new StringBuilder();

        /// <summary>
        /// Handles added by SendInvitationMessage and ConnectToUser, each kept once.
        /// </summary>
        List<string> connectedUserHandles = new List<string>();

        string sessionName;
        public bool IsInitialized { get { return isInitialized; } }
        public List<string> ConnectedUserHandles { get { return connectedUserHandles; } }
        public string SessionName
        {
            get
            {
                return sessionName;
            }
        }

        static event SearchingForCourse searchingForCourse;
        /// <summary>
        /// Хэндлер для события: поступил запрос, есть ли у вас нужный курс?
        /// </summary>
        public static event SearchingForCourse SearchingForCourse
        {
            // The accessors swap the delegate without a lock: they combine against a snapshot and
            // publish the result with CompareExchange, retrying whenever another thread changed
            // the field in between, so concurrent subscriptions are not lost. The other static
            // events below use the same loop.
            add
            {
                var handler = searchingForCourse;
                SearchingForCourse newhandler;
                do
                {
                    newhandler = handler;
                    SearchingForCourse changed = (SearchingForCourse)Delegate.Combine(newhandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref searchingForCourse, changed, newhandler);
                }
                while (handler != newhandler);
            }

            remove
            {
                var handler = searchingForCourse;
                SearchingForCourse newhandler;
                do
                {
                    newhandler = handler;
                    SearchingForCourse changed = (SearchingForCourse)Delegate.Remove(newhandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref searchingForCourse, changed, newhandler);
                }
                while (handler != newhandler);
            }

        }
        /// <summary>
        /// Raised from skype_ApplicationDatagram when the first message of a datagram on the
        /// invitation channel is a course search request.
        /// </summary>
        static void OnSearchingForCourse(HasAnybodySeenMyCourse msg)
        {
            if (searchingForCourse != null)
            {
                searchingForCourse(msg);
            }
        }

        /// <summary>
        /// Answers an invitation over the invitation channel; the receiving side raises
        /// InvitationAccepted when this is the first message of the datagram.
        /// </summary>
        public static void SendInvitationAcceptedMessage(string sessionId)
        {
            skype.Application[ApplicationInvitationChannel].SendDatagram(MessagesPool.ConstructMessage(new InvitationAccepted()
            {
                SessionName = sessionId
            }));
        }

        static event MessageAccepted<InvitationAccepted> invitationAccepted;
        /// <summary>
        /// Хэндлер для события, которое возбуждается, когда инициатор получает ответное подтверждение от второй стороны.
        /// </summary>
        public static event MessageAccepted<InvitationAccepted> InvitationAccepted
        {
            add
            {
                var handler = invitationAccepted;
                MessageAccepted<InvitationAccepted> newhandler;
                do
                {
                    newhandler = handler;
                    MessageAccepted<InvitationAccepted> changed = (MessageAccepted<InvitationAccepted>)Delegate.Combine(newhandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref invitationAccepted, changed, newhandler);
                }
                while (handler != newhandler);
            }

            remove
            {
                var handler = invitationAccepted;
                MessageAccepted<InvitationAccepted> newhandler;
                do
                {
                    newhandler = handler;
                    MessageAccepted<InvitationAccepted> changed = (MessageAccepted<InvitationAccepted>)Delegate.Remove(newhandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref invitationAccepted, changed, newhandler);
                }
                while (handler != newhandler);
            }
        }
        /// <summary>
        /// Invoked for an InvitationAccepted that is the first message of an invitation-channel
        /// datagram; unlike an invitation, no target-user check is made before it.
        /// </summary>
        static void OnInvitationAccepted(InvitationAccepted invitationAccepted)
        {
            if (SkypeConnector.invitationAccepted != null)
            {
                SkypeConnector.invitationAccepted(invitationAccepted);
            }
        }

        /// <summary>
        /// Пользователи, доступные для общения при помощи инвайтов
        /// </summary>
        public static IEnumerable<UserContact> Contacts
        {
            get
            {
                // The getter is lazy, so each enumeration walks the friend list again and wraps
                // each user in a new UserContact.
                foreach (User user in skype.Friends)
                {
                    yield return new UserContact(user);
                }
            }
        }
        /// <summary>
        /// Возвращает все видимые пользователи системы Skype
        /// </summary>
        public static IEnumerable<UserContact> ConnectableUsers
        {
            get
            {
                // Lists the users the invitation application can connect to, again re-read on
                // every enumeration.
                foreach (User user in skype.Application[ApplicationInvitationChannel].ConnectableUsers)
                {
                    yield return new UserContact(user);
                }
            }
        }

        /// <summary>
        /// Ищет пользователя с определённым логином и при успешном нахождении возбуждает выбранный хэндлер
        /// </summary>
        /// <param name="handle">Искомый логин</param>
        /// <param name="okHandler">Хэндлер, принимащий уникальну информацию о пользователе</param>
        public static void GetUserContact(string handle,Action<UserContact> okHandler)
        {
            // The cookie returned by the asynchronous search keys the handler until
            // skype_AsyncSearchUsersFinished consumes it; the handler runs only if at least one
            // user is found.
            asyncUsersSearchingHandlers.Add( skype.AsyncSearchUsers(handle), okHandler);
        }

        static event CourseFound courseFound;
        /// <summary>
        /// Хэндлер для события, которое возбуждется при нахождения курса, который ищется.
        /// </summary>
        public static event CourseFound CourseFound
        {
            add
            {
                var handler = courseFound;
                CourseFound newhandler;
                do
                {
                    newhandler = handler;
                    CourseFound changed = (CourseFound)Delegate.Combine(newhandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref courseFound, changed, newhandler);
                } while (handler != newhandler);
            }

            remove
            {
                var handler = courseFound;
                CourseFound newhandler;
                do
                {
                    newhandler = handler;
                    CourseFound changed = (CourseFound)Delegate.Remove(newhandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref courseFound, changed, newhandler);
                } while (handler != newhandler);
            }
        }
        /// <summary>
        /// Raised instead of InvitationReceived when an incoming invitation carries the course id
        /// of the last SearchForCourse call; the argument is that invitation's session name.
        /// </summary>
        static void OnCourseFound(string sessionId)
        {

            if (courseFound != null)
            {
                courseFound(sessionId);
            }
        }

        /// <summary>
        /// Посылает запрос на нахождение курса
        /// </summary>
        /// <param name="courseId">Идентификатор курса</param>
        /// <param name="courseTeacherUsername">Логин учителя, преподающего курс</param>
        public static void SearchForCourse(string courseId, string courseTeacherUsername)
        {
            // Stored before sending so the answering invitation can be recognised in
            // skype_ApplicationDatagram; a later search overwrites it, so only the latest search
            // is matched.
            searchedCourseId = courseId;
            skype.Application[ApplicationInvitationChannel].Connect(courseTeacherUsername);
            // The calling thread is blocked for 400 ms between Connect and SendDatagram.
            System.Threading.Thread.Sleep(400);
            skype.Application[ApplicationInvitationChannel].SendDatagram(MessagesPool.ConstructMessage(new HasAnybodySeenMyCourse()
            {
                CourseId = courseId,
            }));
        }

        /// <summary>
        /// Курс последнего поиска: приглашение с этим курсом отвечает на поиск.
        /// </summary>
        static string searchedCourseId;

        public static string MyUserHandle
        {
            get
            {
                return skype.CurrentUserHandle;
            }
        }

        /// <summary>
        /// <para>Возбуждает пользовательское событие, которое означает, что пользователь принял инвайт.</para>
        /// <para>Выполняет метод только, если получателем данного сообщения был данный пользователь.</para>
        /// </summary>
        /// <param name="inv">Принятый инвайт</param>
        static void OnInvitationReceived(Invitation inv)
        {
            // The target-user and course-id checks are made by skype_ApplicationDatagram before
            // this is called.
            if (invitationReceived != null)
            {
                invitationReceived(inv);
            }
        }

        /// <summary>
        /// Проверяет, работает ли Skype в настоящее время.
        /// </summary>
        /// <returns>Возвращается true, если клиент запущен</returns>
        public static bool CheckIfSkypeIsRunning()
        {
            return skype.Client.IsRunning;
        }

        /// <summary>
        /// Папка с данными приложения
        /// </summary>
        static string ApplicationTempData
        {
            // Resolves to a NorriLia folder inside the parent of the local application data
            // folder, not inside that folder itself, and is recomputed on every access.
            get { return Path.Combine(Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)), "NorriLia"); }
        }
        /// <summary>
        /// Получает папку времменых файлов видеочата по его названию.
        /// </summary>
        /// <param name="sessionName">Название сессии</param>
        /// <returns>Папка сессии; если её не было, она создаётся.</returns>
        public static string GetSessionTempDirectory(string sessionName)
        {
            // Example: session "abc" gives <ApplicationTempData>\tmp\abc; the session name is used
            // as a path segment exactly as given.
            string folderName = Path.Combine(ApplicationTempData, "tmp", sessionName);
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }
            return folderName;
        }
        /// <summary>
        /// <para>Очищает папку временных файлов и раздел для того, чтобы оставить их чистыми к следующему подключению.</para> 
        /// <para>Рекомендуется вызывать после закрытие окна чата.</para>
        /// </summary>
        public static void ClearTemp()
        {
            // Deletes the tmp tree of every session at once. On an IOException, such as a file
            // still held open, it waits 200 ms and tries once more, ignoring any failure of that
            // second try; other exceptions from the first try propagate.
            if (Directory.Exists(Path.Combine(ApplicationTempData, "tmp")))
            {
                try
                {
                    Directory.Delete(Path.Combine(ApplicationTempData, "tmp"), true);
                }
                catch (System.IO.IOException)
                {
                    System.Threading.Thread.Sleep(200);
                    try
                    {
                        Directory.Delete(Path.Combine(ApplicationTempData, "tmp"), true);
                    }
                    catch
                    {

                    }
                }
            }
        }


        /// <summary>
        /// Handles stream data. Only the first entry of the 1-based stream collection is read per
        /// event, and the text may hold several messages that are processed in order.
        /// </summary>
        static void skype_ApplicationReceiving(Application pApp, ApplicationStreamCollection pStreams)
        {
            if (pStreams.Count == 0) return;
            if (pStreams[1].DataLength == 0) return;

            List<Message> messages = MessagesPool.ParseMessages(pStreams[1].Read(), pStreams[1].PartnerHandle);

            foreach (Message msg in messages)
            {
                // A header opens or creates the target file for appending and registers it, so
                // chunks that follow in the same or later reads can be matched.
                if (msg is FileMessage)
                {
                    FileMessage m = msg as FileMessage;
                    string folderName = GetSessionTempDirectory(pApp.Name);
                    // Local name is the first 12 hex digits of the GUID without dashes, an
                    // underscore and the sender's file name without directories; for example
                    // "notes.txt" becomes "1a2b3c4d5e6f_notes.txt". The name is cut to 259
                    // characters, and the completion branch rebuilds it the same way, so the two
                    // must stay in step.
                    string nm = m.FileUid.ToString().Replace("-", "").Substring(0, 12) + "_" + Path.GetFileName(m.FileName);
                    string filename = Path.Combine(folderName, nm.Substring(0, Math.Min(259, nm.Length)));
                    Message additionalMessage = null;
                    if (!string.IsNullOrWhiteSpace(m.SerializedAdditionalMessage))
                    {
                        // Only the first message parsed from the additional payload is kept.
                        additionalMessage = MessagesPool.ParseMessages(m.SerializedAdditionalMessage, pStreams[1].PartnerHandle)[0];
                    }
                    // Dictionary.Add throws if a header with the same FileUid is already being
                    // received.
                    filesReceiving.Add(m.FileUid, new FileReceiving()
                    {
                        FileStream = new FileStream(filename, FileMode.Append, FileAccess.Write, FileShare.Write),
                        Message = m,
                        AlreadyWrittenLength = 0
                    });
                    DistributeMessage(pApp.Name, new FileStartReceiving()
                    {
                        PartnerHandle = pStreams[1].PartnerHandle,
                        AdditionalMessage = additionalMessage,
                        FileUid = m.FileUid
                    });
                }

                if (msg is FileChunk)
                {
                    FileChunk chunk = msg as FileChunk;
                    byte[] data = Convert.FromBase64String(chunk.Base64Chunk);

                    FileReceiving receiving;
                    // Chunks for an unknown FileUid, such as one arriving after its file was
                    // completed and removed, are skipped.
                    if (!filesReceiving.TryGetValue(chunk.FileUid, out receiving))
                    {
                        continue;
                    }
                    if (receiving.FileStream.CanWrite)
                    {
                        receiving.FileStream.Write(data, 0, data.Length);
                        // A running total used only for progress reports; completion below is
                        // judged separately.
                        receiving.AlreadyWrittenLength += data.Length;
                        Message additionalMessage = null;
                        if (!string.IsNullOrWhiteSpace(receiving.Message.SerializedAdditionalMessage))
                        {
                            // The additional message is parsed again from the stored header for
                            // every chunk, so each progress notice carries its own copy.
                            additionalMessage = MessagesPool.ParseMessages(receiving.Message.SerializedAdditionalMessage, pStreams[1].PartnerHandle)[0];
                        }
                        DistributeMessage(pApp.Name, new FileReceivingProgress()
                        {
                            PartnerHandle = pStreams[1].PartnerHandle,
                            FullLength = receiving.Message.FileSize,
                            ActualLength = receiving.AlreadyWrittenLength,
                            AdditionalMessage = additionalMessage,
                            FileUid = chunk.FileUid
                        });

                        // Completion uses the stream's length, not AlreadyWrittenLength, so with
                        // append mode any bytes already in an existing file of that name count
                        // too. Example: a 12,000-byte file completes on its third chunk, after
                        // 5000 + 5000 + 2000 bytes.
                        if (receiving.FileStream.Length >= receiving.Message.FileSize)
                        {
                            // The stream is closed before FileReceived is distributed, so
                            // listeners can open the finished file.
                            receiving.FileStream.Dispose();
                            string folderName = GetSessionTempDirectory(pApp.Name);
                            string nm = receiving.Message.FileUid.ToString().Replace("-", "").Substring(0, 12) + "_" + Path.GetFileName(receiving.Message.FileName);
                            string filename = Path.Combine(folderName, nm.Substring(0, Math.Min(259, nm.Length)));
                            DistributeMessage(pApp.Name, new FileReceived()
                            {
                                PartnerHandle = pStreams[1].PartnerHandle,
                                LocalPath = filename,
                                AdditionalMessage = additionalMessage,
                                FileUid = chunk.FileUid
                            });
                            // Removed after notifying, so any later chunk with this GUID is
                            // dropped by the lookup above.
                            filesReceiving.Remove(chunk.FileUid);
                        }
                    }
                }
            }

        }
        static void skype_ApplicationStreams(Application pApp, ApplicationStreamCollection pStreams)
        {

        }
        /// <summary>
        /// On the invitation channel only the first parsed message decides the route; on session
        /// applications every message goes to listeners.
        /// </summary>
        static void skype_ApplicationDatagram(Application pApp, ApplicationStream pStream, string Text)
        {
            List<Message> messages = MessagesPool.ParseMessages(Text, pStream.PartnerHandle);

            // An Invitation counts only if addressed to the current user. An invitation for
            // someone else, or any unmatched datagram, falls through to the last branch and
            // reaches listeners registered under the channel's name.
            if (pApp.Name == ApplicationInvitationChannel && messages.Count > 0 && messages[0] is Invitation && ((messages[0] as Invitation).TargetUser == MyUserHandle))
            {
                // A plain string comparison, so a null course id on both sides also counts as a
                // match.
                if ((messages[0] as Invitation).CourseId == searchedCourseId)
                    OnCourseFound((messages[0] as Invitation).SessionName);
                else
                    OnInvitationReceived((messages[0] as Invitation));
            }
            else
                if (pApp.Name == ApplicationInvitationChannel && messages.Count > 0 && messages[0] is InvitationAccepted)
                {
                    OnInvitationAccepted((messages[0] as InvitationAccepted));
                }
                else
                    if (pApp.Name == ApplicationInvitationChannel && messages.Count > 0 && messages[0] is HasAnybodySeenMyCourse)
                    {
                        OnSearchingForCourse((messages[0] as HasAnybodySeenMyCourse));
                    }
                    else
                    {
                        // Each parsed message is delivered, in order, to the listeners of the
                        // application's name.
                        foreach (Message msg in messages)
                        {
                            DistributeMessage(pApp.Name, msg);
                        }
                    }
        }

        /// <summary>
        /// Отправляет инвайт пользователю и добавляет пользователя к списку подключённых пользователей
        /// </summary>
        /// <param name="username">Логин пользователя</param>
        /// <param name="inv">Инвайт</param>
        public void SendInvitationMessage(string username, Invitation inv)
        {
            // Any exception from connecting or sending is swallowed; the user is recorded as
            // connected only when the send did not throw.
            try
            {
                skype.Application[ApplicationInvitationChannel].Connect(username);
                System.Threading.Thread.Sleep(400);
                skype.Application[ApplicationInvitationChannel].SendDatagram(MessagesPool.ConstructMessage(inv));
                if (!ConnectedUserHandles.Contains(username))
                {
                    ConnectedUserHandles.Add(username);
                }
            }
            catch { }
        }

        /// <summary>
        /// Отправляет текстовое сообщение.
        /// </summary>
        /// <param name="username">Имя пользователя, для которого предназначено сообщение</param>
        /// <param name="text">Текст сообщения</param>
        public void SendTextMessage(string username, string text)
        {
            // Sends an ordinary chat message, not a datagram, and does nothing until the connector
            // is initialized.
            if (isInitialized == false) return;
            skype.SendMessage(username, text);
        }

        /// <summary>
        /// Подключается к конкретному пользователю
        /// </summary>
        /// <param name="username">Имя пользователя</param>
        public void ConnectToUser(string username)
        {
            if (isInitialized == false)
            {
                return;
            }

            // Connects on this session's application rather than the invitation channel.
            skype.Application[sessionName].Connect(username);

            if (!ConnectedUserHandles.Contains(username))
            {
                ConnectedUserHandles.Add(username);
            }
        }

        void skype_ApplicationConnecting(Application pApp, UserCollection pUsers)
        {
            // The Skype object and its events are shared by all sessions, so connections for other
            // applications are ignored here.
            if (pApp.Name != this.sessionName) return;

            List<string> handles = new List<string>();
            foreach (User u in pUsers)
            {
                handles.Add(u.Handle);
            }
            OnRemoteUserConnecting(handles);
        }

        static event MessageAccepted<Invitation> invitationReceived;
        /// <summary>
        /// Хэндлер для события, которое возбуждается при получении инвайта.
        /// </summary>
        public static event MessageAccepted<Invitation> InvitationReceived
        {
            add
            {
                var handler = invitationReceived;
                MessageAccepted<Invitation> newhandler;
                do
                {
                    newhandler = handler;
                    MessageAccepted<Invitation> changed = (MessageAccepted<Invitation>)Delegate.Combine(newhandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref invitationReceived, changed, newhandler);
                } while (handler != newhandler);
            }

            remove
            {
                var handler = invitationReceived;
                MessageAccepted<Invitation> newhandler;
                do
                {
                    newhandler = handler;
                    MessageAccepted<Invitation> changed = (MessageAccepted<Invitation>)Delegate.Remove(newhandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref invitationReceived, changed, newhandler);
                } while (handler != newhandler);
            }
        }

        public event RemoteUserConnecting RemoteUserConnecting;
        void OnRemoteUserConnecting(List<string> handle)
        {
            if (RemoteUserConnecting != null)
            {
                RemoteUserConnecting(handle);
            }
        }

        /// <summary>
        /// Привязывает действие к обработке конкретного сообщения в текущем сеансе.
        /// </summary>
        /// <typeparam name="T">Тип обрабатываемого сообщения</typeparam>
        /// <param name="func">Действие, применяемое на встречу сообщения</param>
        public void ListenTo<T>(Action<Message> func) where T : Message
        {
            // Handlers are keyed by the exact typeof(T), and DistributeMessage looks up the
            // runtime type, so a handler for a base type does not get derived messages. The
            // session table must exist, which the constructor ensures.
            if (!listeners[sessionName].ContainsKey(typeof(T)))
            {
                listeners[sessionName].Add(typeof(T), new List<Action<Message>>());
            }
            listeners[sessionName][typeof(T)].Add(func);
        }
        /// <summary>
        /// Привязывает действие к обработке всех сообщений в текущем сеансе.
        /// </summary>
        /// <param name="func">Действие, применяемое на встречу сообщения</param>
        public void ListenToGeneral(Action<Message> func)
        {
            // General listeners run for every message of the session, before the type-specific
            // ones.
            generalListeners[sessionName].Add(func);
        }

        /// <summary>
        /// Слушатели для различных сообщений.
        /// </summary>
        /// <remarks>Ключ - название сеанса</remarks>
        static Dictionary<string, Dictionary<Type, List<Action<Message>>>> listeners = new Dictionary<string, Dictionary<Type, List<Action<Message>>>>();
        /// <summary>
        /// Слушатели для всех сообщений.
        /// </summary>
        static Dictionary<string, List<Action<Message>>> generalListeners = new Dictionary<string, List<Action<Message>>>();

        /// <summary>
        /// Распространяет сообщения среди слушателей
        /// </summary>
        /// <param name="sessionName">Название сессии</param>
        /// <param name="msg">Принятое сообщение</param>
        internal static void DistributeMessage(string sessionName, Message msg)
        {
            // General listeners run first, then those for the exact runtime type; sessions with no
            // tables are ignored. A listener that throws stops the rest and the exception reaches
            // the calling event handler.
            Type msgType = msg.GetType();
            if (generalListeners.ContainsKey(sessionName))
            {
                generalListeners[sessionName].ForEach(i => i(msg));
            }
            if (listeners.ContainsKey(sessionName))
            {
                if (listeners[sessionName].ContainsKey(msgType))
                {
                    listeners[sessionName][msgType].ForEach(i => i(msg));
                }
            }
        }

        /// <summary>
        /// Отправляет сообщение, которое сразу же достигает своей цели
        /// </summary>
        /// <param name="msg">Отправляемое сообщение</param>
        public void SendMessageNonDelayed(Message msg)
        {
            if (isInitialized == false) return;

            // One datagram per message on the session application, bypassing the pool.
            SendDatagram(msg);
        }
        /// <summary>
        /// Отправляет сеанс для последующей отсылки в пакетном режиме
        /// </summary>
        /// <param name="msg">Отправляемое сообщение</param>
        public void SendMessage(Message msg)
        {
            if (isInitialized == false) return;

            lock (serializedMessagesPool)
                serializedMessagesPool.Append(MessagesPool.ConstructMessage(msg) + "|");
        }

        private void SendDatagram(Message msg)
        {
            skype.Application[sessionName].SendDatagram(MessagesPool.ConstructMessage(msg));
        }

        private static void skype_AsyncSearchUsersFinished(int Cookie, UserCollection pUsers)
        {
            if (asyncUsersSearchingHandlers.ContainsKey(Cookie))
            {
                if (pUsers.Count > 0)
                {
                    // The collection is 1-based, so this passes the first user found. The entry is
                    // removed whether or not a user was found, and with no match the handler is
                    // never called.
                    asyncUsersSearchingHandlers[Cookie](new UserContact(pUsers[1]));
                }
                asyncUsersSearchingHandlers.Remove(Cookie);
            }
        }

        /// <summary>
        /// В случае, если задержанные сообщения не отсылаются сами, высылает все задержанные
        /// </summary>
        /// <param name="stop">Останавливать ли таймер, отсылающий сообщения?</param>
        public void ForceSendMessagesPool(bool stop = true)
        {
            // A manual flush stops the timer so no tick runs during it, and restarts it in finally
            // even if the send throws; the timer path passes false to leave it running.
            if (stop)
                messagesTimer.Stop();

            try
            {
                // The pool is cleared only once it is sent, so a failed send keeps it whole, separators
                // included, for the next try.
                lock (serializedMessagesPool)
                {
                    if (serializedMessagesPool.Length != 0)
                    {
                        // The length minus one drops the trailing separator of the last message.
                        skype.Application[sessionName].SendDatagram(serializedMessagesPool.ToString(0, serializedMessagesPool.Length - 1));
                        serializedMessagesPool.Clear();
                    }
                }
            }
            finally
            {
                if (stop)
                    messagesTimer.Start();
            }
        }

        static Dictionary<int, Action<UserContact>> asyncUsersSearchingHandlers = new Dictionary<int, Action<UserContact>>();

        private void messagesTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Errors from the periodic flush are swallowed; the pool is cleared only after a
                // successful send, so the next tick retries it.
                ForceSendMessagesPool(false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checked by the send methods, which return without effect while it is false.
        /// </summary>
        bool isInitialized = false;

        /// <summary>
        /// Отправляет запрос о присоединении к сеансу.
        /// </summary>
        /// <param name="sessionName">Название сессии</param>
        public SkypeConnector(string sessionName)
        {
            // Each session gets its own listener tables in the static dictionaries; Add throws if
            // a connector with the same session name was constructed before, since nothing here
            // removes them. Init runs at once only when attachment has already succeeded.
            this.sessionName = sessionName;

            listeners.Add(sessionName, new Dictionary<Type, List<Action<Message>>>());
            generalListeners.Add(sessionName, new List<Action<Message>>());

            if (isAttached)
            {
                Init();
            }
        }

        public static bool IsAttached { get { return isAttached; } }

        /// <summary>
        /// Отправляет файл частями по 5000 байт
        /// </summary>
        /// <param name="filename">Имя файла</param>
        /// <param name="additionalMessage">Дополнительное сообщение, передаваемое вместе с файлом</param>
        public void SendFile(string filename, Message additionalMessage = null)
        {
            // Silently does nothing before initialization; the size check and the stream check
            // below follow it.
            if (isInitialized == false) return;

            Guid guid = Guid.NewGuid();
            FileInfo fi = new FileInfo(filename);

            const int sendPartitionLength = 5000;

            // The limit is 5 × 1024 × 1024 = 5,242,880 bytes.
            if (fi.Length > 5 * 1024 * 1024)
            {
                throw new TooBigFileException();
            }

            FileMessage msg = new FileMessage();
            msg.FileSize = fi.Length;
            msg.FileUid = guid;
            msg.FileName = fi.Name;
            if (additionalMessage != null)
            {
                msg.SerializedAdditionalMessage = MessagesPool.ConstructMessage(additionalMessage);
            }

            // With no open streams the method returns without sending anything and without an
            // error.
            if (skype.Application[sessionName].Streams.Count == 0)
                return;

            // Посылаем о том, что принимаем файл
            for (int i = 1; i <= skype.Application[sessionName].Streams.Count; i++)
            {
                // The header goes to every stream (1-based) synchronously, before any chunk, so
                // receivers register the file first.
                skype.Application[sessionName].Streams[i].Write(MessagesPool.ConstructMessage(msg));
            }

            // Chunks are read and written on a background task; the method returns before the
            // transfer ends and the caller does not see exceptions raised inside the task.
            Task.Factory.StartNew(new Action(() =>
            {
                // Посылаем куски информации из файла
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    // The loop runs while the offset is at most FileSize: a 12,000-byte file sends
                    // 5000, 5000 and 2000 bytes, a 10,000-byte file sends 5000, 5000 and a final
                    // empty chunk. Each full chunk becomes 6,668 Base64 characters.
                    for (long length = 0; length <= msg.FileSize; length += sendPartitionLength)
                    {
                        // The buffer is sized from what remains in the stream, so the last chunk
                        // is shorter and never reads past the end.
                        long readlen = Math.Min(sendPartitionLength, fs.Length - fs.Position);
                        byte[] data = new byte[readlen];
                        fs.Read(data, 0, (int)readlen);
                        

                        FileChunk fc = new FileChunk();
                        fc.Base64Chunk = Convert.ToBase64String(data);
                        fc.FileUid = msg.FileUid;

                        for (int i = 1; i <= skype.Application[sessionName].Streams.Count; i++)
                        {
                            skype.Application[sessionName].Streams[i].Write(MessagesPool.ConstructMessage(fc));
                        }
                    }
                }
            }));
        }
    }
}
