/// <summary>
/// One-shot sounds for code outside the pages; plays through AudioManager.
/// </summary>
public static class SoundManager
{
    public static void PlayOneShot(string path)
    {
        AudioManager.Instance.PlaySoundEffect(path);
    }
}
