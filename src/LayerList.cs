/// <summary>
/// Physics layers the scripts name. Avatars are on layer 8 (mask 256); hazard triggers on TRIGGER.
/// </summary>
public enum LayerList
{
	TRIGGER = 9,
}
