// User request areas of the password reset; the server replies on area + 1.
public static class LoadFormat
{
    public const int ResetPasswd = 8;
    public const int RequestCode = 10;
}
