namespace ZendaZa {
    /// <summary>
    /// Shares its name with System.Windows.Forms.DialogResult, and its numbers differ from Yes
    /// onward (Yes is 5 here, 6 there). A cast between the two therefore does not keep the meaning.
    /// </summary>
    public enum DialogResult {
        None = 0,
        OK = 1,
        Cancel = 2,
        Quit = 3,
        Retry = 4,
        Yes = 5,
        No = 6,
        Pass = 7,
        Fail = 8,
        // Repair: the operator sends the phone to repair.
        REPAIR = 9
    }
}
