namespace cmd
{
    // User request areas; the server replies on area + 1.
    public enum L_MainCmdID
    {
        CS_USER_LOGIN = 0,
        CS_USER_UPDATE_DEVICE = 12
    }
}
