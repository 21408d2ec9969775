/*
 * Three compensation levels, numbered 0 to 2, with None as the zero default.
 */
namespace ZendaZa {
    public enum CapacitanceCompensation {
        None = 0,
        Low   = 1,
        High  = 2,
    }
}
