/*
 * Messages that keep a shared board in sync when a tool is created, removed or selected, each
 * naming the tool. Fields are joined by ';', and numbers use the invariant culture. Free text such
 * as the XML goes through EncodeText, so its own ';' or '|' cannot split the message.
 */
using System.Globalization;

namespace NorriLia.App.Protocol
{
    /// <summary>
    /// A tool was added to a sub-board; Xml is the tool's _SaveV1() element.
    /// </summary>
    [MessageSign("OBJCREATE")]
    public class ObjectCreated : Message
    {
        #region Message Members

        public string Name { get; set; }
        public int SubBoardId { get; set; }
        public string Xml { get; set; }

        #endregion

        #region Message implementation

        /// <summary>
        /// Expects "name;subboard;xml" with the XML in Base64.
        /// </summary>
        public override void Deserialize(string data)
        {
            string[] datas = data.Split(';');
            Name = datas[0];
            // The sub-board id is written with the invariant culture in Serialize, so both ends
            // read the same digits.
            SubBoardId = int.Parse(datas[1], CultureInfo.InvariantCulture);
            // The XML is Base64, so any ';' inside it was encoded and cannot add extra fields to
            // the split.
            Xml = DecodeText(datas[2]);
        }

        public override string Serialize()
        {
            return string.Format("{0};{1};{2}", Name, SubBoardId.ToString(CultureInfo.InvariantCulture), EncodeText(Xml));
        }
        #endregion
    }

    [MessageSign("OBJREMOVE")]
    public class ObjectRemoved : Message
    {
        #region Message Members

        public string Name { get; set; }

        #endregion

        #region Message implementation

        public override void Deserialize(string data)
        {
            // The whole payload is the name, with no separator.
            Name = data;
        }

        public override string Serialize()
        {
            return Name;
        }
        #endregion
    }

    [MessageSign("OBJSELECT")]
    public class ObjectSelected : Message
    {
        #region Message Members

        public string Name { get; set; }
        public bool IsSelected { get; set; }

        #endregion

        #region Message implementation

        public override void Deserialize(string data)
        {
            string[] datas = data.Split(';');
            Name = datas[0];
            // Serialize writes the bool as "True" or "False", which bool.Parse reads back.
            IsSelected = bool.Parse(datas[1]);
        }

        public override string Serialize()
        {
            return string.Format("{0};{1}", Name, IsSelected);
        }
        #endregion
    }
}
