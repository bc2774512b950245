// Stand-in for the native share plugin (cross_platform_api_ext.ShareControllerScript). Not the
// real plugin: it only keeps the name of the object that would receive its callbacks.
namespace cross_platform_api_ext
{
    public class ShareControllerScript
    {
        string m_gameObjectName;

        /// <summary>Names the GameObject that the native side sends its share results to.</summary>
        public void SetGameObjectNameForShare(string gameObjectName) { m_gameObjectName = gameObjectName; }

        public void SaveImage(string title, byte[] bytes, int length) { /* TODO */ }
        public void ShareToFacebook(string text, string imagePath) { /* TODO */ }
        public void ShareToTwitter(string text, string imagePath) { /* TODO */ }
        public void ShareToEmail(string subject, string body, string imagePath) { /* TODO */ }
    }
}
