using System.IO.IsolatedStorage;

namespace Chapayev
{
    /// <summary>
    /// The game's settings, kept in the phone's settings store.
    /// </summary>
    public class ChapayevSettings
    {
        private const string SoundsSettingKeyName = "SoundsSetting";

        /// <summary>
        /// Sounds are on unless the settings store holds false.
        /// </summary>
        public bool SoundsSetting
        {
            get
            {
                object value;
                return !IsolatedStorageSettings.ApplicationSettings.TryGetValue(SoundsSettingKeyName, out value) || (bool)value;
            }
        }
    }
}
