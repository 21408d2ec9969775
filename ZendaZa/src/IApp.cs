using System;

namespace ZendaZa {
    /// <summary>
    /// Represents a single testing session that can be repeated if a restart is requested
    /// </summary>
    public interface IApp {
        void Run();
        void Exit();
        void ScheduleShutdownTask(string name, System.Action task);
        /// <summary>
        /// Read after a session ends to decide whether the session runs again.
        /// </summary>
        bool Restart { get; set; }
        string Name { get; }
        string Version { get; }
    }
}
