/*
 * Team slot info; in a default value the parties list is null.
 */
using System.Collections.Generic;

public struct TeamDefinition
{
	public int id;

	public int capacity;

	public int occupancy;

	public List<string> parties;
}
