/// <summary>
/// Holds twenty static readonly byte arrays, which can only be assigned in a static initializer or
/// constructor, and thirteen read-only string properties. Each property calls StringTable.lg with
/// its own distinct integer every time it is read, so nothing is cached here and each read repeats
/// that call. The labels and messages are independent of the byte arrays and of each other, so
/// adding a label means adding a property with a new integer argument.
/// </summary>
internal static class TextConstants
{
    #region Resource blocks
    internal static readonly byte[] ResourceBlock01;
    internal static readonly byte[] ResourceBlock02;
    internal static readonly byte[] ResourceBlock03;
    internal static readonly byte[] ResourceBlock04;
    internal static readonly byte[] ResourceBlock05;
    internal static readonly byte[] ResourceBlock06;
    internal static readonly byte[] ResourceBlock07;
    internal static readonly byte[] ResourceBlock08;
    internal static readonly byte[] ResourceBlock09;
    internal static readonly byte[] ResourceBlock10;
    internal static readonly byte[] ResourceBlock11;
    internal static readonly byte[] ResourceBlock12;
    internal static readonly byte[] ResourceBlock13;
    internal static readonly byte[] ResourceBlock14;
    internal static readonly byte[] ResourceBlock15;
    internal static readonly byte[] ResourceBlock16;
    internal static readonly byte[] ResourceBlock17;
    internal static readonly byte[] ResourceBlock18;
    internal static readonly byte[] ResourceBlock19;
    internal static readonly byte[] ResourceBlock20;
    #endregion

    #region Labels
    internal static string ProductName
    {
        get { return StringTable.lg(4768); }
    }
    internal static string VersionLabel
    {
        get { return StringTable.lg(4829); }
    }
    internal static string CompanyLabel
    {
        get { return StringTable.lg(4815); }
    }
    internal static string CopyrightLabel
    {
        get { return StringTable.lg(4862); }
    }
    internal static string DescriptionLabel
    {
        get { return StringTable.lg(4844); }
    }
    internal static string ErrorMessage
    {
        get { return StringTable.lg(4883); }
    }
    internal static string WarningMessage
    {
        get { return StringTable.lg(4871); }
    }
    internal static string SuccessMessage
    {
        get { return StringTable.lg(4914); }
    }
    internal static string PathLabel
    {
        get { return StringTable.lg(4910); }
    }
    internal static string FileNameLabel
    {
        get { return StringTable.lg(4900); }
    }
    internal static string ConfigLabel
    {
        get { return StringTable.lg(4945); }
    }
    internal static string HeaderLabel
    {
        get { return StringTable.lg(4987); }
    }
    internal static string FooterLabel
    {
        get { return StringTable.lg(4972); }
    }
    #endregion
}
