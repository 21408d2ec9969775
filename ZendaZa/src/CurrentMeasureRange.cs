/*
 * Three fixed current measurement ranges plus Auto, numbered 0 to 3.
 */
namespace ZendaZa {
    public enum CurrentMeasureRange {
        Low = 0,
        Mid = 1,
        High = 2,
        Auto = 3
    }
}
