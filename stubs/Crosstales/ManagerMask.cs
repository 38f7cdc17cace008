using System;
namespace Crosstales.BadWord;

[Flags]
public enum ManagerMask
{
	None = 0,
	/// <summary>
	/// All is its own bit, 1, and not the union of the other flags.
	/// </summary>
	All = 1,
	BadWord = 2,
	Domain = 4,
	Capitalization = 8,
	Punctuation = 0x10
}
