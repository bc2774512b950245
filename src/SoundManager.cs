public static class SoundManager
{
    public static void PlayOneShot(string path)
    {
        // TODO
    }
}
