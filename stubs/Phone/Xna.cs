// Stand-in for XNA's media library on the phone: pictures go to a Saved Pictures folder.
using System;
using System.IO;
using PhoneHost;

namespace Microsoft.Xna.Framework.Media
{
    public class MediaLibrary
    {
        public static string SavedPictures = Path.Combine(Path.GetTempPath(), "Phone", "Saved Pictures");

        public void SavePicture(string name, Stream source)
        {
            Directory.CreateDirectory(SavedPictures);
            var path = Path.Combine(SavedPictures, name);
            using (var file = File.Create(path))
                source.CopyTo(file);
            Screen.Say("picture saved: " + path);
        }
    }
}
