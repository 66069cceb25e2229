/*
 * Defines wire messages, each tagged with a MessageSign and carrying its payload as one string.
 * Each Serialize writes what the matching Deserialize reads back, so the two must change together;
 * integer ids use the invariant culture so they parse the same on every machine.
 */
using System;
using System.Globalization;

namespace NorriLia.App.Protocol
{
    [MessageSign("REMOVESUBBOARD")]
    public class RemoveSubBoard : Message
    {
        public int SubBoardId { get; set; }
        public override string Serialize()
        {
            return SubBoardId.ToString(CultureInfo.InvariantCulture);
        }

        public override void Deserialize(string data)
        {
            // Throws on text that isn't a whole number or that lies outside the int range.
            SubBoardId = int.Parse(data, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Save what you have as board.
    /// </summary>
    [MessageSign("FILEASBOARD")]
    public class SendingFileAsBoard : Message
    {

    }

    [MessageSign("SUBSWITCH")]
    public class SubBoardSwitched : Message
    {
        public int SubBoardId { get; set; }

        public override void Deserialize(string data)
        {
            SubBoardId = int.Parse(data, CultureInfo.InvariantCulture);
        }

        public override string Serialize()
        {
            return SubBoardId.ToString(CultureInfo.InvariantCulture);
        }
    }

    [MessageSign("SGM")]
    public class SyncGeometry : Message
    {
        public string GeometryString { get; set; }
        public string ToolName { get; set; }

        public override void Deserialize(string data)
        {
            string[] datas = data.Split(new[] { '@' }, 2);
            ToolName = datas[0];
            // Only the first '@' separates, so the geometry keeps any of its own. With no '@',
            // datas has one entry and this index throws.
            GeometryString = datas[1];
        }

        public override string Serialize()
        {
            // ToolName "pen" with geometry "1@2" gives "pen@1@2", which splits back into "pen" and
            // "1@2"; a ToolName holding '@' would not round-trip.
            return string.Format("{0}@{1}", ToolName, GeometryString);
        }
    }

    [MessageSign("KICKOFF")]
    public class TerminateUser : Message
    {
        public string UserHandle { get; set; }

        public override void Deserialize(string data)
        {
            // The whole payload is the handle, with no separator or trimming.
            UserHandle = data;
        }

        public override string Serialize()
        {
            return UserHandle;
        }
    }
}
