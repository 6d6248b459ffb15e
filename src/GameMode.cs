/// <summary>
/// The ways a run is played: Mode decides floor generation and level flow. CHECKPOINT is the arcade
/// mode that resumes from the last checkpoint.
/// </summary>
public enum GameMode {
	ENDLESS,
	CAMPAIGN,
	BOSSRUSH,
	SURVIVAL,
	CHECKPOINT
}
