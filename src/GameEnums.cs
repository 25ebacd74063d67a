/// <summary>
/// Undefined is 0, so an unset difficulty reads as Undefined.
/// </summary>
public enum ScenarioDifficulty
{
    Undefined,
    VeryEasy,
    Easy,
    Balanced,
    Hard,
    VeryHard
}

public enum InitialPanel
{
	PanelStats,
	PanelOOB,
	PanelLosses,
    PanelIntel
}

public enum VictoryDisplayParam
{
	Stats,
	EndBattle
}

public enum GameModeType
{
	NewScenario,
	LoadScenario,
	NewCampaign,
	LoadCampaign,
	ContinueCampaign,
	Tutorial,
	ScenarioEditor
}
