/*
 * Round-trips every protocol message kind through MessagesPool. Each message is serialized with
 * ConstructMessage, and the results are joined into one "|"-terminated batch. ParseMessages then
 * reads the batch back and must yield the same kinds with the same values, stamped with the given
 * partner handle. The current culture is de-DE during this, so numbers must not pick up its comma
 * decimal separator. A second test expects an unknown tag to make the whole parse throw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NorriLia.App.Protocol;
using Xunit;

namespace NorriLia.Tests
{
    public class MessagesTests
    {
        /// <summary>
        /// The values include fractions, negatives, an empty string, ";", "|", a newline and
        /// non-ASCII letters, so the format's separators and escaping are exercised. FileMessage
        /// carries a whole serialized ImageSending inside it.
        /// </summary>
        static List<Message> AllSentKinds()
        {
            return new List<Message>
            {
                new Invitation { SessionName = "s1", TargetUser = "bob", BoardName = "Board;1", CourseId = "42", AllUsers = { "ann", "bob" } },
                new InvitationAccepted { SessionName = "s1" },
                new HasAnybodySeenMyCourse { CourseId = "42" },
                new Ping(),
                new PingResponse { UniqueId = "p-1" },
                new RemoteUserConnected { UserHandle = "bob" },
                new TerminateUser { UserHandle = "bob" },
                new CursorMove { X = 1.5, Y = -2.25 },
                new FLineStart { X = 3, Y = 4.5 },
                new Freeline { X = 5.5, Y = 6 },
                new SubBoardSwitched { SubBoardId = 3 },
                new RemoveSubBoard { SubBoardId = 2 },
                new SendingFileAsBoard(),
                new SyncGeometry { ToolName = "line1", GeometryString = "M0,0 L1.5,2" },
                new ObjectZOrderChanging { ToolName = "ell1", ChangeType = ObjectZOrderChanging.Type.SendBackward },
                new FileMessage { FileSize = 12345, FileUid = Guid.NewGuid(), FileName = "a;b|c.png",
                    SerializedAdditionalMessage = MessagesPool.ConstructMessage(new ImageSending { ToolName = "img1" }) },
                new FileChunk { Base64Chunk = Convert.ToBase64String(new byte[] { 1, 2, 250 }), FileUid = Guid.NewGuid() },
                new ObjectMoving { Name = "ell1", X = 10.5, Y = -3 },
                new ObjectResizing { Name = "ell1", X = 1, Y = 2, Width = 30.25, Height = 40 },
                new ObjectTextChanging { Name = "txt1", Text = "a;b|c\nд ü" },
                new ObjectPropsChanged { Name = "ell1", FillColor = "", StrokeColor = "#FF112233", StrokeThickness = 2.5, StrokeType = "Dash" },
                new ObjectTextParamsChanging { Name = "txt1", Color = "#FF000000", FontFamily = "Segoe UI", IsBold = true, IsUnderline = true, Size = 14.5 },
                new MultiLinePointOperation { ToolName = "ml1", PointOperation = MultiLinePointOperation.Operation.VertexAdded, X = 7.5, Y = 8 },
                new ImageSending { ToolName = "img1" },
                new ObjectCreated { Name = "ell1", SubBoardId = 2, Xml = "<Ellipse Text=\"x;y|z\" />" },
                new ObjectRemoved { Name = "ell1" },
                new ObjectSelected { Name = "ell1", IsSelected = true },
            };
        }

        [Fact]
        public void EveryKindSurvivesABatchOnACommaDecimalCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                List<Message> sent = AllSentKinds();
                // Each message is followed by "|", so the batch ends with one too.
                string batch = string.Concat(sent.Select(m => MessagesPool.ConstructMessage(m) + "|"));

                List<Message> received = MessagesPool.ParseMessages(batch, "ann");

                Assert.Equal(sent.Count, received.Count);
                for (int i = 0; i < sent.Count; i++)
                {
                    // The parser stamps "ann" on every received message, so each sent message gets
                    // it too before the comparison.
                    sent[i].PartnerHandle = "ann";
                    Assert.IsType(sent[i].GetType(), received[i]);
                    // strict compares every public member in both directions, so a member the
                    // parser drops or adds fails the test.
                    Assert.Equivalent(sent[i], received[i], strict: true);
                }
                FileMessage file = (FileMessage)received.OfType<FileMessage>().Single();
                // The nested message is kept as text and parses on its own.
                Assert.Equal("img1", ((ImageSending)MessagesPool.ParseMessages(file.SerializedAdditionalMessage, "ann")[0]).ToolName);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void UnknownTagThrows()
        {
            // The first message is valid, yet the unknown second tag still makes the call throw.
            Assert.Throws<InvalidOperationException>(() => MessagesPool.ParseMessages("OBJREMOVE ell1|NOSUCHTAG x", "ann"));
        }
    }
}
