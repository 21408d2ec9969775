using System;

namespace ZendaZa {
    /// <summary>
    /// Predicate function which returns a value that can be used to determine the next action
    /// </summary>
    public delegate ReturnType Checker<ReturnType>();
}
