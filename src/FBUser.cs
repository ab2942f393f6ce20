/*
 * Holds a user's id, name, score and texture; ToString prints name and score.
 */
using UnityEngine;

public class FBUser {
	public string id;
	public string name;
	public int score;
	public Texture2D texture;

    public FBUser() {

    }

	public override string ToString()
	{
		return name + " " + score;
	}
}
