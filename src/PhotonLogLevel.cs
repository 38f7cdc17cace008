/// <summary>
/// Log verbosity levels, rising from ErrorsOnly at zero to Full at two.
/// </summary>
public enum PhotonLogLevel
{
	ErrorsOnly,
	Informational,
	Full
}
