using System.IO;
using NorriLia.App.Protocol;

namespace NorriLia.App.DTO
{
    /// <summary>
    /// A file being received: where its chunks go and how much of it has arrived.
    /// </summary>
    public class FileReceiving
    {
        public FileStream FileStream { get; set; }
        public FileMessage Message { get; set; }
        public long AlreadyWrittenLength { get; set; }
    }
}
