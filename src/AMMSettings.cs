/*
 * Holds a constant version string for the rest of the program.
 */
using UnityEngine;

public class AMMSettings
{
	public const string VERSION_NUMBER = "1.4";

	public AMMSettings ()
	{
	}
}
