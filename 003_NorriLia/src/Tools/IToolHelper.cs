using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using NorriLia.Drawing;

namespace NorriLia.Tools
{
    /// <summary>
    /// Placement and the parameters every tool saves. Tools sit on a board canvas, so their
    /// position is Canvas.Left and Canvas.Top. Numbers are written in the invariant culture, so a
    /// file saved on one machine loads on another.
    /// </summary>
    public static class IToolHelper
    {
        #region Placement

        /// <summary>
        /// Canvas.GetLeft gives NaN for a tool that was never placed, and that NaN is saved as it
        /// is.
        /// </summary>
        public static double GetLeft(this ITool tool)
        {
            return Canvas.GetLeft(tool as UIElement);
        }

        public static void SetLeft(this ITool tool, double left)
        {
            Canvas.SetLeft(tool as UIElement, left);
        }

        public static double GetTop(this ITool tool)
        {
            return Canvas.GetTop(tool as UIElement);
        }

        public static void SetTop(this ITool tool, double top)
        {
            Canvas.SetTop(tool as UIElement, top);
        }

        /// <summary>
        /// PointShape tools keep Width and Height at NaN: they take the size of their geometry.
        /// </summary>
        public static void SetWidth(this ITool tool, double width)
        {
            (tool as FrameworkElement).Width = width;
        }

        public static void SetHeight(this ITool tool, double height)
        {
            (tool as FrameworkElement).Height = height;
        }

        #endregion

        #region Load and save

        /// <summary>
        /// Adds the name, position, size, sub-board, stroke and fill; for a ToolBase also its font,
        /// and for an ITextTool its text. A tool without fill, which some read as transparent,
        /// writes no fill attribute.
        /// </summary>
        public static void SerializeStandardParams(this ITool tool, XElement element)
        {
            // Every ITool passed here must also be a FrameworkElement, because the width line
            // below dereferences this cast.
            var frameworkElement = tool as FrameworkElement;

            element.Add(new XAttribute("name", tool.ToolName));
            element.Add(new XAttribute("x", ToString(tool.GetLeft())));
            element.Add(new XAttribute("y", ToString(tool.GetTop())));
            // PointShape tools hold NaN here. It is kept as "NaN", so on load they are still sized
            // by their geometry.
            element.Add(new XAttribute("width", ToString(frameworkElement.Width)));
            element.Add(new XAttribute("height", ToString(frameworkElement.Height)));
            element.Add(new XAttribute("subBoard", tool.SubBoardId.ToString(CultureInfo.InvariantCulture)));
            // Color.ToString writes "#AARRGGBB", which is the form ToColor reads back.
            element.Add(new XAttribute("strokeColor", tool.StrokeColor.ToString(CultureInfo.InvariantCulture)));
            element.Add(new XAttribute("strokeThickness", ToString(tool.StrokeThickness)));
            // The stroke type is saved by member name. Enum.Parse on load is case-sensitive, so
            // renaming a StrokeType member stops older files from loading.
            element.Add(new XAttribute("strokeType", tool.StrokeType.ToString()));
            // A fill with alpha 0 is left out as well, so it loads back as null rather than as a
            // transparent color.
            if (tool.FillColor.HasValue && tool.FillColor.Value.A != 0)
            {
                element.Add(new XAttribute("fillColor", tool.FillColor.Value.ToString(CultureInfo.InvariantCulture)));
            }

            if (tool is ToolBase)
            {
                var toolBase = tool as ToolBase;
                element.Add(new XAttribute("fontFamily", toolBase.FontFamily.Source));
                element.Add(new XAttribute("fontSize", ToString(toolBase.FontSize)));
                // The invariant converters write names such as "Bold" and "Italic" whatever the UI
                // language is.
                element.Add(new XAttribute("fontWeight", new FontWeightConverter().ConvertToInvariantString(toolBase.FontWeight)));
                element.Add(new XAttribute("fontStyle", new FontStyleConverter().ConvertToInvariantString(toolBase.FontStyle)));
                element.Add(new XAttribute("underline", toolBase.TextDecorations == TextDecorations.Underline));
                // Gradient and other non-solid brushes write no foreground, so loading keeps the
                // tool's own.
                if (toolBase.Foreground is SolidColorBrush)
                {
                    element.Add(new XAttribute("foreground", (toolBase.Foreground as SolidColorBrush).Color.ToString(CultureInfo.InvariantCulture)));
                }
            }

            // A null text writes nothing, so loading keeps whatever text the tool already has.
            if (tool is ITextTool && (tool as ITextTool).Text != null)
            {
                element.Add(new XAttribute("text", (tool as ITextTool).Text));
            }
        }

        /// <summary>
        /// Reads back what SerializeStandardParams wrote. A missing attribute leaves the tool's own
        /// value, except fill: no fill attribute means no fill.
        /// </summary>
        public static void DeserializeStandardParams(this ITool tool, XElement element)
        {
            // Each attribute is applied only when it is present, so a partial element loads over
            // the tool's current values.
            if (element.Attribute("name") != null)
                tool.ToolName = element.Attribute("name").Value;
            if (element.Attribute("x") != null)
                tool.SetLeft(ToDouble(element.Attribute("x").Value));
            if (element.Attribute("y") != null)
                tool.SetTop(ToDouble(element.Attribute("y").Value));
            if (element.Attribute("width") != null)
                tool.SetWidth(ToDouble(element.Attribute("width").Value));
            if (element.Attribute("height") != null)
                tool.SetHeight(ToDouble(element.Attribute("height").Value));
            // int.Parse and the parsers below throw on malformed text, so the load stops at the
            // first bad attribute.
            if (element.Attribute("subBoard") != null)
                tool.SubBoardId = int.Parse(element.Attribute("subBoard").Value, CultureInfo.InvariantCulture);
            if (element.Attribute("strokeColor") != null)
                tool.StrokeColor = ToColor(element.Attribute("strokeColor").Value);
            if (element.Attribute("strokeThickness") != null)
                tool.StrokeThickness = ToDouble(element.Attribute("strokeThickness").Value);
            if (element.Attribute("strokeType") != null)
                tool.StrokeType = (StrokeType)Enum.Parse(typeof(StrokeType), element.Attribute("strokeType").Value);
            // This is always assigned, so an element without fillColor clears any fill the tool
            // had.
            tool.FillColor = element.Attribute("fillColor") != null ? ToColor(element.Attribute("fillColor").Value) : (Color?)null;

            if (tool is ToolBase)
            {
                var toolBase = tool as ToolBase;
                if (element.Attribute("fontFamily") != null)
                    toolBase.FontFamily = new FontFamily(element.Attribute("fontFamily").Value);
                if (element.Attribute("fontSize") != null)
                    toolBase.FontSize = ToDouble(element.Attribute("fontSize").Value);
                if (element.Attribute("fontWeight") != null)
                    toolBase.FontWeight = (FontWeight)new FontWeightConverter().ConvertFromInvariantString(element.Attribute("fontWeight").Value);
                if (element.Attribute("fontStyle") != null)
                    toolBase.FontStyle = (FontStyle)new FontStyleConverter().ConvertFromInvariantString(element.Attribute("fontStyle").Value);
                if (element.Attribute("underline") != null)
                    toolBase.TextDecorations = (bool)element.Attribute("underline") ? TextDecorations.Underline : null;
                if (element.Attribute("foreground") != null)
                    toolBase.Foreground = new SolidColorBrush(ToColor(element.Attribute("foreground").Value));
            }

            if (tool is ITextTool && element.Attribute("text") != null)
            {
                (tool as ITextTool).Text = element.Attribute("text").Value;
            }
        }

        private static string ToString(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static double ToDouble(string value)
        {
            // This parses in the invariant culture to match ToString above; a comma-decimal
            // culture would misread "1.5".
            return double.Parse(value, CultureInfo.InvariantCulture);
        }

        private static Color ToColor(string value)
        {
            // This reads "#AARRGGBB" and named colors, and throws FormatException on any other
            // text.
            return (Color)ColorConverter.ConvertFromString(value);
        }

        #endregion
    }
}
