/*
 * A toggleable list of AI conditions joined by a boolean, cloned through CloneObject.Clone.
 */
using System;
using UnityEngine;

[Serializable]
public class AIEvent : ICloneable
{
	public AIBoolean boolean;
	[HideInInspector]
	public bool conditionsToggle;
	public bool enabled = true;
	public AICondition[] conditions = new AICondition[0];

	public object Clone()
	{
		return CloneObject.Clone(this,true);
	}
}
