/// <summary>
/// Maps; COUNT equals four, and TUTORIAL comes after it at five.
/// </summary>
public enum Level
{
	MAP1,
	MAP2,
	MAP3,
	MAP4,
	COUNT,
	TUTORIAL
}
