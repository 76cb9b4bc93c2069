using System;

/// <summary>
/// Start-up and run-state bits kept by Env.flags; each flag is a distinct bit.
/// </summary>
[Flags]
public enum EnvFlags
{
	EnvRunning = 1 << 0,
	UsesOfflineProxy = 1 << 1,
	SkipDCP = 1 << 2,
	SaveProgressionInOfflineBuild = 1 << 3,
	GameplayRunning = 1 << 4,
	GameServicesStarted = 1 << 5,
	PlayStateLoaded = 1 << 6,
	GameStarted = 1 << 7,
	SessionStarted = 1 << 8,
	SkipDLC = 1 << 9,
	HasValidServerTime = 1 << 10
}
