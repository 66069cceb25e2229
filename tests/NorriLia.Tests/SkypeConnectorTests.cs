/*
 * Exercises SkypeConnector by connecting a session to the current Skype user, so each message,
 * file or invitation it sends comes back to this same process. Listeners are registered with
 * ListenTo, ListenToGeneral or the static events. Delivery happens on other threads, so each test
 * waits on a ManualResetEventSlim or a spin with a time limit before asserting. Handlers added to
 * static events are removed in finally blocks so later tests don't see them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NorriLia.App;
using NorriLia.App.DTO;
using NorriLia.App.Protocol;
using Xunit;

namespace NorriLia.Tests
{
    // SkypeConnector's events and its Skype client are static: tests that use them share this
    // collection so they never run at the same time.
    [CollectionDefinition("SkypeConnector")]
    public class SkypeConnectorCollection { }

    // Runs on the SKYPE4COMLib stand-in: a session connected to the current user hears itself.
    [Collection("SkypeConnector")]
    public class SkypeConnectorTests
    {
        /// <summary>
        /// Upper limit for each wait on a callback. A wait that runs out returns false and fails
        /// its assert.
        /// </summary>
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        static string Me { get { return SkypeConnector.MyUserHandle; } }

        static SkypeConnector ConnectedToMyself(List<string> connecting = null)
        {
            // A fresh session name per connector keeps the messages of different tests apart.
            SkypeConnector connector = new SkypeConnector("test-" + Guid.NewGuid().ToString("N"));
            // Handles arrive on another thread, so the list is appended to under its own lock.
            if (connecting != null) connector.RemoteUserConnecting += handles => { lock (connecting) connecting.AddRange(handles); };
            connector.ConnectToUser(Me);
            return connector;
        }

        [Fact]
        public void BatchedAndImmediateMessagesReachTheListeners()
        {
            List<string> connecting = new List<string>();
            SkypeConnector connector = ConnectedToMyself(connecting);
            List<Message> moves = new List<Message>(), all = new List<Message>();
            ManualResetEventSlim movesDone = new ManualResetEventSlim(), allDone = new ManualResetEventSlim();
            // The typed listener gets only ObjectMoving messages. The general listener gets every
            // message, so it waits for three.
            connector.ListenTo<ObjectMoving>(m => { moves.Add(m); if (moves.Count == 2) movesDone.Set(); });
            connector.ListenToGeneral(m => { all.Add(m); if (all.Count == 3) allDone.Set(); });

            // SendMessage goes out with a timed batch. The test waits for both moves before
            // sending the non-delayed message, so the general listener sees a, b, c in that order.
            connector.SendMessage(new ObjectMoving { Name = "a", X = 1, Y = 2 });
            connector.SendMessage(new ObjectMoving { Name = "b", X = 3.5, Y = 4 });
            Assert.True(movesDone.Wait(Wait));
            connector.SendMessageNonDelayed(new ObjectRemoved { Name = "c" });
            Assert.True(allDone.Wait(Wait));

            Assert.Equal(new[] { "a", "b" }, moves.Cast<ObjectMoving>().Select(m => m.Name));
            Assert.Equal(3.5, ((ObjectMoving)moves[1]).X);
            Assert.Equal("c", Assert.IsType<ObjectRemoved>(all[2]).Name);
            Assert.All(all, m => Assert.Equal(Me, m.PartnerHandle));
            // Connecting to yourself raises RemoteUserConnecting once, carrying your own handle.
            Assert.Equal(new[] { Me }, connecting);
            Assert.True(SkypeConnector.IsAttached);
            Assert.True(connector.IsInitialized);
        }

        [Fact]
        public void BatchedMessagesSentWhileTheTimerSendsAllArriveInOrder()
        {
            SkypeConnector connector = ConnectedToMyself();
            List<int> received = new List<int>();
            connector.ListenTo<ObjectMoving>(m => received.Add((int)((ObjectMoving)m).X));

            // A tight loop over many timer ticks, so that appends meet the timer's sends.
            int count = 0;
            // Sends for one second. count ends as the number of messages sent, and each message
            // carries its index in X.
            System.Diagnostics.Stopwatch sending = System.Diagnostics.Stopwatch.StartNew();
            while (sending.ElapsedMilliseconds < 1000)
                connector.SendMessage(new ObjectMoving { Name = "a", X = count++, Y = 0 });
            // Waits for all messages to arrive, then a little longer so that a duplicate would
            // show up in the exact comparison below.
            SpinWait.SpinUntil(() => received.Count >= count, TimeSpan.FromSeconds(10));
            Thread.Sleep(300);

            // Every index must arrive once and in order: nothing lost, doubled or reordered.
            Assert.Equal(Enumerable.Range(0, count), received);
        }

        [Fact]
        public void SendFileDeliversStartProgressAndTheFile()
        {
            SkypeConnector connector = ConnectedToMyself();
            byte[] content = new byte[12345];
            // Seed 7 makes the content the same on every run.
            new Random(7).NextBytes(content);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(path, content);
            List<Message> events = new List<Message>();
            ManualResetEventSlim done = new ManualResetEventSlim();
            connector.ListenToGeneral(m => { events.Add(m); if (m is FileReceived) done.Set(); });
            try
            {
                connector.SendFile(path, new ImageSending { ToolName = "img1" });
                Assert.True(done.Wait(Wait));

                Assert.IsType<FileStartReceiving>(events[0]);
                // Progress comes in 5000-byte steps, so 12345 bytes give 5000, 10000 and 12345.
                // The start event, three progress events and the received file make five events.
                Assert.Equal(new long[] { 5000, 10000, 12345 }, events.OfType<FileReceivingProgress>().Select(p => p.ActualLength));
                FileReceived received = Assert.IsType<FileReceived>(events.Last());
                Assert.Equal(5, events.Count);
                // The bytes at LocalPath must match the original, and the ImageSending passed with
                // the file comes back attached to it.
                Assert.Equal(content, File.ReadAllBytes(received.LocalPath));
                Assert.Equal("img1", Assert.IsType<ImageSending>(received.AdditionalMessage).ToolName);
                Assert.Equal(((FileStartReceiving)events[0]).FileUid, received.FileUid);
            }
            finally
            {
                File.Delete(path);
                // Also removes the temp directory of this session.
                Directory.Delete(SkypeConnector.GetSessionTempDirectory(connector.SessionName), true);
            }
        }

        [Fact]
        public void FileOverFiveMegabytesIsRefused()
        {
            SkypeConnector connector = ConnectedToMyself();
            string path = Path.GetTempFileName();
            try
            {
                // SetLength makes a file one byte over 5 MB (5,242,881 bytes) without writing any
                // content.
                using (FileStream fs = File.OpenWrite(path)) fs.SetLength(5 * 1024 * 1024 + 1);
                // The exception is thrown synchronously from SendFile.
                Assert.Throws<TooBigFileException>(() => connector.SendFile(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void InvitationAndItsAcceptance()
        {
            SkypeConnector connector = ConnectedToMyself();
            Invitation received = null;
            string accepted = null;
            ManualResetEventSlim invited = new ManualResetEventSlim(), acceptedDone = new ManualResetEventSlim();
            // InvitationReceived is static, so the handler keeps only the invitation for this
            // test's session.
            MessageAccepted<Invitation> onInvitation = inv => { if (inv.SessionName == connector.SessionName) { received = inv; invited.Set(); } };
            MessageAccepted<InvitationAccepted> onAccepted = msg => { accepted = msg.SessionName; acceptedDone.Set(); };
            SkypeConnector.InvitationReceived += onInvitation;
            SkypeConnector.InvitationAccepted += onAccepted;
            try
            {
                connector.SendInvitationMessage(Me, new Invitation { SessionName = connector.SessionName, TargetUser = Me, BoardName = "Board;1", AllUsers = { Me } });
                Assert.True(invited.Wait(Wait));
                Assert.Equal("Board;1", received.BoardName);

                // The acceptance is keyed only by session name and reaches InvitationAccepted with
                // that name.
                SkypeConnector.SendInvitationAcceptedMessage(connector.SessionName);
                Assert.True(acceptedDone.Wait(Wait));
                Assert.Equal(connector.SessionName, accepted);
            }
            finally
            {
                SkypeConnector.InvitationReceived -= onInvitation;
                SkypeConnector.InvitationAccepted -= onAccepted;
            }
        }

        [Fact]
        public void CourseSearchIsAnsweredByAnInvitation()
        {
            // The teacher's side answers the search with an invitation carrying the course.
            SkypeConnector teacher = new SkypeConnector("test-" + Guid.NewGuid().ToString("N"));
            string courseId = Guid.NewGuid().ToString("N"), found = null;
            bool invitationRaised = false;
            ManualResetEventSlim foundDone = new ManualResetEventSlim();
            // The search arrives with the searcher's handle and the course id, and the answering
            // invitation goes back to that handle.
            SearchingForCourse onSearch = msg => teacher.SendInvitationMessage(msg.PartnerHandle,
                new Invitation { SessionName = teacher.SessionName, TargetUser = msg.PartnerHandle, BoardName = "b", CourseId = msg.CourseId });
            CourseFound onFound = id => { found = id; foundDone.Set(); };
            MessageAccepted<Invitation> onInvitation = inv => invitationRaised = true;
            SkypeConnector.SearchingForCourse += onSearch;
            SkypeConnector.CourseFound += onFound;
            SkypeConnector.InvitationReceived += onInvitation;
            try
            {
                SkypeConnector.SearchForCourse(courseId, Me);
                Assert.True(foundDone.Wait(Wait));
                // CourseFound reports the answering session's name, not the course id.
                Assert.Equal(teacher.SessionName, found);
                // An invitation that answers a search raises CourseFound instead of
                // InvitationReceived.
                Assert.False(invitationRaised);
            }
            finally
            {
                SkypeConnector.SearchingForCourse -= onSearch;
                SkypeConnector.CourseFound -= onFound;
                SkypeConnector.InvitationReceived -= onInvitation;
            }
        }

        [Fact]
        public void GetUserContactFindsTheUser()
        {
            UserContact contact = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            // Looks up the current user's own handle; the contact comes back through the callback.
            SkypeConnector.GetUserContact(Me, c => { contact = c; done.Set(); });
            Assert.True(done.Wait(Wait));
            Assert.Equal(Me, contact.Handle);
        }
    }
}
