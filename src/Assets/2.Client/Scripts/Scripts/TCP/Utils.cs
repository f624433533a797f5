using System.Text.RegularExpressions;

// Input checks of the account panels.
public static class Utils
{
    public static bool EmailCheck(string email)
    {
        return !string.IsNullOrEmpty(email) && Regex.IsMatch(email, @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");
    }

    /// <summary>6 to 16 characters, letters and digits, with at least one of each.</summary>
    public static bool isNumAndEnch(string s)
    {
        return !string.IsNullOrEmpty(s) && Regex.IsMatch(s, @"^(?=.*[0-9])(?=.*[A-Za-z])[0-9A-Za-z]{6,16}$");
    }

    public static bool isNum(string s)
    {
        return !string.IsNullOrEmpty(s) && Regex.IsMatch(s.Trim(), @"^[0-9]+$");
    }
}
