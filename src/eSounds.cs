/// <summary>
/// Sounds played through SoundManager; each name is a clip in its list or under Resources/Sound.
/// </summary>
public enum eSounds
{
	Invalid,
	Music,
	Paper
}
