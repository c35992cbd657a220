/*
 * Holds three shared static string-to-integer maps, each null until assigned.
 */
using System.Collections.Generic;

internal class LookupTables
{
	internal static Dictionary<string, int> FirstTable;

	internal static Dictionary<string, int> SecondTable;

	internal static Dictionary<string, int> ThirdTable;
}
