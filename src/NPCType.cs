/// <summary>
/// Kinds of NPC, used to look up each NPC's pooling and sound groups.
/// </summary>
public enum NPCType
{
	Dog,
	Spider,
	Crow
}
