/*
 * Two ways a current limit can act, with Limit as the zero default.
 */
namespace ZendaZa {
    public enum CurrentLimitType {
        Limit = 0,
        Trip = 1
    }
}
