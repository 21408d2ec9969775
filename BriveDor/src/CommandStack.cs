using System.Collections.Generic;

namespace BriveDor
{
    /// <summary>
    /// Instrument commands gathered to be sent in one write, joined by the separator (";" unless
    /// another is given).
    /// </summary>
    public class CommandStack
    {
        private readonly List<string> commands = new List<string>();
        private readonly string separator;

        public CommandStack() : this(";") { }

        public CommandStack(string separator)
        {
            this.separator = separator;
        }

        public int Count { get { return commands.Count; } }

        public void Add(string command)
        {
            if (!string.IsNullOrEmpty(command))
            {
                commands.Add(command);
            }
        }

        public void Add(CommandStack stack)
        {
            Add(stack.ToString());
        }

        public void Clear()
        {
            commands.Clear();
        }

        public bool IsEmpty()
        {
            return commands.Count == 0;
        }

        public override string ToString()
        {
            return string.Join(separator, commands);
        }
    }
}
