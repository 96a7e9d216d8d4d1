/*
 * Declares serializable enums whose members take implicit integer values from zero in declaration
 * order, the form in which Unity stores serialized enum fields.
 */
using System;

[System.Serializable]
public enum ActionType {
	/// <summary>
	/// Values run from PlayAudio as 0 to GameOver as 14, so inserting a member shifts every later
	/// stored value.
	/// </summary>
	PlayAudio,
	StopAudio,
	AudioPlayStopTrigger,
	AudioPlayPauseTrigger,
	AudioChangeVolTrigger,
	PlayAnimation,
	StopAnimation,
	AnimationPlayStopTrigger,
	SetActive,
	SetInactive,
	ActiveInactiveTrigger,
	BroadcastMsgDetonate,
	DestroyObject,
	InfoText,
	GameOver
}

[System.Serializable]
public enum BurstMode {
	Single,
	Burst,
	Auto
}

[System.Serializable]
public enum FeatureType {
	Mountains,
	Hills,
	Plateaus
}

[System.Serializable]
public enum FireMode {
	Single,
	Burst,
	Auto
}

[System.Serializable]
public enum FootprintsType {
	Blood,
	Water
}

[System.Serializable]
public enum GameType {
	FirstPersonShooter,
	ThirdPersonShooter
}

[System.Serializable]
public enum KeyType {
	firstKey,
	secondKey,
	thirdKey
}

[System.Serializable]
public enum MaterialType {
	RendererMaterial,
	ProjectorMaterial
}

[System.Serializable]
public enum Page {
	/// <summary>
	/// None is 0, the value any Page field holds before assignment.
	/// </summary>
	None,
	Main,
	Options,
	Credits
}

[System.Serializable]
public enum PickupType {
	Health,
	ammo1,
	ammo2,
	ammo3,
	ammo4,
	ammo5,
	ammo6,
	ammo7,
	ammo8,
	ammo9,
	ammo10,
	Life,
	/// <summary>
	/// Here firstKey is 12 (Health 0, ammo1 to ammo10 as 1 to 10, Life 11), unlike
	/// KeyType.firstKey, which is 0.
	/// </summary>
	firstKey,
	secondKey,
	thirdKey,
	Item
}

[System.Serializable]
public enum RespawnIf {
	AllCases,
	PlayerHasFirstKey,
	PlayerUsedFirstKey,
	PlayerHasSecondKey,
	PlayerUsedSecondKey,
	PlayerHasThirdKey,
	PlayerUsedThirdKey,
	ItemFound
}

[System.Serializable]
public enum SpawnIf {
	/// <summary>
	/// Same members and order as RespawnIf, so equal names map to equal integers.
	/// </summary>
	AllCases,
	PlayerHasFirstKey,
	PlayerUsedFirstKey,
	PlayerHasSecondKey,
	PlayerUsedSecondKey,
	PlayerHasThirdKey,
	PlayerUsedThirdKey,
	ItemFound
}

[System.Serializable]
public enum Target {
	CameraAimTarget,
	CameraFixedTarget,
	CustomTarget
}

[System.Serializable]
public enum TriggerType {
	ActionKey,
	onCollide,
	fromStart,
	onDamage,
	onDetonate
}
