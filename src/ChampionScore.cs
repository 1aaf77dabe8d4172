/// <summary>
/// Best star score per defeated champion; ChampionId is the champion's Monster ID.
/// </summary>
[System.Serializable]
public struct ChampionScore
{
	public int ChampionId;
	public int Score;
}
