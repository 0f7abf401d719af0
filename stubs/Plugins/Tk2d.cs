// Stand-in for the 2D Toolkit plugin (sprites and text meshes), called members only: a sprite shows
// the id of a sprite name in its collection; a text mesh holds its text.
using System.Collections.Generic;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	// the sprite collection: each name gets an id the first time it is asked for
	private static readonly Dictionary<string, int> collection = new Dictionary<string, int>();

	public int spriteId;

	public int GetSpriteIdByName(string name)
	{
		int id;
		if (!collection.TryGetValue(name ?? "", out id)) collection[name ?? ""] = id = collection.Count;
		return id;
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite { }

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	// the text as last committed (shown)
	public string shownText { get; private set; }

	public void Commit() { shownText = text; }
}
