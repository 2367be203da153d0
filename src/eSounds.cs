/// <summary>
/// Sounds played through SoundManager; each name is a clip under Resources/Sound.
/// </summary>
public enum eSounds
{
	Invalid,
	Music,
	Paper
}
