/// <summary>
/// Kill causes, split by AI or player: shot, ricochet or telefrag.
/// </summary>
public enum KillType
{
	AI_Shot,
	AI_Ricochet,
	AI_Telefrag,
	Player_Shot,
	Player_Ricochet,
	Player_Telefrag
}
