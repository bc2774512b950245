// Stand-in for the native share plugin (cross_platform_api_ext.ShareControllerScript). Not the
// real plugin: this player has no photo album and no share sheet, so each request is one line of
// the record with what it was given, and its result is a failure.
using System;
using UnityEngine;

namespace cross_platform_api_ext
{
    public class ShareControllerScript
    {
        string m_gameObjectName;

        /// <summary>Raised with the result of a save to the album / of a share.</summary>
        public event Action<bool> ImageSaved;
        public event Action<bool> Shared;

        /// <summary>Names the GameObject that the native side sends its share results to.</summary>
        public void SetGameObjectNameForShare(string gameObjectName) { m_gameObjectName = gameObjectName; }

        /// <summary>Asks for access to the photo album: this player has no such permission to ask
        /// for, so it is granted.</summary>
        public void RequestPermission(Action<bool, string> answer)
        {
            StandIn.Log("share: album permission granted");
            answer(true, "");
        }

        public void SaveImage(string title, byte[] bytes, int length)
        {
            StandIn.Log("share: save to album \"" + title + "\", " + length + " bytes: no album, not saved");
            if (ImageSaved != null) ImageSaved(false);
        }

        public void ShareToFacebook(string text, string imagePath) { Share("facebook", text, imagePath); }

        public void ShareToTwitter(string text, string imagePath) { Share("twitter", text, imagePath); }

        public void ShareToEmail(string subject, string body, string imagePath) { Share("email \"" + subject + "\"", body, imagePath); }

        void Share(string to, string text, string imagePath)
        {
            StandIn.Log("share: to " + to + ", \"" + text + "\", " + imagePath + ": not available, not shared");
            if (Shared != null) Shared(false);
        }
    }
}
