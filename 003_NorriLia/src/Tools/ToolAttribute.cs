using System;
using System.Collections.Generic;

namespace NorriLia.Tools
{
    /// <summary>
    /// Names the Tool value a tool class draws. The Tool to type map is built once by reflection
    /// over every ITool class in this assembly that carries the attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ToolAttribute : Attribute
    {
        private Tool tool;

        public Tool Tool
        {
            get { return tool; }
        }

        public ToolAttribute(Tool tool)
        {
            this.tool = tool;
        }

        static Dictionary<Tool, Type> toolTypes = new Dictionary<Tool, Type>();

        static ToolAttribute()
        {
            foreach (Type type in typeof(ToolAttribute).Assembly.GetTypes())
            {
                if (typeof(ITool).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    object[] attributes = type.GetCustomAttributes(typeof(ToolAttribute), false);
                    if (attributes.Length > 0)
                    {
                        toolTypes.Add((attributes[0] as ToolAttribute).Tool, type);
                    }
                }
            }
        }

        /// <summary>
        /// Tool values without a class (Selector, Eraser, Rectangle, LineFP) throw
        /// KeyNotFoundException.
        /// </summary>
        public static Type GetToolType(Tool tool)
        {
            return toolTypes[tool];
        }
    }
}
