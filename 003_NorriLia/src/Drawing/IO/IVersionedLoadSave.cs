/*
 * Implementers save themselves to an XElement and load back from one under a parent Board.
 */
using System.Xml.Linq;

namespace NorriLia.Drawing.IO
{
    public interface IVersionedLoadSave
    {
		XElement _SaveV1();
        void _LoadV1(XElement element, Board parent);
    }
}
