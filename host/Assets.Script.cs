using UnityEngine;

// The script graphs, built as a scene holds them: a ScriptOwner keeps its ScriptNode assets (ScriptableObjects) and each node its
// connection slots; and the prefabs and assets the scripted sequences use (a villager's art and clips, a sparkle, a tune, a herb).
public static partial class Assets
{
	public static tk2dSpriteCollectionData VillagerArt;
	public static GameObject VillagerClips;
	public static GameObject Sparkle;
	public static AudioClip Tune;
	public static GameObject Herb;

	// The ID the next node gets. IDs are unique in the whole game (TriggerOnceCondition keys its flag by the ID) and the same on
	// every load of a scene, so each map's builder sets its own range before it builds its graphs.
	public static int NextNodeId = 1000;

	static partial void CreateScript()
	{
		VillagerArt = Art("Villager", new Vector2(16f, 24f), "villager");
		VillagerClips = Clips("VillagerClips", VillagerArt, new[] { "idle", "walk" }, new[] { "bow" });

		// An animation element that shows for half a second and removes itself.
		Sparkle = Blank("Sparkle", typeof(tk2dSprite), typeof(MeshRenderer), typeof(AnimElement));
		Sparkle.GetComponent<tk2dSprite>().SetSprite(VillagerArt, 0);
		Sparkle.GetComponent<AnimElement>().Duration = 0.5f;

		Tune = AudioClip.Create("Tune", 44100, 1, 44100, false);

		// The herb the gardener gives and the elder takes: a material of no other use, known to save games like every item.
		Herb = Blank("MoonHerb", typeof(CraftMaterial));
		Register(Herb.GetComponent<CraftMaterial>()).Name = "Moon Herb";
	}

	// Adds a node of kind T to the owner's graph, with its ID and its first connection slot, as the graph editor saves a node.
	public static T Node<T>(ScriptOwner owner) where T : ScriptNode
	{
		T node = ScriptableObject.CreateInstance<T>();
		node.ID = NextNodeId++;
		node.name = typeof(T).Name + " " + node.ID;
		node.GetConnections(0);
		owner.Nodes.Add(node);
		return node;
	}

	// Connects a slot of one node to another node (slot 0: the next step, a condition's true branch; slot 1: a condition's false
	// branch; a choice's or a switch's slot n: its n-th way). Several connections from one slot run side by side. Returns the target.
	public static T Link<T>(ScriptNode from, T to, int slot = 0) where T : ScriptNode
	{
		from.GetConnections(slot).Add(to);
		return to;
	}
}
