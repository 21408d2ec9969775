using System.Linq;

namespace Pritatro.DraleBex.Calc
{
    /// <summary>
    /// This is for doing a lookup on a list separate from an options array.
    /// </summary>
    public enum lookupBy
    {
        /// <summary>
        /// Used when you would like to lookup a value and start at the beginning of the list.
        /// </summary>
        IndexAboveValue,
        /// <summary>
        /// Used when you would like to lookup a value and start at the end of the list.
        /// </summary>
        IndexBelowValue,
        /// <summary>
        /// Used when you would like to look up the closest value from your desired value
        /// whether it be greater than or less than your desired value.
        /// </summary>
        Closest,
    }

    /// <summary>
    /// Sort Order -> Self Explanatory
    /// </summary>
    public enum sortOrder
    {
        /// <summary>
        /// The list should be sorted in Ascending Order.
        /// </summary>
        ascending,
        /// <summary>
        /// The list should be sorted in Descending Order.
        /// </summary>
        descending,
    }

    /// <summary>
    /// Selects the window applied to a signal before transformation; NONE leaves it unwindowed.
    /// </summary>
    public enum WindowFunction
    {
        HANNING,
        HAMMING,
        BLACKMAN_HARRIS,
        EXACT_BLACKMAN,
        BLACKMAN,
        FLAPTOP,
        /// <summary>
        /// Names start with an underscore because an identifier cannot begin with a digit.
        /// </summary>
        _4TERM_B_HARRIS,
        _7TERM_B_HARRIS,
        LOW_SIDEBAND,
        /// <summary>
        /// Kept last so the other members keep their implicit numeric values.
        /// </summary>
        NONE
    }
}
