// Message types of the account server's packages.
public static class PackageFormated
{
    /// <summary>User requests (answered by UserDispatch).</summary>
    public const int REQUEST = 1;
}
