/*
 * Holds named text settings as rows in the Elements table of a typed dataset, which SettingsIO
 * loads at construction and writes back in full after every change. Typed getters read the stored
 * text and parse it as an int or a flag. A missing name yields the caller's default.
 */
namespace MeetCommon.Service
{
    public class MVESettings
    {
        SettingsIO sio;
        /// <summary>
        /// Created by the field initializer, so it already exists when a constructor passes it to
        /// SettingsIO, and both objects share the same rows.
        /// </summary>
        Schemas.MVESettingsDataset dsSettings = new MeetCommon.Schemas.MVESettingsDataset();

        public MVESettings(string filename)
        {
            // Filename must be set before Load; Load swallows its own errors, so an unreadable
            // file just leaves the dataset empty.
            sio = new SettingsIO(dsSettings);
            sio.Filename = filename;
            sio.Load();

        }

        public MVESettings()
        {
            sio = new SettingsIO(dsSettings);
            sio.Filename = "AppSettings.config";
            sio.Load();
        }

        public string GetText(string name)
        {
            // FindByName returns null for an unknown name, so a missing setting and one stored as
            // "" both come back as "".
            Schemas.MVESettingsDataset.ElementsRow element = dsSettings.Elements.FindByName(name);
            if (element != null)
            {
                return element.Value;
            }
            return "";
        }

        public void SetText(string name, string value)
        {
            Schemas.MVESettingsDataset.ElementsRow element = dsSettings.Elements.FindByName(name);
            if (element == null)
            {
                element = dsSettings.Elements.AddElementsRow(name, value);
            }
            else
            {
                element.Value = value;
            }         
            // Every set rewrites the whole store, and the bool from Save is dropped, so a failed
            // write goes unnoticed here.
            sio.Save();
        }

        public int GetInt(string name, int nDefault)
        {
            string value = GetText(name);
            if (value != "")
            {
                // "" falls through to nDefault, but any other non-numeric text such as "abc" makes
                // int.Parse throw FormatException.
                return int.Parse(value);
            }
            return nDefault;
        }

        public int GetInt(string name)
        {
            return GetInt(name, 0);
        }
        
        public void SetInt(string name, int value)
        {
            SetText(name, value.ToString());
        }

        public bool GetFlag(string name, bool fDefault)
        {
            string value = GetText(name);
            // The comparison is exact against "True" and "False", which bool.ToString writes in
            // SetFlag, so "true" in lower case gives fDefault.
            if (value == bool.TrueString)
            {
                return true;
            }
            if (value == bool.FalseString)
            {
                return false;
            }
            return fDefault;
        }

        public bool GetFlag(string name)
        {
            return GetFlag(name, false);
        }

        public void SetFlag(string name, bool value)
        {
            SetText(name, value.ToString());
        }
    }
}
