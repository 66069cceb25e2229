/*
 * Shared contract for tools placed on a Board and its Canvas, carrying stroke and fill styling, a
 * sub-board id, remote-selection state and the Tool kind, with CloneFrom taking another ITool as
 * its source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorriLia.Drawing;

namespace NorriLia.Tools
{
    public interface ITool
    {
        Board BoardParent { get; set; }
        Canvas BoardDesignerParent { get; }

        string ToolName { get; set; }

        int SubBoardId { get; set; }

        bool IsRemote { get; set; }
        bool IsRemoteSelected { get; set; }
		string LastSelectionOwner { get; set; }
        
        Point ClickedPoint { get; set; }

        void ShowSelector();
        void HideSelector();

        double StrokeThickness { get; set; }
        Color StrokeColor { get; set; }
        StrokeType StrokeType { get; set; }
        /// <summary>
        /// Nullable, so a tool can have no fill color at all.
        /// </summary>
        Color? FillColor { get; set; }

		Tool ToolType { get; set; }
		void CloneFrom(ITool tool);
    }
}
