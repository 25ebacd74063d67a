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

/// <summary>
/// Stored as int in the options file; the order is the order the combat bar button cycles through.
/// </summary>
public enum CombatBarType
{
	HoverSelectOnly,
	HoverSelectFull,
	OnShowAll,
	Always
}

public enum CursorType
{
	Default,
	Hourglass,
	Road,
	Target
}

public enum DialogMessageType
{
	OKOnly,
	OKCancel,
	YesNoCancel
}

public enum DialogMessageButton
{
	OK,
	Cancel,
	Yes,
	No
}

public enum DialogSaveType
{
	SaveGame,
	SaveCustomScenario,
	SaveCampaign
}
