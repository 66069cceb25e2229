/*
 * Messages that carry live edits of a board tool, each naming the tool and giving its new values:
 * position, bounds, text, fill and stroke, text formatting, multi-line vertices, or the tool that
 * shows a sent picture. Each Serialize writes its fields joined by ';' in the same order its
 * Deserialize reads them back. Numbers use the invariant culture, so the decimal mark is '.' and
 * never a separator, and free text goes through EncodeText. Changing a field means changing both
 * methods of that class together.
 */
using System;
using System.Globalization;

namespace NorriLia.App.Protocol
{
    [MessageSign("OBJMOVE")]
    public class ObjectMoving : Message
    {
        #region Message Members

        public string Name { get; set; }
        public double X { get; set; }
        public double Y { get; set; }

        #endregion

        #region Message implementation

        public override void Deserialize(string data)
        {
            // Expects "name;x;y". For example, "line1;10.5;20" gives X 10.5 and Y 20.
            string[] datas = data.Split(';');
            Name = datas[0];
            X = double.Parse(datas[1], CultureInfo.InvariantCulture);
            Y = double.Parse(datas[2], CultureInfo.InvariantCulture);
        }

        public override string Serialize()
        {
            // Invariant formatting writes 10.5 as "10.5" on every machine, matching the parse
            // above.
            return string.Format("{0};{1};{2}", Name, X.ToString(CultureInfo.InvariantCulture), Y.ToString(CultureInfo.InvariantCulture));
        }
        #endregion
    }

    /// <summary>
    /// Carries the position along with the size, so one message sets the tool's whole bounds.
    /// </summary>
    [MessageSign("OBJRESIZE")]
    public class ObjectResizing : Message
    {
        #region Message Members

        public string Name { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        #endregion

        #region Message implementation

        public override void Deserialize(string data)
        {
            // Expects five fields; a payload with fewer throws IndexOutOfRangeException at the
            // first missing index.
            string[] datas = data.Split(';');
            Name = datas[0];
            X = double.Parse(datas[1], CultureInfo.InvariantCulture);
            Y = double.Parse(datas[2], CultureInfo.InvariantCulture);
            Width = double.Parse(datas[3], CultureInfo.InvariantCulture);
            Height = double.Parse(datas[4], CultureInfo.InvariantCulture);
        }

        public override string Serialize()
        {
            return string.Format("{0};{1};{2};{3};{4}", Name,
                X.ToString(CultureInfo.InvariantCulture),
                Y.ToString(CultureInfo.InvariantCulture),
                Width.ToString(CultureInfo.InvariantCulture),
                Height.ToString(CultureInfo.InvariantCulture));
        }
        #endregion
    }

    [MessageSign("OBJTEXT")]
    public class ObjectTextChanging : Message
    {
        #region Message Members

        public string Name { get; set; }
        public string Text { get; set; }

        #endregion

        #region Message implementation

        /// <summary>
        /// Expects "name;text" with the text in Base64.
        /// </summary>
        public override void Deserialize(string data)
        {
            string[] datas = data.Split(';');
            Name = datas[0];
            // DecodeText reverses EncodeText, so the text may hold ';' or '|'.
            Text = DecodeText(datas[1]);
        }

        public override string Serialize()
        {
            // EncodeText writes a null Text as empty, so it comes back as "" rather than null.
            return string.Format("{0};{1}", Name, EncodeText(Text));
        }
        #endregion
    }

    [MessageSign("OBJPROPS")]
    public class ObjectPropsChanged : Message
    {
        #region Message Members

        public string Name { get; set; }
        /// <summary>
        /// Color text, empty for no fill.
        /// </summary>
        public string FillColor { get; set; }
        public string StrokeColor { get; set; }
        public double StrokeThickness { get; set; }
        /// <summary>
        /// Name of a NorriLia.Drawing.StrokeType member.
        /// </summary>
        public string StrokeType { get; set; }

        #endregion

        #region Message implementation

        public override void Deserialize(string data)
        {
            // Expects "name;fill;stroke;thickness;type". The colors travel as raw text, so they
            // must not contain ';'. An empty fill is just an empty field, as in
            // "a;;Black;1;Solid".
            string[] datas = data.Split(';');
            Name = datas[0];
            FillColor = datas[1];
            StrokeColor = datas[2];
            StrokeThickness = double.Parse(datas[3], CultureInfo.InvariantCulture);
            // The member name is kept as text here; turning it into a StrokeType is left to the
            // receiver.
            StrokeType = datas[4];
        }

        public override string Serialize()
        {
            return string.Format("{0};{1};{2};{3};{4}", Name, FillColor, StrokeColor,
                StrokeThickness.ToString(CultureInfo.InvariantCulture), StrokeType);
        }
        #endregion
    }

    [MessageSign("OBJTEXTPARAMS")]
    public class ObjectTextParamsChanging : Message
    {
        #region Message Members

        public string Name { get; set; }
        public string Color { get; set; }
        public string FontFamily { get; set; }
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderline { get; set; }
        public double Size { get; set; }

        #endregion

        #region Message implementation

        /// <summary>
        /// The font family may be a list or a URI, so it travels in Base64.
        /// </summary>
        public override void Deserialize(string data)
        {
            string[] datas = data.Split(';');
            Name = datas[0];
            Color = datas[1];
            FontFamily = DecodeText(datas[2]);
            // string.Format in Serialize writes these bools as "True" or "False", which bool.Parse
            // accepts.
            IsBold = bool.Parse(datas[3]);
            IsItalic = bool.Parse(datas[4]);
            IsUnderline = bool.Parse(datas[5]);
            Size = double.Parse(datas[6], CultureInfo.InvariantCulture);
        }

        public override string Serialize()
        {
            // The font family is the only Base64 field here; the color and the flags are sent as
            // written.
            return string.Format("{0};{1};{2};{3};{4};{5};{6}", Name, Color, EncodeText(FontFamily),
                IsBold, IsItalic, IsUnderline, Size.ToString(CultureInfo.InvariantCulture));
        }
        #endregion
    }

    [MessageSign("MLPOINT")]
    public class MultiLinePointOperation : Message
    {
        /// <summary>
        /// Sent by name, as ObjectZOrderChanging.Type is.
        /// </summary>
        public enum Operation { VertexAdded, VertexRemoved }

        #region Message Members

        public string ToolName { get; set; }
        public Operation PointOperation { get; set; }
        /// <summary>
        /// The added vertex; unused for VertexRemoved, which drops the last one.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }

        #endregion

        #region Message implementation

        public override void Deserialize(string data)
        {
            string[] datas = data.Split(';');
            ToolName = datas[0];
            // Enum.Parse matches the name case-sensitively, so "VertexRemoved" works, and an
            // unknown name throws ArgumentException.
            PointOperation = (Operation)Enum.Parse(typeof(Operation), datas[1]);
            X = double.Parse(datas[2], CultureInfo.InvariantCulture);
            Y = double.Parse(datas[3], CultureInfo.InvariantCulture);
        }

        public override string Serialize()
        {
            // The operation is written by name. X and Y are always sent, even for VertexRemoved,
            // so the payload keeps four fields.
            return string.Format("{0};{1};{2};{3}", ToolName, PointOperation,
                X.ToString(CultureInfo.InvariantCulture), Y.ToString(CultureInfo.InvariantCulture));
        }
        #endregion
    }

    /// <summary>
    /// Travels with a picture file (SendFile) to say which image tool shows it.
    /// </summary>
    [MessageSign("IMAGESEND")]
    public class ImageSending : Message
    {
        #region Message Members

        public string ToolName { get; set; }

        #endregion

        #region Message implementation

        public override void Deserialize(string data)
        {
            // The whole payload is the tool name.
            ToolName = data;
        }

        public override string Serialize()
        {
            return ToolName;
        }
        #endregion
    }
}
