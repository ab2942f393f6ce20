/*
 * Orders strings so that runs of digits compare by numeric value, putting "item2" before "item10".
 * Each string has its spaces removed and is split into alternating text and digit pieces, which
 * are cached per original string. Pieces are compared pairwise until one differs, and the result
 * is negated for descending order. Dispose clears and drops the cache.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Collections;

/// <summary>
/// http://www.dotnetperls.com/natural-sort alternative
/// </summary>
public class NaturalSortComparer<T> : IDisposable, IComparer<string>
{
	private readonly bool isAscending;
	private Dictionary<string, string[]> table = new Dictionary<string, string[]>();
	public NaturalSortComparer(bool inAscendingOrder = true)
	{
		this.isAscending = inAscendingOrder;
	}
	
	#region IComparer<string> Members
	
	int IComparer<string>.Compare(string x, string y)
	{
		if ( x == y )
		{
			return 0;
		}		
		string[] x1, y1;
		// The cache key is the original string; the capturing group keeps each digit run as its
		// own piece.
		if (!table.TryGetValue(x, out x1))
		{
			x1 = Regex.Split(x.Replace(" ", ""), "([0-9]+)");
			table.Add(x, x1);
		}
		if (!table.TryGetValue(y, out y1))
		{
			y1 = Regex.Split(y.Replace(" ", ""), "([0-9]+)");
			table.Add(y, y1);
		}
		int returnVal;
		
		for (int i = 0; i < x1.Length && i < y1.Length; i++)
		{
			if (x1[i] != y1[i])
			{
				returnVal = PartCompare(x1[i], y1[i]);
				return isAscending ? returnVal : -returnVal;
			}
		}
		// When all shared pieces match, the string with more pieces sorts first in ascending
		// order.
		if (y1.Length > x1.Length)
		{
			returnVal = 1;
		}
		else if (x1.Length > y1.Length)
		{
			returnVal = -1;
		}
		else
		{
			returnVal = 0;
		}
		return isAscending ? returnVal : -returnVal;
	}
	
	private static int PartCompare(string left, string right)
	{
		int x, y;
		// Pieces compare numerically only when both parse as int; otherwise, including digit runs
		// too long for int, a culture-sensitive string comparison is used.
		if (!int.TryParse(left, out x))
			return left.CompareTo(right);
		
		if (!int.TryParse(right, out y))
			return left.CompareTo(right);
		
		return x.CompareTo(y);
	}
	

	#endregion
	
	#region IDisposable Members
	
	public void Dispose()
	{
		table.Clear();
		table = null;
	}
	
	#endregion
}
