/*
 * Gives a tool an editable Text property plus calls that begin and end text editing.
 */
namespace NorriLia.Tools
{
    public interface ITextTool
    {
        void BeginTextEditing();

        void EndTextEditing();

        string Text { get; set; }
    }
}
