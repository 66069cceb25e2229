using System;
using System.Globalization;

namespace NorriLia.App.Protocol
{
    /// <summary>
    /// Announces a file; its chunks follow as FileChunk messages with the same FileUid.
    /// </summary>
    [MessageSign("FILE")]
    public class FileMessage : Message
    {
        #region Message Members

        public long FileSize { get; set; }
        public Guid FileUid { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// A whole message (tag and payload) that travels with the file, or null.
        /// </summary>
        public string SerializedAdditionalMessage { get; set; }

        #endregion

        #region Message implementation

        /// <summary>
        /// Expects "size;uid;name;additional", the last two Base64. A missing additional message
        /// comes back empty.
        /// </summary>
        public override void Deserialize(string data)
        {
            string[] datas = data.Split(';');
            FileSize = long.Parse(datas[0], CultureInfo.InvariantCulture);
            FileUid = Guid.Parse(datas[1]);
            FileName = DecodeText(datas[2]);
            SerializedAdditionalMessage = DecodeText(datas[3]);
        }

        public override string Serialize()
        {
            return string.Format("{0};{1};{2};{3}",
                FileSize.ToString(CultureInfo.InvariantCulture),
                FileUid,
                EncodeText(FileName),
                EncodeText(SerializedAdditionalMessage));
        }
        #endregion
    }

    [MessageSign("FILECHUNK")]
    public class FileChunk : Message
    {
        #region Message Members

        public string Base64Chunk { get; set; }
        public Guid FileUid { get; set; }

        #endregion

        #region Message implementation

        /// <summary>
        /// The chunk is Base64 already, so it holds neither ';' nor '|'.
        /// </summary>
        public override void Deserialize(string data)
        {
            string[] datas = data.Split(';');
            Base64Chunk = datas[0];
            FileUid = Guid.Parse(datas[1]);
        }

        public override string Serialize()
        {
            return string.Format("{0};{1}", Base64Chunk, FileUid);
        }
        #endregion
    }

    // The three below are raised locally by SkypeConnector while a file arrives and are never
    // sent, so they keep the empty payload.

    [MessageSign("FILESTART")]
    public class FileStartReceiving : Message
    {
        #region Message Members

        public Message AdditionalMessage { get; set; }
        public Guid FileUid { get; set; }

        #endregion
    }

    [MessageSign("FILEPROGRESS")]
    public class FileReceivingProgress : Message
    {
        #region Message Members

        public long FullLength { get; set; }
        public long ActualLength { get; set; }
        public Message AdditionalMessage { get; set; }
        public Guid FileUid { get; set; }

        #endregion
    }

    [MessageSign("FILERECEIVED")]
    public class FileReceived : Message
    {
        #region Message Members

        public string LocalPath { get; set; }
        public Message AdditionalMessage { get; set; }
        public Guid FileUid { get; set; }

        #endregion
    }
}
