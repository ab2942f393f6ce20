using UnityEngine;
using System;

/// <summary>
/// Marked Serializable so Unity can store these character-icon settings in inspector fields and
/// serialized assets.
/// </summary>
[Serializable]
public class CharacterIconParams
{
	public int index;
	public bool isLocked;
	public bool isActive;
	public string id, name, imageName, lockText;
}
