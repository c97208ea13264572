using System;

namespace Priroto.EllaLio.Helper
{
    /// <summary>
    /// Values the Priroto parts share: the program's local application data folder and the words
    /// avatar names are made of.
    /// </summary>
    public static class EllaLioConstants
    {
        /// <summary>
        /// The program's folder under the user's local application data.
        /// </summary>
        public static class LocalAppDataFolder
        {
            /// <summary>
            /// The folder GalveVel's Constants.LocalAppDataFolder names when it is set, else
            /// %LOCALAPPDATA%\EllaLio.
            /// </summary>
            public static string LocalAppDataEllaLioPath
            {
                get
                {
                    string path = GalveVel.ModelHelper.Constants.LocalAppDataFolder.LocalAppDataEllaLioPath;
                    if (string.IsNullOrWhiteSpace(path))
                    {
                        path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\EllaLio";
                    }
                    return path;
                }
            }
        }

        /// <summary>
        /// First word of an avatar name ("Quiet Fox").
        /// </summary>
        public static readonly string[] AvatarAdjective =
        {
            "Quiet", "Clever", "Brave", "Swift", "Silent", "Gentle", "Bold", "Calm", "Curious", "Happy",
            "Lucky", "Mighty", "Nimble", "Proud", "Shy", "Sly", "Wise", "Witty", "Jolly", "Sunny"
        };

        /// <summary>
        /// Second word of an avatar name.
        /// </summary>
        public static readonly string[] AvatarNoun =
        {
            "Fox", "Owl", "Panda", "Tiger", "Otter", "Falcon", "Badger", "Koala", "Lynx", "Raven",
            "Dolphin", "Hedgehog", "Penguin", "Wolf", "Bear", "Heron", "Beaver", "Gecko", "Moose", "Squirrel"
        };
    }
}
