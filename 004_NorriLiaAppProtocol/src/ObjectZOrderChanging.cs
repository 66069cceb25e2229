/*
 * Asks for a change in an object's drawing order under "OBJZIND", sending the change kind and a
 * tool name as "kind;name".
 */
using System;

namespace NorriLia.App.Protocol
{
    [MessageSign("OBJZIND")]
    public class ObjectZOrderChanging : Message
    {
        /// <summary>
        /// Values travel by member name, so renaming a member changes the wire text while
        /// reordering does not.
        /// </summary>
        public enum Type { BringToFront, BringForward, SendToBack, SendBackward }
        #region Message Members

        private Type changeType;
        private string toolName;

        public Type ChangeType
        {
            get { return changeType; }
            set { changeType = value; }
        }
        public string ToolName
        {
            get { return toolName; }
            set { toolName = value; }
        }

        #endregion

        #region Message implementation

        public override void Deserialize(string data)
        {
            string[] datas = data.Split(new char[] { ';' });
            // Enum.Parse reads the name ToString wrote, so "SendToBack;pen" gives SendToBack; an
            // unknown name throws ArgumentException.
            ChangeType = (Type)Enum.Parse(typeof(Type), datas[0]);
            ToolName = datas[1];
        }

        public override string Serialize()
        {
            return string.Format("{0};{1}", ChangeType.ToString(), ToolName);
        }
        #endregion
    }
}
